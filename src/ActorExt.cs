/*
 * Extension helpers for spatial and team queries on actors. They cover relative direction and
 * facing tests, distances, nearest and in-range searches over the map's actor list, enemy and
 * buff-eligibility rules, and classification by CSV monster type. Most searches scan
 * Map.GetAllActor linearly with CalActorsDistance, so cost grows with actor count and ties follow
 * list order. Team relations are bitmask tests, and summons carrying a SuppliesEffectNode defer to
 * their summoner's team. Some helpers read global state: Player.GetPlayer for sight checks,
 * UnityEngine.Random for nearby points and MapSceneManager for scene objects.
 */
using System;
using System.Collections.Generic;
using Swift;
using Swift.Math;
using UnityEngine;

namespace Dradavio
{
    public static class ActorExt
    {
        /// <summary>
        /// Describes where a lies relative to b using exact float comparisons. Equal x gives Up,
        /// Down or Same by y; equal y gives Right or Left by x; anything else gives a diagonal.
        /// Example: a (1,5) and b (3,2) give UpLeft. A tiny difference in both coordinates is
        /// enough to make the result diagonal.
        /// </summary>
        public static RelPos GetRelPos(this Pos a, Pos b)
        {
            if (a.x == b.x)
            {
                if (a.y > b.y)
                {
                    return RelPos.Up;
                }
                else if (a.y == b.y)
                {
                    return RelPos.Same;
                }
                else
                {
                    return RelPos.Down;
                }
            }
            else if (a.y == b.y)
            {
                if (a.x > b.x)
                {
                    return RelPos.Right;
                }
                else if (a.x == b.x)
                {
                    return RelPos.Same;
                }
                else
                {
                    return RelPos.Left;
                }

            }
            else
            {
                if (a.x < b.x)
                {
                    return a.y > b.y ? RelPos.UpLeft : RelPos.DownLeft;
                }
                else
                {
                    return a.y > b.y ? RelPos.UpRight : RelPos.DownRight;
                }
            }
        }

        public static RelPos GetRelPos(this Actor me, Actor target)
        {
            return me.Pos.GetRelPos(target.Pos);
        }

        /// <summary>
        /// True only when the target lies straight ahead on me's row or column. Facing Up requires
        /// me to be Down of the target, and facing Left requires me to be Right of it. Diagonal
        /// relations, identical positions and diagonal facings never match.
        /// </summary>
        public static bool IsFaceTo(this Actor me, Actor target)
        {
            RelPos rel = me.GetRelPos(target);
            return (me.Dir == Dir.Up && rel == RelPos.Down) || (me.Dir == Dir.Down && rel == RelPos.Up) || (me.Dir == Dir.Left && rel == RelPos.Right) || (me.Dir == Dir.Right && rel == RelPos.Left);
        }
        public static bool IsUDLR(this Actor me, Actor target)
        {
            RelPos rel = me.GetRelPos(target);
            return rel == RelPos.Down || rel == RelPos.Up || rel == RelPos.Right || rel == RelPos.Left;
        }

        /// <summary>
        /// Adds the overlap case that IsFaceTo rejects, where GetRelPos returns Same.
        /// </summary>
        public static bool IsSamePosOrFaceTo(this Actor me, Actor target)
        {
            return me.Pos == target.Pos || me.IsFaceTo(target);
        }

        public static float Distance(this Pos a, Pos b)
        {
            return Pos.Distance(a, b);
        }
        public static float Distance(this Actor me, Actor target)
        {
            return me.Pos.Distance(target.Pos);
        }


        /// <summary>
        /// Measures from CenterPoint rather than Pos, so the result differs from Distance whenever
        /// CenterPoint is not at the actor's position.
        /// </summary>
        public static float DistanceFromWeapon(this Actor me, Actor target)
        {
            return me.CenterPoint.Distance(target.Pos);
        }

