/*
 * Runs a timed battle level. Event handlers pick and start a normal or endless level, and OnUpdate
 * adds frame time to Elapsed in seconds. Once the level's millisecond duration has passed,
 * OnUpdate reports a win; before that it passes Elapsed to every trigger. Triggers send enemy
 * formations through EventHub at fixed intervals inside a millisecond window, and endless triggers
 * build actor id lists from fixed and random picks. Triggers are created at battle start and
 * cleared on battle end or a manual stop. A boss death can end the battle early, and
 * OnSceneClearEnd chooses between waiting for the next level and the final clear result.
 */
using System;
using System.Collections.Generic;
using Swift;
using UnityEngine;
using Dradavio.Achievement;

namespace Dradavio{
    public class LevelManager : Swift.Component, IUpdate{
        /// <summary>
        /// Receives elapsed battle time in seconds; implementations convert it to milliseconds
        /// before comparing.
        /// </summary>
        public interface ILevelTrigger{
            void OnLevelTimeElaps(float elapsed);
        }
        
        public class LevelTrigger: ILevelTrigger{
            public string Formation;
            public int Start;
            public int End;
            public int Interval;
            /// <summary>
            /// Millisecond time of the next spawn; it starts at Start and grows by Interval on each
            /// spawn.
            /// </summary>
            public int Next;
            public void OnLevelStart(CsvLevel.LevelTimeLine timeLine){
                Formation=timeLine.Formation;
                Start=timeLine.Start;
                End=timeLine.End;
                Interval=timeLine.Interval;
                Next=Start;
                
            }

            public void OnLevelTimeElaps(float elapsed){
                elapsed*=1000;
                // The window is half-open, so a spawn can happen at Start but never at End.
                if(elapsed < Start ||elapsed >= End) return;
                
                // At most one spawn per call. With Start 0, Interval 1000 and a first call at 2500
                // ms, one spawn sets Next to 1000, and the next frame spawns again. An Interval of
                // 0 spawns on every update inside the window.
                if(elapsed >= Next){
                    Next+=Interval;
                    SingletonObj<EventHub>.I.NotifyEnemyFormation(Formation);
                    
                }
            }
        
        }
        public class EndlessLevelTrigger:ILevelTrigger{
            public int Start;
            public int End;
            public int Interval;
            public int Next;
            public CsvLevel.EndlessLevelTimeLine TimeLine;
            public void OnLevelStart(CsvLevel.EndlessLevelTimeLine timeLine){
                TimeLine=timeLine;
                Start=timeLine.Start;
                End=timeLine.End;
                Interval=timeLine.Interval;
                Next=Start;

            }

            public void OnLevelTimeElaps(float elapsed){
                elapsed*=1000;
                if(elapsed < Start ||elapsed >= End) return;
                
                if(elapsed >= Next){
                    Next+=Interval;
                    
                    // Fixed ids fill the front of the array and RandomCount random picks fill the
                    // rest.
                    int [] ids=new int [TimeLine.Fixed.Length+TimeLine.RandomCount];
                    
                    for(int i=0;i<TimeLine.Fixed.Length;i++){
                        ids[i]=TimeLine.Fixed[i];
                    }
                    for(int i=0;i<TimeLine.RandomCount;i++){
                        // Picks an actor whose monstertype matches the timeline, using the
                        // player's endless enemy random source.
                        var p=CsvManager.Instance.GetCsvActors().GetRamdomElemWithFilter(kv=>kv.Value.monstertype==TimeLine.MonsterType,Player.GetPlayer().EndlessEnemySrand);
                        ids[i+TimeLine.Fixed.Length]=p.Key;
                    }
                    
                    SingletonObj<EventHub>.I.NotifyEndlessEnemyFormation(ids);
                    
                }
            }
        
        }
        /// <summary>
        /// One-shot trigger that sends a single random Elite once Start milliseconds have passed;
        /// Triggered blocks repeats, and there is no end time.
        /// </summary>
        public class EndlessRandomElite:ILevelTrigger{
            public int Start;
            public bool Triggered;
            public EndlessRandomElite(int t){
                Start=t;
            }
            public void OnLevelTimeElaps(float elapsed){
                elapsed*=1000;
                if(elapsed <Start ||Triggered) return;
                Triggered=true;
                
                var p=CsvManager.Instance.GetCsvActors().GetRamdomElemWithFilter(kv=>kv.Value.monstertype==MonsterType.Elite,Player.GetPlayer().EndlessEnemySrand);
                SingletonObj<EventHub>.I.NotifyEndlessEnemyFormation(new [] {p.Key});
                
            }
        
        }
        
