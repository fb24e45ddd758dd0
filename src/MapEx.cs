/*
 * Map and geometry helpers for battle code: random points and directions from the battle's seeded
 * generator, rectangle and sector hit tests against actor colliders in the current map scene,
 * auto-attack aiming, and a search for the radius-r circle that covers the most points. Random
 * points are checked with CheckPointInMap and fall back to the starting position. Aiming falls
 * back to such a random point whenever its targeting rule finds nothing. The remaining methods are
 * standalone tests on points, segments and rectangles in the xy plane.
 */
using System;
using System.Collections.Generic;
using Dradavio.Geometry;
using Swift;
using UnityEngine;

namespace Dradavio
{
    // Map 拓展方法
    public static class MapEx
    {
        // 计算地图上随机位置(圆内)
        public static Vector3 GetRandomPosAtMap(this MapRoomData roomData, Vector3 pos, int _range, SRandom RandomSeed)
        {

            // The distance is a drawn integer divided by 100, e.g. a draw of 150 gives 1.5, so
            // offsets come in steps of 0.01 up to about _range.
            int angle = RandomSeed.Next(0, 360);
            float range = ((float)RandomSeed.Next(1, (int)_range * 100)) / 100f;

            float x = (float)(range * Math.Cos(angle));
            float y = (float)(range * Math.Sin(angle));

            Vector3 newPos = new Vector3(pos.x + x, pos.y + y, pos.z);

            // z is dropped by the implicit Vector3-to-Vector2 conversion; a miss returns the
            // unchanged pos with no second try.
            if (CheckPointInMap(roomData, newPos))
                return newPos;
            return pos;
        }

        // 从pos周围1半径内随机取一个向量
        public static Vector3 GetRandomDir(this Vector3 pos, SRandom RandomSeed)
        {

            // The result is the normalized sum of pos and a unit offset at a drawn angle; e.g. pos
            // at the origin gives the offset itself.
            int angle = RandomSeed.Next(0, 360);

            float x = (float)(1 * Math.Cos(angle));
            float y = (float)(1 * Math.Sin(angle));

            Vector3 newPos = new Vector3(pos.x + x, pos.y + y, pos.z);

            return newPos.normalized;
        }

        // 根据矩形范围 返回当前地图上的角色列表
        public static List<Actor> GetActorsInRectangle(this MapRoomData roomData,
            Vector2 pos, Vector2 dir, float width, float heigh, Func<Actor, bool> filter = null)
        {
            List<Actor> atorsInRectangle = new List<Actor>();

            if (MapSceneManager.CurMapScene == null)
            {
                return atorsInRectangle;
            }

            // The search rectangle is centred half its height ahead of pos along dir, so it spans
            // from pos forward by heigh; e.g. pos (0,0), dir (1,0) and heigh 4 centre it at (2,0),
            // with Utils.Normal(dir) and dir passed as its axes.
            var rectangle = ObjectPool<Geometry.Rectangle>.I.Get().Init(pos + dir * heigh / 2, width, heigh,
                Utils.Normal(dir), dir); // 搜索范围

            foreach (var actor in roomData.GetAllActor)
            {
                if (filter != null && !filter(actor)) // 角色剔除条件?
                    continue;
                var actorObj = MapSceneManager.CurMapScene.GetActorObj(actor);
                if (actorObj?.GetActorCollider == null)
                    continue;
                // 碰撞后判断是否可选中为目标 
                var actorRect = actorObj.Rectangle;
                if (Geometry.GeometryExtension.RectangleIntersectRectangle(rectangle, actorRect))
                {
                    atorsInRectangle.Add(actor);
                }
            }

            return atorsInRectangle;
        }