        /// <summary>
        /// Enum values outside the eight listed cases map to default(Pos).
        /// </summary>
        public static Pos ToPos(this Dir dir)
        {
            switch (dir)
            {
                case Dir.Up:
                    return Pos.up;
                case Dir.Down:
                    return Pos.down;
                case Dir.Left:
                    return Pos.left;
                case Dir.Right:
                    return Pos.right;
                case Dir.UpLeft:
                    return Pos.up_left;
                case Dir.UpRight:
                    return Pos.up_right;
                case Dir.DownLeft:
                    return Pos.down_left;
                case Dir.DownRight:
                    return Pos.down_right;
                default:
                    return default(Pos);
            }
        }
        /// <summary>
        /// Reduces each component to its sign first, so (3,-0.5) becomes (1,-1) and magnitude never
        /// matters. A vector matching none of the eight constants logs to the console and falls
        /// back to Dir.Right.
        /// </summary>
        public static Dir ToDir(this Pos pos)
        {
            if (pos.x > 0)
            {

                pos.x = 1;
            }
            else if (pos.x < 0)
            {
                pos.x = -1;
            }
            if (pos.y > 0)
            {

                pos.y = 1;
            }
            else if (pos.y < 0)
            {
                pos.y = -1;
            }
            if (pos == Pos.up) { return Dir.Up; }
            else if (pos == Pos.down) { return Dir.Down; }
            else if (pos == Pos.left) { return Dir.Left; }
            else if (pos == Pos.right) { return Dir.Right; }
            else if (pos == Pos.up_left) { return Dir.UpLeft; }
            else if (pos == Pos.down_left) { return Dir.DownLeft; }
            else if (pos == Pos.up_right) { return Dir.UpRight; }
            else if (pos == Pos.down_right) { return Dir.DownRight; }
            Console.WriteLine("To dir error : pos is wrong "+ pos);
            return Dir.Right;
        }
        public static bool IsInRange(this Actor me, Actor target, float dis)
        {
            return me.Distance(target) <= dis;
        }

        /// <summary>
        /// A summon carrying a SuppliesEffectNode asks its summoner instead, recursively, so it
        /// shares the summoner's enemies.
        /// </summary>
        public static bool IsEnemy(this Actor me, Actor target)
        {
            if (me.SuppliesEffectNode != null && me.Summoner != null)
            {
                return me.Summoner.IsEnemy(target);
            }
            return me.Team.IsEnemy(target);
        }
        public static bool IsEnemy(this Team t,Actor target)
        {
            return t.IsEnemy(target.Team);
        }
        /// <summary>
        /// Teams are bit flags, and two teams sharing any bit are allies. Player also treats
        /// CanHitByPlayerSummoned and TrainDummy as enemies even when bits overlap. This exception
        /// applies only with Player on the left, so the relation is not symmetric.
        /// </summary>
        public static bool IsEnemy(this Team t0, Team t1)
        {
            if (t0 == Team.Player && t1 == Team.CanHitByPlayerSummoned)
                return true;
            if (t0 == Team.Player && t1 == Team.TrainDummy)
                return true;
            return (t0 & t1) == 0;
        }
        /// <summary>
        /// Pure bitmask test without the Player exceptions; CheckBuffCanAdd relies on this version.
        /// </summary>
        public static bool IsEnemyEach(this Team t0, Team t1)
        {
            return (t0 & t1) == 0;
        }

        public static Pos GetEnemysCenterPos(this Actor actor)
        {
            return actor.GetEnemysCenterPosInPlayerSight().ToPos();
        }
        /// <summary>
        /// Returns null when the actor has no map or nothing passes the filter, and never returns
        /// the actor itself. The minimum starts at Int32.MaxValue and uses strict less-than, so on
        /// equal distances the actor earlier in map order wins.
        /// </summary>
        public static Actor GetNearestActor(this Actor actor, Predicate<Actor> filter)
        {
            Actor NearestActor = null;
            if (actor.Map == null)
                return null;
            float minDistance = Int32.MaxValue;
            foreach (var e in actor.Map.GetAllActor)
            {
                if (e != actor)
                {
                    if (filter == null || filter(e))
                    {
                        var dis = actor.CalActorsDistance(e);
                        if (dis < minDistance)
                        {
                            minDistance = dis;
                            NearestActor = e;
                        }
                    }
                }
            }
            return NearestActor;
        }
        //计算自身与目标的二维坐标真实距离
        public static float CalActorsDistance(this Actor self, Actor target)
        {
            // Straight-line distance computed in double and narrowed to float, e.g. actors at
            // (0,0) and (3,4) give 5.
            double xSpace = self.Pos.x - target.Pos.x;
            double ySpace = self.Pos.y - target.Pos.y;//当前坐标-锚定坐标
            return (float)Math.Sqrt(Math.Pow(xSpace, 2) + Math.Pow(ySpace, 2));//算两点之间距离
        }

        public static float CalActorsAndPOsDistance(this Actor self, Pos pos)
        {
            // Same computation, measured against a fixed point instead of a second actor.
            double xSpace = self.Pos.x - pos.x;
            double ySpace = self.Pos.y - pos.y;//当前坐标-锚定坐标
            return (float)Math.Sqrt(Math.Pow(xSpace, 2) + Math.Pow(ySpace, 2));//算两点之间距离
        }