        private PlayerManager PM;
        /// <summary>
        /// Set in Init; holds the most recently initialised instance.
        /// </summary>
        public static LevelManager I;
        public override void Init(){
            base.Init();
            PM=GetCom<PlayerManager>();
            I=this;
            GameDriver.I.RegUpdate(this,true);
            
            SingletonObj<EventHub>.I.OnCreateLevelByMapRoomData+=OnCreateLevelByMapRoomData;
            SingletonObj<EventHub>.I.OnCreateNextLevel+=OnCreateNextLevel;
            SingletonObj<EventHub>.I.OnContinueSpecifiedLevel+=OnContinueSpecifiedLevel;
            SingletonObj<EventHub>.I.OnBattleStart_LoadLevelFirst+=OnBattleStartWithlevel;
            SingletonObj<EventHub>.I.OnBattleEnd_FinishLevelFirst+=OnBattleEnd;
            SingletonObj<EventHub>.I.OnSceneClearEnd+=OnSceneClearEnd;
            SingletonObj<EventHub>.I.OnManuallyStopBattle+=OnManuallyStopBattle;
            SingletonObj<EventHub>.I.OnActorDied+=OnActorDied;
            
        }
        
        private void OnSceneClearEnd(bool win){
            if(win){
                // 战斗胜利
                AchievementManager.Instance.CheckOnBattleCleared(); // 检查成就
                AchievementManager.Instance.ResetOnBattleEnd();
                

                // Sends the wait notification only if a next level exists, the battle finished
                // through OnBattleEnd, and that finish was a win. A manual stop leaves
                // CurrentLevelFinished false, so nothing is sent.
                if(CurLevel.next_level!=0&&CurrentLevelFinished){
                    if(CurrentWin!=null){
                        if(CurrentWin.Value){
                            SingletonObj<EventHub>.I.NotifyWaitForNextLevel();
                        }
                    }
                }
                // next_level 0 marks the final level; on a win the player is marked cleared and
                // the final result is sent.
                if(CurLevel.next_level==0){
                    //clear
                    
                    if(CurrentWin!=null){
                        if(CurrentWin.Value){
                            Player.GetPlayer().Cleared=true;
                            
                            SingletonObj<EventHub>.I.NotifyBattleResult(true,true);
                            return;
                        }
                    }
                    
                    
                }
            }else{
                // 战斗失败
                var p=Player.GetPlayer();
                // A loss only sends the hint-key notification.
                SingletonObj<EventHub>.I.NotifyOnShowBattleResultHintKey();
            }
        }

        public void OnUpdate(float deltaTime){
            // No time passes without a room, after a finish, or in training.
            if(MapRoomData==null||CurrentLevelFinished||OnTrainMode) return;
            Elapsed+=deltaTime;
            // duration is in milliseconds, so 60000 ends the battle at Elapsed 60. The return
            // means triggers do not run on that frame.
            if(Elapsed >= CurLevel.duration/1000f){
                //活到最后 基本都是赢
                
                SingletonObj<EventHub>.I.NotifyBattleEndWithLevel(true);
                return;
            }
            
            foreach(var trigger in LevelTriggers){
                trigger.OnLevelTimeElaps(Elapsed);
            }
        }
        CsvLevel CurLevel{
            get;set;
        }
        public float Elapsed;
        public List<ILevelTrigger> LevelTriggers=new List<ILevelTrigger>();
        public MapRoomData MapRoomData;
        