        // 根据扇形范围 返回地图上的角色列表
        public static List<Actor> GetActorsInSector(this MapRoomData roomData, Vector2 so, float r, float ha,
            Vector2 dir, Func<Actor, bool> filter = null)
        {
            List<Actor> atorsInSector = new List<Actor>();

            // 扇形范围
            List<Sector> sectors = new List<Sector>();

            if (MapSceneManager.CurMapScene == null)
            {
                return atorsInSector;
            }

            // 大于90度的扇形拆分成多个只有90度的小扇形
            if (ha > 90)
            {
                sectors.AddRange(Sector.Split(so, dir, r, ha));
            }
            else
            {
                sectors.Add(ObjectPool<Sector>.I.Get().Init(so, dir, r, ha));
            }

            foreach (var actor in roomData.GetAllActor)
            {
                if (filter != null && !filter(actor))
                    continue;
                var actorObj = MapSceneManager.CurMapScene.GetActorObj(actor);
                if (actorObj?.GetActorCollider == null)
                    continue;
                var actorRect = actorObj.Rectangle;
                var intersect = false;
                foreach (var sector in sectors)
                {
                    // An actor counts if its rectangle meets any piece; the || short-circuits, so
                    // pieces after the first hit are not tested.
                    intersect = intersect || GeometryExtension.SectorIntersectRectangle(sector, actorRect);
                }

                if (intersect)
                {
                    atorsInSector.Add(actor);
                }
            }

            return atorsInSector;
        }

        //自动攻击的方向逻辑
        public static Vector3 GetAttackDir(this MapRoomData roomData, Actor atker, AutoAttackDirLogic dirLogic,
            string atkbuffid)
        {
            Vector3 dir = Vector3.zero;
            Vector3 atkTarget = Vector3.zero;
            Vector3 atkerPos = atker.Pos.ToV3();

            // Every random fallback below advances the player's BattleSRandom.
            SRandom RandomSeed = Player.GetPlayer().BattleSRandom;
            switch (dirLogic)
            {
                case AutoAttackDirLogic.Randoom:
                    // Each rule that finds no target falls back to a random point within radius 1
                    // of the attacker. If that point is off the map, GetRandomPosAtMap returns the
                    // attacker's own position, and normalizing the zero difference gives the zero
                    // vector.
                    atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    break;
                case AutoAttackDirLogic.Farthest:
                    var e = atker.GetFarthestEnemy();
                    if (e == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = e.Pos.ToV3();
                    }

                    break;
                case AutoAttackDirLogic.Nearthest:
                    var e2 = atker.GetNearestActor((a) => { return atker.IsEnemy(a); });
                    if (e2 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = e2.Pos.ToV3();
                    }

                    break;
                case AutoAttackDirLogic.Most:
                    atkTarget = atker.GetEnemysCenterPosInPlayerSight();
                    // A centre equal to the attacker's position is taken to mean no group was
                    // found.
                    if (atkTarget == atkerPos)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    }

                    break;
                case AutoAttackDirLogic.HPlowest:
                    var e4 = atker.GetHPLowestEnemy();
                    if (e4 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = e4.Pos.ToV3();
                    }

                    break;
                case AutoAttackDirLogic.SpecialBuff:
                    var e5 = atker.GetWithBuffEnemy(atkbuffid);
                    if (e5 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, atkerPos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = e5.Pos.ToV3();
                    }

                    break;
                case AutoAttackDirLogic.RandomEnemy:
                    break;
            }

            // The target is flattened to the attacker's z, so the direction lies in the xy plane;
            // e.g. attacker (0,0,5) and target (3,4,0) give (0.6,0.8,0).
            atkTarget.z = atkerPos.z;
            dir = (atkTarget - atkerPos).normalized;

            return dir;
        }

        /// <summary>
        /// Same rules as the overload above, but it aims from pos instead of the attacker's
        /// position and passes filter to the target searches, including the nearest-enemy
        /// predicate.
        /// </summary>
        public static Vector3 GetAttackDir(this MapRoomData roomData, Actor atker, Vector3 pos,
            AutoAttackDirLogic dirLogic, string atkbuffid, Func<Actor, bool> filter = null)
        {
            Vector3 dir = Vector3.zero
                ,
                atkTarget = Vector3.zero;

            SRandom RandomSeed = Player.GetPlayer().BattleSRandom;
            switch (dirLogic)
            {
                case AutoAttackDirLogic.Randoom:
                    atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    break;
                //离自己最远的敌人
                case AutoAttackDirLogic.Farthest:
                    var g = atker.GetFarthestEnemy(filter);
                    if (g == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = g.Pos.ToV3();
                    }

                    break;
                //离自己最近的敌人
                case AutoAttackDirLogic.Nearthest:
                    var g2 = atker.GetNearestActor((a) => { return atker.IsEnemy(a) && (filter == null || filter(a)); });
                    if (g2 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = g2.Pos.ToV3();
                    }

                    break;
                //离自己最近的群怪
                case AutoAttackDirLogic.Most:
                    atkTarget = atker.GetEnemysCenterPosInPlayerSight();
                    // As above, a group centre equal to pos counts as none found.
                    if (atkTarget == pos)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    }

                    break;
                //血量最低的敌人
                case AutoAttackDirLogic.HPlowest:
                    var g4 = atker.GetHPLowestEnemy(filter);
                    if (g4 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = g4.Pos.ToV3();
                    }

                    break;
                //特定buff的敌人
                case AutoAttackDirLogic.SpecialBuff:
                    var g5 = atker.GetWithBuffEnemy(atkbuffid, filter);
                    if (g5 == null)
                    {
                        atkTarget = GetRandomPosAtMap(roomData, pos, 1, RandomSeed);
                    }
                    else
                    {
                        atkTarget = g5.Pos.ToV3();
                    }

                    break;
                //随机的怪
                case AutoAttackDirLogic.RandomEnemy:
                    break;
            }