        public static Actor GetFarthestEnemy(this Actor target, Func<Actor, bool> filter = null)
        {

            Actor FarthestActor = null;
            float maxDistance = float.MinValue;
            var allCreatures = target.Map.GetAllActor;
            foreach (var e in allCreatures)
            {
                if (filter == null || filter(e))
                {
                    if (target.IsEnemy(e) && target.CheckActorInPlayerSight() == false)
                    {
                        float dis = target.CalActorsDistance(e);
                        if (dis > maxDistance)
                        {
                            maxDistance = dis;
                            FarthestActor = e;
                        }
                    }
                }
            }
            return FarthestActor;
        }
        public static Actor GetFirstActorInRange(this Actor actor, float d, bool containSelf, Predicate<Actor> filter = null)
        {
            var allCreatures = actor.Map.GetAllActor;

            foreach (var e in allCreatures)
            {
                if (containSelf && e == actor)
                {
                    continue;
                }
                if (filter == null || filter(e))
                {
                    var dis = actor.CalActorsDistance(e);
                    if (dis <= d)
                    {
                        return e;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The range test is inclusive (distance &lt;= r), results keep map list order, and each
        /// call returns a fresh list, which is empty when nothing qualifies.
        /// </summary>
        public static List<Actor> GetActorsInRange(this Actor actor, float r, bool containSelf = false, Func<Actor, bool> filter = null)
        {

            List<Actor> r1 = new List<Actor>();
            var allCreatures = actor.Map.GetAllActor;

            foreach (var e in allCreatures)
            {
                if (containSelf && e == actor)
                {
                    continue;
                }
                if (filter == null || filter(e))
                {
                    var dis = actor.CalActorsDistance(e);
                    if (dis <= r)
                    {
                        r1.Add(e);
                    }
                }
            }
            return r1;
        }
        /// <summary>
        /// Selects by distance: the closest actor that is an enemy of target and passes the filter,
        /// using the same strict less-than scan as GetNearestActor.
        /// </summary>
        public static Actor GetHPLowestEnemy(this Actor target, Func<Actor, bool> filter = null)
        {

            Actor LowestHealth = null;
            float mindis = Int32.MaxValue;
            var allCreatures = target.Map.GetAllActor;
            foreach (var e in allCreatures)
            {
                if (filter == null || filter(e))
                {
                    if (target.IsEnemy(e))
                    {
                        var dis = target.CalActorsDistance(e);
                        if (dis < mindis)
                        {
                            mindis = dis;
                            LowestHealth = e;
                        }
                    }
                }
            }
            return LowestHealth;
        }
        /// <summary>
        /// Returns the actor's own position when the map holds no enemy of it, or when no enemy
        /// Unit is inside the player's sight range. Otherwise the visible enemies' positions go to
        /// MapEx.GetCircleMaxNum with 1f, and the first element of its result is returned. The
        /// Vector3 from ToV3 converts implicitly to Vector2, dropping z.
        /// </summary>
        public static Vector2 GetEnemysCenterPosInPlayerSight(this Actor actor)
        {
            var p = actor.Pos.ToV3();

            if (actor.Map.GetAllActor.Count == 0 || actor.Map.GetAllActor.Find(a => actor.IsEnemy(a)) == null)
            {
                return p;
            }
            List<Actor> enemys = new List<Actor>();
            foreach (var e in actor.Map.GetAllActor)
            {
                if (e.Type == ActorType.Unit && actor.IsEnemy(e) && e.CheckActorInPlayerSight())
                {
                    enemys.Add(e);
                }
            }
            if (enemys.Count == 0)
            {
                return p;
            }
            var pos = new List<Vector2>();
            foreach (var e in enemys)
            {
                pos.Add(e.Pos.ToV2());
            }
            return MapEx.GetCircleMaxNum(pos, 1f).Item1;
        }
        
		public static bool CheckActorInPlayerSight(this Actor target)
        {
            var player = Player.GetPlayer();
            if (player == null)
            {
                UnityEngine.Debug.LogError("player can not be null");
            }
            // Inclusive distance test from the current player against the player's SightRange; the
            // result does not depend on which actor asks.
            return player.Distance(target) <= player.SightRange;
        }

        public static Actor GetVisibleRandomEnemyActor(this MapRoomData roomData, Actor target, Func<Actor, bool> filter, SRandom RandomSeed)
        {
            var enemys = roomData.GetAllEnemys(target, null);
            return enemys.GetRandomOne(RandomSeed);
        }
        public static Actor GetWithBuffEnemy(this Actor target, string buffID, Func<Actor, bool> filter = null)
        {
            Actor actor = null;

            var allCreatures = target.Map.GetAllActor;
            foreach (var e in allCreatures)
            {
                if (filter == null || filter(e))
                {
                    target.IsEnemy(e);
                }
            }
            return actor;
        }
        /// <summary>
        /// Debuffs (effect_target 0) need a target that shares no team bit with the releaser. Buffs
        /// (effect_target 1) need an allied target, or the releaser's own summon carrying a
        /// SummonEffectNode. A releaser with a SuppliesEffectNode and a summoner is judged by the
        /// summoner's team. A missing CSV row, a null releaser or any other effect_target gives
        /// false.
        /// </summary>
        public static bool CheckBuffCanAdd(this Actor releaser, Actor target, int buffID)
        {
            var buffIdInfo = CsvManager.Instance.GetCsvActorBuff(buffID);
            if (buffIdInfo == null)
            {
                return false;
            }
            if (releaser == null)
            {
                return false;
            }
            //debuff
            if (buffIdInfo.effect_target == 0)
            {
                if (releaser.SuppliesEffectNode != null && releaser.Summoner != null)
                {
                    return releaser.Summoner.Team.IsEnemyEach(target.Team);
                }
                if (releaser.Team.IsEnemyEach(target.Team))
                {
                    return true;
                }
            }

            if (buffIdInfo.effect_target == 1)
            {
                if (target.Summoner == releaser && target.SummonEffectNode != null)
                {
                    return true;
                }
                else if (releaser.SuppliesEffectNode != null && releaser.Summoner != null)
                {
                    return !releaser.Summoner.Team.IsEnemyEach(target.Team);
                }
                else if (releaser.Team.IsEnemyEach(target.Team) == false)
                {
                    return true;
                }
            }
            return false;
        }

        public static void SetActorFreezeState(this Actor target, Actor releaser)
        {
        }


        public static bool ExistDebuff(this Actor target)
        {
            // Any buff of type AbnormalBuff counts as a debuff, whatever its effect.
            return target.Buffs.Contains((a) => a is AbnormalBuff);
        }


		public static bool IsEliteOrBoss(this CsvActor Csv)
		{
			// Elite, Boss and EpicBoss qualify; IsBoss below leaves out Elite.
			if (Csv.monstertype == MonsterType.Elite || Csv.monstertype == MonsterType.Boss || Csv.monstertype == MonsterType.EpicBoss)
			{
				return true;
			}
			return false;
		}

		private static bool CheckAllActorSkillsCondition(this Actor actor, Func<MapActorSkill, bool> filter)
        {
            return false;
        }

		/// <summary>
		/// Draws an angle and a radius up to d independently and uniformly, so points gather toward
		/// the centre instead of covering the disc evenly. It uses UnityEngine.Random rather than a
		/// seeded SRandom, and returns the actor's own position when the point lies outside the
		/// map.
		/// </summary>
		public static Pos GetNearbyPos(this Actor a, float d)
		{
			var d1 = UnityEngine.Random.Range(0, MathConstant.PI_DOUBLE);
			d = UnityEngine.Random.Range(0, d);
			var posAround = new Pos(d * Mathf.Cos(d1), d * Mathf.Sin(d1)) + a.Pos;
			if(MapEx.CheckPointInMap(a.Map,posAround.ToV2()))
			{
				return posAround;
			}

			return a.Pos;

		}

		/// <summary>
		/// The player needs Team Player in CSV plus is_player, and enemies are split by monster
		/// type with Boss and EpicBoss merged. Player-team actors without is_player, and actors of
		/// any other team, get Unknow.
		/// </summary>
		public static ExperimentTargetType GetExperimentTargetType(this Actor actor)
		{
			if(actor.Csv.Team == Team.Player&&actor.Csv.is_player==true)
			{
				return ExperimentTargetType.Player;
			}
			else if(actor.Csv.Team == Team.Enemy)
			{
				if(actor.Csv.monstertype == MonsterType.Normal)
				{
					return ExperimentTargetType.NormalEnemy;
				}
				else if(actor.Csv.monstertype == MonsterType.Elite)
				{
					return ExperimentTargetType.EliteEnemy;
				}
				else if(actor.Csv.monstertype == MonsterType.Boss||actor.Csv.monstertype == MonsterType.EpicBoss)
				{
					return ExperimentTargetType.Boss;
				}
			}
			return ExperimentTargetType.Unknow;
		}

		public static ActorObj GetActorObj(this Actor actor)
		{
			// With no current map scene there is no scene object, so callers receive null.
			if (MapSceneManager.CurMapScene == null)
				return null;

			return MapSceneManager.CurMapScene.GetActorObj(actor);
		}

		public static bool IsBoss(this Actor actor)
		{
			return actor.Csv.monstertype == MonsterType.Boss || actor.Csv.monstertype == MonsterType.EpicBoss;
		}
    }
}