        public bool OnTrainMode;
        public bool CurrentLevelFinished{get;private set;}
        public bool? CurrentWin{get;private set;}
        /// <summary>
        /// True before any level has been chosen, or on a final level.
        /// </summary>
        public bool GameEnd{get=>CurLevel==null||CurLevel.next_level==0;}
        void OnCreateLevelByMapRoomData(MapRoomData mapRoomData){ //指定地图难度创建
            
            MapRoomData=mapRoomData;
            // 阻止赛程刷敌
            if(mapRoomData.MapMode==MapMode.Train){
                OnTrainMode=true;
                return;
                
            }else{
                OnTrainMode=false;
            }
            Elapsed=0;
            CurrentLevelFinished=false;
            CurrentWin=null;
            
                
            
            if(!Player.GetPlayer().EndlessMode){
                // Draws a random level id from the difficulty's list using the player's battle
                // random source.
                int level_id=MapRoomData.CsvDifficulty.levels.GetRandomOne(Player.GetPlayer().BattleSRandom);
                
                CurLevel=CsvManager.Instance.GetCsvLevel(level_id);
                PM.StartMapLevel(CurLevel,true);
                
            }else{ //无尽模式
                int level_id=MapRoomData.CsvDifficulty.endless_levels.GetRandomOne(Player.GetPlayer().EndlessLevelSrand);
                var calevel=CsvManager.Instance.GetCsvEndlessLevel(level_id);
                // The endless level is converted into a CsvLevel, so the rest of this class
                // handles both kinds alike.
                CurLevel=new CsvLevel().TransFromEndless(calevel,Player.GetPlayer());
                PM.StartMapEndlessLevel(CurLevel,true);
                
            }
        }
        
        void OnCreateNextLevel(MapRoomData mapRoomData){ //  创建下一个战斗
            MapRoomData=mapRoomData;
            OnTrainMode=false;
            Elapsed=0;
            CurrentLevelFinished=false;
            CurrentWin=null;
            
            if(!Player.GetPlayer().EndlessMode){
                // Follows next_level of the player's stored current level id, not of CurLevel.
                var next_id=CsvManager.Instance.GetCsvLevel(Player.GetPlayer().CurLevelID).next_level;
                CurLevel=CsvManager.Instance.GetCsvLevel(next_id);
                
                PM.StartMapLevel(CurLevel,true);
                
            }else{ //无尽模式
                var next_id=CsvManager.Instance.GetCsvEndlessLevel(Player.GetPlayer().CurEndlessLevelID).NextID(Player.GetPlayer());
                var calevel=CsvManager.Instance.GetCsvEndlessLevel(next_id);
                CurLevel=new CsvLevel().TransFromEndless(calevel,Player.GetPlayer());
                PM.StartMapEndlessLevel(CurLevel,true);
                
            }
        }
        
