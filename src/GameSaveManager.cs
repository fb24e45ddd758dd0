/*
 * Keeps the resumable-run save in step with game events and with the file at SavePath. Init
 * subscribes to EventHub and loads the file. A new game clears the save and snapshots the player,
 * a won battle with a following level snapshots again, and game end discards both the snapshot and
 * the file. Snapshots live only in memory until SaveData writes them out.
 */
using System;
using System.IO;
using Dradavio.Achievement;
using UnityEngine;

namespace Dradavio
{
    public class GameSaveManager : Swift.Component
    {
        public static GameSaveManager Instance;

        public static string SavePath
        {
            get { return ClientCfg.PERSISTENT_PATH + "/save"; }
        }

        public override void Init()
        {
            base.Init();
            Instance = this;
            SingletonObj<EventHub>.I.OnCreateNewGame += OnCreateNewGame;
            SingletonObj<EventHub>.I.OnBattleEndWithLevel += OnBattleEndWithLevel;
            SingletonObj<EventHub>.I.OnGameEnd += OnGameEnd;

            Load();
        }

        public void Load()
        {
            // The achievement reward check runs only when no save was loaded, whether the file is
            // missing or failed to read.
            bool shouldTryReward = true;
            if (File.Exists(SavePath))
            {
                try
                {
                    using (BinaryReader br = new BinaryReader(new FileStream(SavePath, FileMode.Open)))
                    {
                        byte[] raw = br.ReadBytes((int)br.BaseStream.Length);
                        // After a read error, including a version mismatch, the in-memory snapshot
                        // is left as it was.
                        GameSaveData.SetData(new Swift.RingBuffer(raw).Read<GameSaveData>());
                        shouldTryReward = false;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Load game save data error due to: " + e.Message);
                }
            }

            if (shouldTryReward)
            {
                AchievementManager.Instance.TryGetReward();
            }
        }

        private void OnCreateNewGame(Player p)
        {
            Clear();
            RecordPlayer();
        }

        private void OnBattleEndWithLevel(bool win)
        {
            if (win == false)
            {
                return;
            }

            // A win on a level whose next_level is 0 records nothing, so the earlier snapshot
            // stays.
            if (Player.GetPlayer().CurCsvLevel.next_level != 0)
            {
                RecordPlayer();
            }
        }

        private void OnGameEnd(Player p)
        {
            Clear();
        }

        public void Clear()
        {
            GameSaveData.SetData(null);
            if (File.Exists(SavePath))
                File.Delete(SavePath);
        }

        public void RecordPlayer()
        {
            GameSaveData.RecordPlayer(Player.GetPlayer());
        }

        public Player RecoverPlayer()
        {
            return GameSaveData.RecoverToPlayer();
        }

        public void SaveData()
        {
            var d = GameSaveData.GetData();
            if (d != null)
            {
                // Create truncates the file; with no snapshot nothing is written and an existing
                // file is kept.
                using (BinaryWriter bw = new BinaryWriter(new FileStream(SavePath, FileMode.Create)))
                {
                    var w = new Swift.WriteBuffer();
                    w.Write(d);
                    bw.Write(w.Data);
                }
            }
        }
    }
}
