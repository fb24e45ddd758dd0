/*
 * Holds the persistent settings record. Init loads GameData from a binary file under the
 * persistent path, or uses a freshly initialised record when the file is missing or unreadable,
 * and then applies the record's language and resolution. Setters write into the shared record
 * returned by GameData.GetData() and most raise a matching EventHub notification so listeners can
 * react. Nothing reaches disk until Save is called with a record. Init must run before the static
 * CurrentLangCode is read, because that property goes through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using System.IO;
using System;

namespace Dradavio
{
    public class GameDataManager : Swift.Component
    {
        /// <summary>
        /// Assigned in Init, so it stays null until this component has initialised.
        /// </summary>
        public static GameDataManager Instance;
        /// <summary>
        /// Fetched on every access, so it always follows whichever record Load last handed to
        /// GameData.SetData.
        /// </summary>
        private GameData GD => GameData.GetData();
        private CsvManager CM;
        private LevelManager LM;
        public static readonly string path = ClientCfg.PERSISTENT_PATH + "/gamedata";
        /// <summary>
        /// A language missing from this map is still stored by SetLanguage, but it does not switch
        /// the locale and it makes CurrentLangCode throw.
        /// </summary>
        public static Dictionary<GameLanguage, LocaleIdentifier> LanguageCode = new()
        {
            [GameLanguage.Chinese_Simplified] = new LocaleIdentifier("zh-Hans"),
            [GameLanguage.Chinese_Traditional] = new LocaleIdentifier("zh-Hant"),
            [GameLanguage.English] = new LocaleIdentifier("en"),
            [GameLanguage.Germany] = new LocaleIdentifier("de"),
            [GameLanguage.Japanese] = new LocaleIdentifier("ja"),
            [GameLanguage.Russian] = new LocaleIdentifier("ru"),
            [GameLanguage.Spanish] = new LocaleIdentifier("es"),
            [GameLanguage.Portuguese] = new LocaleIdentifier("pt"),
        };
        
        /// <summary>
        /// Pixel sizes for the windowed choices only; Fullscreen is absent because it takes its
        /// size from the active display.
        /// </summary>
        Dictionary<GameResolution, (int width, int height)> resolutionData = new Dictionary<GameResolution, (int width, int height)> {
            { GameResolution.W960_H540, (960, 540) },
            { GameResolution.W1280_H720, (1280, 720) },
            { GameResolution.W1600_H900, (1600, 900) },
            { GameResolution.W1920_H1080, (1920, 1080) }
        };
        public override void Init()
        {
            base.Init();
            Instance = this;
            // Load runs before the sibling components are fetched, and its SetLanguage and
            // SetResolution calls already raise EventHub notifications during Init.
            Load();
            CM = this.GetCom<CsvManager>();
            LM = this.GetCom<LevelManager>();
            SingletonObj<EventHub>.I.OnGameEnd += OnGameEnd;
        }

        private void OnGameEnd(Player p)
        {
            // Daily runs never record a clear; other cleared runs mark the character and
            // difficulty in the settings record, which only reaches disk on the next Save.
            if (p.Cleared && p.PlayerGameData.Difficulty != Difficulty.Daily)
            {
                GameData.GetData().Clear(p.CharacterID, p.PlayerGameData.Difficulty);
            }
        }

        public void Load()
        {
            // Both a missing file and a failed read below end with a new record whose Init
            // supplies the defaults, so GD is non-null once Load returns.
            if (!File.Exists(path))
            {
                var d = new GameData();
                d.Init();
                GameData.SetData(d);
            }
            else
            {
                try
                {
                    using (BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open)))
                    {
                        // The whole file is read into memory and deserialized through RingBuffer;
                        // any exception lands in the catch, and the stored settings are replaced
                        // by defaults.
                        byte[] raw = br.ReadBytes((int)br.BaseStream.Length);
                        GameData.SetData(new Swift.RingBuffer(raw).Read<GameData>());
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Load game data error due to: " + e.Message);
                    var d = new GameData();
                    d.Init();
                    GameData.SetData(d);
                }
            }

            // Reapplies the loaded or default settings so the locale and the screen match the
            // record.
            SetLanguage(GD.GameLanguage);
            SetResolution(GD.Resolution);
        }

        public void Save(GameData data)
        {
            if (data == null)
                return;
            // FileMode.Create truncates an existing file, so each save fully replaces the previous
            // one.
            using (BinaryWriter bw = new BinaryWriter(new FileStream(path, FileMode.Create)))
            {
                var w = new Swift.WriteBuffer();
                w.Write(data);
                bw.Write(w.Data);
            }
        }

        public void ResetTalent(int character)
        {
        }

        public bool LevelUpTalent(int character, int id, out string r)
        {
            r = default;
            return default;
        }

        private void CostCellEnsured(int character, int num)
        {
        }

        public void GainTotalCell(int num)
        {
        }

        public void GainCell(int character, int num)
        {
        }

        public int GameSummaryCell(int character)
        {
            return default;
        }

        public void SetInfoDetail(bool b)
        {
            GD.InfoDetail = b;
            SingletonObj<EventHub>.I.NotifySetInfoDetail(b);
        }

        public bool GetInfoDetail()
        {
            return GD.InfoDetail;
        }

        public void SwitchExperiment(int i)
        {
        }

        public int GetCellGainScaleByExperiment()
        {
            return default;
        }

        public static string CurrentLangCode
        {
            get
            {
                // Throws if Instance is unset or if the stored language has no entry in
                // LanguageCode.
                return LanguageCode[Instance.GD.GameLanguage].Code;
            }
        }

        public void SetLanguage(GameLanguage language)
        {
            GD.GameLanguage = language;
            // The language is stored and announced even when unmapped; only the locale change is
            // skipped.
            if (LanguageCode.TryGetValue(language, out var lc))
            {
                LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(lc);
            }
            SingletonObj<EventHub>.I.NotifySetLanguage(language);
        }

        public void SetMusicVolume(int i)
        {
            // The integer is taken in tenths, so 7 is stored as 0.7; no clamping is applied.
            GD.MusicVolume = i / 10f;
            SingletonObj<EventHub>.I.NotifyMusicVolumeUpdated();
        }

        public void SetSEVolume(int i)
        {
            // Same tenths scaling as the music volume.
            GD.SEVolume = i / 10f;
            SingletonObj<EventHub>.I.NotifySEVolumeUpdated();
        }

        public void SetResolution(GameResolution resolution)
        {
            GD.Resolution = resolution;
            switch (resolution)
            {
                case GameResolution.Fullscreen:
                    // Uses the first active display's native size; the inner break only leaves the
                    // foreach, and if no display is active the screen is left as it was.
                    foreach (var display in Display.displays)
                    {
                        if (display.active)
                        {
                            Screen.SetResolution(display.systemWidth, display.systemHeight, true, 60);
                            break;
                        }
                    }
                    break;
                case GameResolution.W960_H540:
                case GameResolution.W1280_H720:
                case GameResolution.W1600_H900:
                case GameResolution.W1920_H1080:
                    // For example, W1280_H720 looks up (1280, 720) and sets a 1280x720 window at
                    // 60 Hz; any other enum value is only stored and announced.
                    var res = resolutionData[resolution];
                    Screen.SetResolution(res.width, res.height, false, 60);
                    break;
            }
            SingletonObj<EventHub>.I.NotifyScreenResolutionChanged();
        }
        
        public void SetEffectAlpha(int i)
        {
            // Also in tenths: 3 gives an alpha of 0.3.
            GD.EffectAlpha = i / 10f;
            SingletonObj<EventHub>.I.NotifyEffectAlphaUpdated();
        }

        public void SetMouseMove(bool on)
        {
            GD.MouseMove = on;
        }

    }
}