        /// <summary>
        /// Restarts the player's stored current level and, unlike the other two handlers, passes
        /// false to the start call.
        /// </summary>
        void OnContinueSpecifiedLevel(MapRoomData mapRoomData){ // 返回赛程继续
            var p=Player.GetPlayer();
            OnTrainMode=false;
            MapRoomData=mapRoomData;
            Elapsed=0;
            CurrentLevelFinished=false;
            CurrentWin=null;
            
            if(!Player.GetPlayer().EndlessMode){
                CurLevel=CsvManager.Instance.GetCsvLevel(p.CurLevelID);
                PM.StartMapLevel(CurLevel,false);
                
            }else{ //无尽模式
                var calevel=CsvManager.Instance.GetCsvEndlessLevel(p.CurEndlessLevelID);
                CurLevel=new CsvLevel().TransFromEndless(calevel,Player.GetPlayer());
                PM.StartMapEndlessLevel(CurLevel,false);
                
            }
        }
        void OnBattleStartWithlevel(){
            var p=Player.GetPlayer();
            if(p.EndlessMode){
                var data=p.PlayerGameData;
                Debug.Log($"Start Endless Level Difficulty:{data.Difficulty} Level:{p.CurLevelCount} ID:{CurLevel.relatedEndlessLevel?.id}");
            }else{
                Debug.Log($"StartMapLevel {CurLevel.tid}");
            }
            OnTrainMode=false;
            // Triggers are appended to whatever LevelTriggers already holds; only OnBattleEnd and
            // OnManuallyStopBattle clear it.
            foreach(var tl in CurLevel.LevelTimeLines){
                LevelTrigger trigger=new LevelTrigger();
                trigger.OnLevelStart(tl);
                LevelTriggers.Add(trigger);
            }
            foreach(var tl in CurLevel.EndlessLevelTimeLines){
                EndlessLevelTrigger trigger=new EndlessLevelTrigger();
                trigger.OnLevelStart(tl);
                LevelTriggers.Add(trigger);
            }
            
            // From level count 15 onward, three extra elites arrive at 10, 30 and 50 seconds.
            if(Player.GetPlayer().EndlessMode && Player.GetPlayer().CurLevelCount>=15){
                
                LevelTriggers.Add(new EndlessRandomElite(10000));
            
                LevelTriggers.Add(new EndlessRandomElite(30000));
            
                LevelTriggers.Add(new EndlessRandomElite(50000));

                
            }
            
            AchievementManager.Instance.ResetOnBattleStart(); // 重置战斗中的成就计数器

        }
        /// <summary>
        /// Clearing MapRoomData and setting CurrentLevelFinished each stop OnUpdate from ticking.
        /// </summary>
        void OnBattleEnd(bool win){
            //打完这一关了
            MapRoomData=null;
            CurrentLevelFinished=true;
            CurrentWin=win;
            LevelTriggers.Clear();
            PM.FinishMapLevel(win);
            
            
            
            
        }
        /// <summary>
        /// CurrentWin becomes false while CurrentLevelFinished stays false; OnUpdate still stops
        /// because MapRoomData is null.
        /// </summary>
        void OnManuallyStopBattle(){
            MapRoomData=null;
            CurrentLevelFinished=false;
            CurrentWin=false;
            LevelTriggers.Clear();
            Elapsed=0;
            
            
            
        }

        /// <summary>
        /// Reports a win early when a boss dies on a boss_finish level, no other boss remains, and
        /// no boss trigger still has a spawn due before the level's duration.
        /// </summary>
        void OnActorDied(Actor actor,Actor by,SkillNode skill){
            
            //win
            if(CurrentLevelFinished) return;
            if(CurLevel==null|| !CurLevel.boss_finish)return;
            if(!actor.IsBoss()) return;
            
            // A remaining boss in either actor collection keeps the battle going.
            if(MapSceneManager.CurMapScene.GetBoringActorObjs.Contains(q=>q.Actor!=actor&&q.Actor.IsBoss())) return;
            
            if(MapSceneManager.CurMapScene.ActorDic.Contains(kv=>kv.Value.Actor!=actor&&kv.Key.IsBoss()))return;

            // A trigger that can still bring a boss reaches the return and keeps the battle open;
            // the others continue.
            foreach(var l in LevelTriggers){
                if(l is LevelTrigger t){
                    if(!AssetManager.LoadEnemyFormationSync(t.Formation).BossFormation) continue;
                    // Pending means Next lies after now and before duration, both in milliseconds;
                    // with Next 45000, Elapsed 30 and duration 60000, a boss wave is still coming.
                    if(!(t.Next>Elapsed*1000 &&    t.Next <CurLevel.duration)) continue;
                    
                }else if(l is EndlessLevelTrigger et){
                    // Only Boss and EpicBoss timelines can hold the battle open.
                    if(et.TimeLine.MonsterType!=MonsterType.Boss && et.TimeLine.MonsterType!=MonsterType.EpicBoss ) continue;
                    if(!(et.Next>Elapsed*1000 &&    et.Next <CurLevel.duration)) continue;
                }else if(l is EndlessRandomElite){
                    // Random elites never hold the battle open.
                    continue;
                }else{
                    Debug.Log($"error, unknown type trigger {l.GetType()}");
                    continue;
                }
                return;
            }
            SingletonObj<EventHub>.I.NotifyBattleEndWithLevel(true);
        }

    }
    
    
}