            atkTarget.z = pos.z;
            dir = (atkTarget - pos).normalized;

            return dir;
        }

        // 给定范围 和 指定坐标列表 求这些点能被一个半径为r的圆包含的尽可能多的点及其圆心
        // 使用了随机化增量法 判定是否相交使用了误差 使用前 请保证ps内的点的精度比误差大得多

        public static (Vector2, int) GetCircleMaxNum(List<Vector2> ps, float r)
        {
            // No points gives the origin with count 0; a single point gives that point with count
            // 1.
            if (ps.Count <= 0)
            {
                return (Vector2.zero, 0);
            }
            else if (ps.Count <= 1)
            {
                return (ps[0], 1);
            }

            // Points that no circle of radius r joins leave the first point as center, with count 1.
            int res = 1;
            Vector2 center = ps[0];
            // Every pair no more than 2r apart yields up to two radius-r circles through both
            // points, and each candidate centre is scored by counting all points within r, so the
            // work grows with the cube of the point count.
            for (int i = 0; i < ps.Count; i++)
            {
                for (int j = i + 1; j < ps.Count; j++)
                {
                    if (GetDistance(ps[i], ps[j]) > 2 * r) //跳过不可能相交的点组
                        continue;
                    List<Vector2> cps = GetCirclePoint(ps[i], ps[j], r);
                    foreach (Vector2 v in cps)
                    {
                        int tempR = 0;
                        for (int k = 0; k < ps.Count; k++)
                        {
                            double d = GetDistance(v, ps[k]);
                            // The 1e-6 tolerance keeps the two defining points, which sit on the
                            // circle, from being lost to rounding. Example: points (0,0), (2,0),
                            // (10,0) with r 1: only the first pair is within 2r, both candidate
                            // centres are (1,0), it covers two points, and the result is ((1,0),
                            // 2).
                            if (d <= r || Math.Abs(d - r) <= 1e-6)
                                tempR++;
                        }

                        if (tempR > res)
                        {
                            res = tempR;
                            center = v;
                        }
                    }
                }
            }

            // A NaN candidate counts no points, since every comparison with NaN is false, so it
            // never replaces the centre; this log fires only when ps[0] itself holds NaN.
            if (float.IsNaN(center.x) || float.IsNaN(center.y))
            {
                Debug.Log("--------------has error center---------------");
                foreach (var point in ps)
                {
                    Debug.Log(string.Format("log vector {0}", point));
                }

                Debug.Log("----------------end log-----------------");
            }

            return (center, res);
        }

        // 求能和给定两点相连的半径为r的圆的圆心
        private static List<Vector2> GetCirclePoint(Vector2 v1, Vector2 v2, float r)
        {
            List<Vector2> res = new List<Vector2>();
            double xm = 0;
            double k = 0;
            double A = 0;
            double B = 0;
            double C = 0;
            double x1 = 0;
            double x2 = 0;
            double y1 = 0;
            double y2 = 0;
            double x0 = v1.x,
                y0 = v1.y,
                x1_ = v2.x,
                y1_ = v2.y;
            if (x0 == x1_)
            {
                // Both centers lie level with the midpoint, on either side of the shared x.
                var h = Math.Sqrt(Math.Pow(r, 2) - Math.Pow((y1_ - y0) / 2, 2));
                res.Add(new Vector2((float)(x0 + h), (float)((y0 + y1_) / 2)));
                res.Add(new Vector2((float)(x0 - h), (float)((y0 + y1_) / 2)));
                return res;
            }

            // The centres lie on the perpendicular bisector of the two points, written as x = xm -
            // k*y. Substituting that into the circle around v1 gives A*y^2 + B*y + C = 0, whose
            // two roots are the centres. At a distance of exactly 2r the discriminant is zero and
            // both entries are the same point; e.g. (0,0) and (2,0) with r 1 give xm 1, k 0, C 0
            // and (1,0) twice.
            xm = (Math.Pow(x1_, 2) - Math.Pow(x0, 2) + Math.Pow(y1_, 2) - Math.Pow(y0, 2)) / 2 / (x1_ - x0);
            k = (y1_ - y0) / (x1_ - x0);
            A = 1 + Math.Pow(k, 2);
            B = 2 * (x0 - xm) * k - 2 * y0;
            C = Math.Pow(x0 - xm, 2) + Math.Pow(y0, 2) - Math.Pow(r, 2);
            y1 = (-B + Math.Sqrt(Math.Pow(B, 2) - 4 * A * C)) / 2 / A;
            x1 = xm - k * y1;
            y2 = (-B - Math.Sqrt(Math.Pow(B, 2) - 4 * A * C)) / 2 / A;
            x2 = xm - k * y2;
            res.Add(new Vector2((float)x1, (float)y1));
            res.Add(new Vector2((float)x2, (float)y2));
            return res;
        }

        private static double GetDistance(Vector2 v1, Vector2 v2)
        {
            // The differences are taken in double, so the distance checks against r and 2r run in
            // double precision.
            var dx = (double)v1.x - v2.x;
            var dy = (double)v1.y - v2.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // 是否在镜头内
        public static bool CheckActorInSceen(Actor target)
        {
            var screenPos =
                UnityEngine.Camera.main.WorldToViewportPoint(
                    target.Pos.ToV3()); // 当前actos对应的 canvas坐标 左下(0,0) 右上(1,1) 在屏幕内
            // The bounds are strict, so an actor exactly on a screen edge counts as outside; the
            // result follows Camera.main.
            return screenPos.x > 0 && screenPos.x < 1 && screenPos.y > 0 && screenPos.y < 1;
        }


        // 检测一个点是否在矩形内
        public static bool CheckRectContainPoint(float w, float h, //矩形大小
            Vector3 center, //矩形中心
            Vector3 point)
        {
            // Axis-aligned test with z ignored and inclusive edges; e.g. w 4 and centre x 0 accept
            // a point at x 2 but not one at x 2.1.
            var disX = Math.Abs(point.x - center.x);
            var disY = Math.Abs(point.y - center.y);
            // 对x和y分别判断

            if (disX > w / 2)
                return false;

            if (disY > h / 2)
                return false;

            return true;
        }

        // 检测两矩形是否相交 传入的是顺序组织的矩形坐标
        private static bool CalRectangleCorss(List<Vector3> p1s, List<Vector3> p2s)
        {
            // Edge i of p1s is tested against edge i of p2s, then every vertex of each rectangle
            // against the other, which also catches one rectangle lying wholly inside the other;
            // p2s needs at least as many vertices as p1s, since j indexes both.
            for (int i = 0; i < p1s.Count; i++)
            {
                int j = (i + 1) % p1s.Count;
                if (CheckDirCross(p1s[j], p1s[i], p2s[j], p2s[i]))
                {
                    return true;
                }
            }

            for (int i = 0; i < p2s.Count; i++)
            {
                if (CheckRectangleContainPoint(p1s, p2s[i]))
                {
                    return true;
                }
            }

            for (int i = 0; i < p1s.Count; i++)
            {
                if (CheckRectangleContainPoint(p2s, p1s[i]))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 检测线段:p1p2 和 p3p4 是否相交（考虑共线情况）
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        private static bool CheckDirCross(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
        {
            Vector3 v12 = p2 - p1; //线段p1p2 方向向量
            Vector3 v34 = p4 - p3; //线段p3p4 方向向量
            float d1 = Vector3.Cross(p3 - p1, v12).z * Vector3.Cross(p4 - p1, v12)
                .z; //求叉乘 若 d1 和 d2 同时大于0、则一定不相交
            float d2 = Vector3.Cross(p1 - p3, v34).z * Vector3.Cross(p2 - p3, v34).z;
            // A positive product means both ends of one segment lie strictly on the same side of
            // the other's line; e.g. p1 (0,0), p2 (2,0), p3 (1,1) and p4 (1,2) give crosses of -2
            // and -4, so d1 is 8 and the result is false.
            if (d1 > 0 || d2 > 0)
                return false;
            if (d1 == 0 && d2 == 0 && Vector3.Dot(p3 - p1, v12) != 1) //考虑线段共线情况 方向向量点积为1时 共线
                return false;
            return true;
        }

        // 检测一个点是否在矩形内 点在矩形内外侧分别为相同符号
        // vertexs 矩形顶点顺序
        private static bool CheckRectangleContainPoint(List<Vector3> vertexs, Vector3 point)
        {
            // 点积
            bool flag = false;
            for (int i = 0; i < vertexs.Count; i++)
            {
                var nextIndex = (i + 1) % vertexs.Count;
                var dir1 = vertexs[nextIndex] - vertexs[i];
                var dir12 = point - vertexs[i];
                // Each edge contributes the sign of its cross product's z. Zero counts as not
                // negative, so a point on an edge groups with the positive side. The first edge
                // sets the expected sign, so either winding order works as long as the vertices
                // run in order around a convex shape.
                var cur = Vector3.Cross(dir1, dir12).z < 0;
                if (i == 0)
                {
                    flag = cur;
                }
                else
                {
                    if (cur != flag)
                        return false;
                }
            }

            return true;
        }

        // 两线段交点
        // 第一个bool标记是否存在交点 (point)坐标为(0,0)
        public static (bool, Vector2) GetIntersection(Vector2 lineFirstStar, Vector2 lineFirstEnd,
            Vector2 lineSecondStar, Vector2 lineSecondEnd)
        {
            float k1 = 0, k2 = 0;
            int tag = 0;
            // tag records which lines are not vertical: bit 1 for the first and bit 2 for the
            // second, so 0 means both are vertical and 3 means neither is.
            if (lineFirstStar.x != lineFirstEnd.x)
            {
                k1 = (lineFirstEnd.y - lineFirstStar.y) / (lineFirstEnd.x - lineFirstStar.x);
                tag |= 1;
            }

            if (lineSecondStar.x != lineSecondEnd.x)
            {
                k2 = (lineSecondEnd.y - lineSecondStar.y) / (lineSecondEnd.x - lineSecondStar.x);
                tag |= 2;
            }

            switch (tag)
            {
                case 0: //都是垂直线
                    return (false, new Vector2(0, 0));
                case 1:
                    // With the second line vertical, the answer lies at its x on the first line: y
                    // = k1 * (x - xx) + lineFirstStar.y.
                    var x = lineSecondStar.x;
                    var xx = lineFirstStar.x;
                    var y = (xx - x) * (-k1) + lineFirstStar.y;
                    return (true, new Vector2(x, y));
                case 2:
                    var x22 = lineFirstStar.x;
                    var x23 = lineSecondStar.x;
                    var y22 = (x23 - x22) * (-k2) + lineSecondStar.y;
                    return (true, new Vector2(x22, y22));
                case 3://两条线都不垂直
                    // Equal slopes, whether parallel or the same line, return false. Otherwise y =
                    // k1*(x - a1) + b1 and y = k2*(x - a2) + b2 are set equal; e.g. (0,0)-(2,2)
                    // and (0,2)-(2,0) meet at (1,1).
                    if (k1 == k2) //平行
                        return (false, new Vector2(0, 0));
                    var x3 = (k1 * lineFirstStar.x - k2 * lineSecondStar.x - lineFirstStar.y + lineSecondStar.y) /
                             (k1 - k2);
                    var y3 = k1 * x3 - k1 * lineFirstStar.x + lineFirstStar.y;
                    return (true, new Vector2(x3, y3));
                default:
                    return (false, new Vector2(0, 0));
            }
        }
        
        // 点数据在地图内
        public static bool CheckPointInMap(this MapRoomData data,Vector2 p)
        {
            // With no current map scene every point counts as outside, so GetRandomPosAtMap then
            // returns its start position.
            if (MapSceneManager.CurMapScene == null)
            {
                return false;
            }

            if (!data.IsNorMormalMap)
            {
                return data.RectOutWall.Contains(p);
            }

            // For normal maps the point is inside when any piece of the current scene room's
            // MapWithOutWall contains it.
            var rects = MapSceneManager.CurMapScene.MapRoomData.MapWithOutWall;
            foreach (var piece in rects)
            {
                if (piece.Contains(p))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
