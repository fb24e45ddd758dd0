/*
 * Checks that game data survives a binary round trip: objects are written with Swift.WriteBuffer,
 * read back with Swift.RingBuffer.Read<T>, and compared field by field. Two private classes copy
 * the leading fields of GameData and GameSaveData, so tests can build shorter buffers, or buffers
 * with a different leading tag, and see how the current readers handle them. Tests that write the
 * real save files run inside WithFileKept, which restores or deletes the file afterwards. The
 * SaveFiles collection keeps these tests from running alongside others in that collection. Shared
 * helpers build a sample save and its node trees and compare saves, trees and random generators
 * deeply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dradavio;
using Swift;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The save files go through Swift.WriteBuffer / Swift.RingBuffer as GameDataManager and
    /// GameSaveManager use them: the whole file is read back, and each save rewrites the whole
    /// file.
    /// </summary>
    [Collection("SaveFiles")]
    public class SerializationTests
    {
        /// <summary>
        /// An older GameData layout: the same first fields, in the same order, and nothing after
        /// SEVolume.
        /// </summary>
        private class OldGameData : SerializableData
        {
            /// <summary>
            /// Tag is the first value written and the first read back; starting from
            /// GameData.VERSION lets GameData read this buffer, and a test can set another value to
            /// see it refused.
            /// </summary>
            public string Tag = GameData.VERSION;
            public Dictionary<int, CharacterData> CharacterDic = new Dictionary<int, CharacterData>();
            public bool Punished;
            public bool InfoDetail;
            public GameLanguage GameLanguage;
            public float MusicVolume;
            public float SEVolume;

            /// <summary>
            /// Each call here must keep the order and type of the matching field in GameData.Sync,
            /// or reading this buffer as GameData would give shifted values.
            /// </summary>
            protected override void Sync()
            {
                BeginSync();
                // IsWrite picks the direction, so the same method writes the tag through W and
                // reads it back through R.
                if (IsWrite)
                    W.Write(Tag);
                else
                    Tag = R.ReadString();
                SyncDictIObj(ref CharacterDic);
                SyncBool(ref Punished);
                SyncBool(ref InfoDetail);
                SyncEnum(ref GameLanguage);
                SyncFloat(ref MusicVolume);
                SyncFloat(ref SEVolume);
                EndSync();
            }
        }

        /// <summary>
        /// An older GameSaveData layout that ends after Cell.
        /// </summary>
        private class OldGameSaveData : SerializableData
        {
            /// <summary>
            /// GameSaveData accepts a buffer that starts with this tag;
            /// GameSaveData_OtherVersionTagIsRefused swaps in another string.
            /// </summary>
            public string Tag = "Akali";
            public int CharacterID;
            public float X;
            public float Y;
            public PlayerGameData PlayerGameData;
            public int Cell;

            protected override void Sync()
            {
                BeginSync();
                if (IsWrite)
                    W.Write(Tag);
                else
                    Tag = R.ReadString();
                SyncInt(ref CharacterID);
                SyncFloat(ref X);
                SyncFloat(ref Y);
                this.SyncObj(ref PlayerGameData);
                SyncInt(ref Cell);
                EndSync();
            }
        }

        /// <summary>
        /// Every test builds its input through this helper; the run-file test compares this length
        /// with the saved file's length, so Data is expected to hold exactly the bytes written.
        /// </summary>
        private static byte[] Write(ISerializable obj)
        {
            var w = new Swift.WriteBuffer();
            w.Write(obj);
            return w.Data;
        }

        /// <summary>
        /// GameData.Sync looks the characters up in CsvManager.Instance; an empty table is enough
        /// when no test has loaded one.
        /// </summary>
        private static void EnsureCsvManager()
        {
            // A new manager is built only when Instance is null, so a table that another test
            // already loaded stays in use.
            if (CsvManager.Instance == null)
                new CsvManager().OnAdded();
        }

        /// <summary>
        /// Keeps whatever file sits at path and puts it back after the test.
        /// </summary>
        private static void WithFileKept(string path, Action test)
        {
            // GetDirectoryName gives an empty result for a bare file name, and then there is no
            // directory to create.
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            // The snapshot is taken before the test runs; null records that no file existed.
            byte[] kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                test();
            }
            finally
            {
                // This runs in finally, so a failing assertion still leaves the file as it was
                // found: the old bytes go back, or a file the test created is deleted.
                if (kept != null)
                    File.WriteAllBytes(path, kept);
                else if (File.Exists(path))
                    File.Delete(path);
            }
        }

        /// <summary>
        /// A root with two children: a null in slot 0 and a leaf with a zero-length Children array.
        /// Each field has a distinct value, so swapped fields would show up as mismatches.
        /// </summary>
        private static SkillNodeSaveData Tree()
        {
            var child = new SkillNodeSaveData { ID = 11, Seed = 12, LevelCount = 2, Hash = 13, damage_sum = 14, Children = new SkillNodeSaveData[0] };
            return new SkillNodeSaveData { ID = 1, Seed = 2, LevelCount = 3, Hash = 4, damage_sum = 5, Children = new SkillNodeSaveData[] { null, child } };
        }

        private static GameSaveData SampleSave()
        {
            // The generator is advanced one step, so the save holds a position past the seed;
            // AssertSameSequence then checks that the position survives, not just the seed.
            var srand = new SRandom(1234);
            srand.Next();
            // Each field gets a value other than the default, so a field that Sync skips shows up
            // as a mismatch after the round trip.
            var d = new GameSaveData
            {
                CharacterID = 7,
                X = 1.5f,
                Y = -2.25f,
                PlayerGameData = new PlayerGameData { GameType = GameType.Survival, Difficulty = Difficulty.Daily, BattleDebuffSeed = 99, GameElapsed = 123.75 },
                Cell = 300,
                StoredCell = 40,
                Exp = 55,
                Lv = 6,
                CurLevelFinished = true,
                LevelUpSkillNodeSelectChance = 2,
                PassLevelSkillNodeSelectChance = 3,
                Srand = srand,
                BattleSrand = new SRandom(-5),
                LevelCount = 4,
                LevelID = 1003,
                EndlessMode = true,
                CurEndlessLevelID = 12,
                EndlessLevelSrand = new SRandom(77),
                SummaryPhase = true,
                FunMode = true,
                FunModeBannedOrgans = new List<int> { 3, 5 },
                DailyChanllenge = true,
                DailyChallengeContent = new DailyChallengeContent { DateTime = new DateTime(2024, 3, 7, 0, 0, 0, DateTimeKind.Utc), CharacterID = 2, Buff = 31, Debuff = 32 },
                NewComponentTip = true,
                BuildVersion = "9.9.9",
            };
            // These collections are filled after the initializer with Add and indexers, which
            // needs GameSaveData to have created them already.
            d.PlayerGameData.Achievements.Add(8);
            d.PurchasedData[1] = 2;
            d.PurchasedData[3] = 4;
            d.BrainDatas.Add(Tree());
            // new SkillNodeSaveData[1] holds a single null child, which covers a node whose only
            // child is missing.
            d.NodeInventoryDatas.Add(new SkillNodeSaveData { ID = 21, Children = new SkillNodeSaveData[1] });
            d.AllNodeDatas.Add(Tree());
            return d;
        }

        /// <summary>
        /// Compares the fields, then the child counts, then recurses into each child; a null
        /// expected child requires a null actual child. e.Children must not be null, and Tree and
        /// SampleSave always set it.
        /// </summary>
        private static void AssertSameTree(SkillNodeSaveData e, SkillNodeSaveData a)
        {
            Assert.Equal(e.ID, a.ID);
            Assert.Equal(e.Seed, a.Seed);
            Assert.Equal(e.LevelCount, a.LevelCount);
            Assert.Equal(e.Hash, a.Hash);
            Assert.Equal(e.damage_sum, a.damage_sum);
            Assert.Equal(e.Children.Length, a.Children.Length);
            for (int i = 0; i < e.Children.Length; i++)
            {
                if (e.Children[i] == null)
                    Assert.Null(a.Children[i]);
                else
                    AssertSameTree(e.Children[i], a.Children[i]);
            }
        }

        /// <summary>
        /// Clones both generators so the comparison does not advance the caller's generators. Each
        /// of the 50 rounds mixes three kinds of calls, one of them with a negative lower bound.
        /// </summary>
        private static void AssertSameSequence(SRandom e, SRandom a)
        {
            e = e.Clone();
            a = a.Clone();
            Assert.Equal(e.Seed, a.Seed);
            for (int i = 0; i < 50; i++)
            {
                Assert.Equal(e.Next(), a.Next());
                Assert.Equal(e.Next10000(), a.Next10000());
                Assert.Equal(e.Next(-3, 17), a.Next(-3, 17));
            }
        }

        /// <summary>
        /// After the counts are compared, only the first element of each node list is checked.
        /// NodeComponentInventoryDatas is only expected to be empty because SampleSave never fills
        /// it. The AllNodeDatas count is checked separately by the run-file test.
        /// </summary>
        private static void AssertSameSave(GameSaveData e, GameSaveData a)
        {
            Assert.Equal(e.CharacterID, a.CharacterID);
            Assert.Equal(e.X, a.X);
            Assert.Equal(e.Y, a.Y);
            Assert.Equal(e.PlayerGameData.GameType, a.PlayerGameData.GameType);
            Assert.Equal(e.PlayerGameData.Difficulty, a.PlayerGameData.Difficulty);
            Assert.Equal(e.PlayerGameData.Achievements, a.PlayerGameData.Achievements);
            Assert.Equal(e.PlayerGameData.BattleDebuffSeed, a.PlayerGameData.BattleDebuffSeed);
            Assert.Equal(e.PlayerGameData.GameElapsed, a.PlayerGameData.GameElapsed);
            Assert.Equal(e.Cell, a.Cell);
            Assert.Equal(e.StoredCell, a.StoredCell);
            Assert.Equal(e.PurchasedData, a.PurchasedData);
            AssertSameSequence(e.Srand, a.Srand);
            AssertSameSequence(e.BattleSrand, a.BattleSrand);
            Assert.Equal(e.LevelID, a.LevelID);
            Assert.Equal(e.LevelCount, a.LevelCount);
            Assert.Equal(e.BrainDatas.Count, a.BrainDatas.Count);
            AssertSameTree(e.BrainDatas[0], a.BrainDatas[0]);
            Assert.Equal(e.NodeInventoryDatas.Count, a.NodeInventoryDatas.Count);
            AssertSameTree(e.NodeInventoryDatas[0], a.NodeInventoryDatas[0]);
            Assert.Empty(a.NodeComponentInventoryDatas);
            Assert.Equal(e.CurLevelFinished, a.CurLevelFinished);
            Assert.Equal(e.PassLevelSkillNodeSelectChance, a.PassLevelSkillNodeSelectChance);
            Assert.Equal(e.LevelUpSkillNodeSelectChance, a.LevelUpSkillNodeSelectChance);
            AssertSameTree(e.AllNodeDatas[0], a.AllNodeDatas[0]);
            Assert.Equal(e.Exp, a.Exp);
            Assert.Equal(e.Lv, a.Lv);
            Assert.Equal(e.BuildVersion, a.BuildVersion);
            Assert.Equal(e.EndlessMode, a.EndlessMode);
            Assert.Equal(e.CurEndlessLevelID, a.CurEndlessLevelID);
            AssertSameSequence(e.EndlessLevelSrand, a.EndlessLevelSrand);
            Assert.Equal(e.SummaryPhase, a.SummaryPhase);
            Assert.Equal(e.FunMode, a.FunMode);
            Assert.Equal(e.FunModeBannedOrgans, a.FunModeBannedOrgans);
            Assert.Equal(e.DailyChanllenge, a.DailyChanllenge);
            Assert.Equal(e.DailyChallengeContent.DateTime, a.DailyChallengeContent.DateTime);
            Assert.Equal(e.DailyChallengeContent.CharacterID, a.DailyChallengeContent.CharacterID);
            Assert.Equal(e.DailyChallengeContent.Buff, a.DailyChallengeContent.Buff);
            Assert.Equal(e.DailyChallengeContent.Debuff, a.DailyChallengeContent.Debuff);
            Assert.Equal(e.NewComponentTip, a.NewComponentTip);
        }

        [Fact]
        public void GameSaveData_StaleTrailingBytesAreIgnored()
        {
            var d = SampleSave();
            var bytes = Write(d);
            // The serialized bytes are placed at the start of a buffer 100 bytes longer, and the
            // tail is filled with 0xCD. This matches a file that still holds bytes from an
            // earlier, longer write.
            var file = new byte[bytes.Length + 100];
            Array.Copy(bytes, file, bytes.Length);
            for (int i = bytes.Length; i < file.Length; i++)
                file[i] = 0xCD;

            // The read must stop at the end of the save's own fields; the 0xCD tail must not
            // change any compared value.
            AssertSameSave(d, new Swift.RingBuffer(file).Read<GameSaveData>());
        }

        [Fact]
        public void GameSaveData_OlderShorterLayoutGivesDefaults()
        {
            // The buffer for this object ends right after Cell, so the reader runs out of data
            // partway through GameSaveData's fields.
            var old = new OldGameSaveData
            {
                CharacterID = 3,
                X = 4,
                Y = 5,
                PlayerGameData = new PlayerGameData { Difficulty = Difficulty.Daily, GameElapsed = 6 },
                Cell = 7,
            };
            // No exception is expected here, although the buffer is shorter than a full
            // GameSaveData.
            var r = new Swift.RingBuffer(Write(old)).Read<GameSaveData>();
            // The expected defaults are taken from a new instance rather than written out, so
            // changing a default in GameSaveData does not break this test.
            var fresh = new GameSaveData();

            Assert.Equal(3, r.CharacterID);
            Assert.Equal(4f, r.X);
            Assert.Equal(5f, r.Y);
            Assert.Equal(Difficulty.Daily, r.PlayerGameData.Difficulty);
            Assert.Equal(6.0, r.PlayerGameData.GameElapsed);
            Assert.Equal(7, r.Cell);
            // Everything after Cell keeps the values a new GameSaveData starts with.
            Assert.Equal(fresh.StoredCell, r.StoredCell);
            Assert.Equal(fresh.Lv, r.Lv);
            Assert.Equal(fresh.CurEndlessLevelID, r.CurEndlessLevelID);
            Assert.Equal(fresh.BuildVersion, r.BuildVersion);
            // After such a load, Srand and DailyChallengeContent are null while the collections
            // are empty, so code that uses a loaded save has to allow for both.
            Assert.Null(r.Srand);
            Assert.Empty(r.PurchasedData);
            Assert.Empty(r.BrainDatas);
            Assert.Empty(r.AllNodeDatas);
            Assert.False(r.EndlessMode);
            Assert.Null(r.DailyChallengeContent);
        }

        [Fact]
        public void GameSaveData_OtherVersionTagIsRefused()
        {
            var other = new OldGameSaveData { Tag = "NotAkali" };
            // ThrowsAny accepts any exception type; the test only fixes that a different tag is
            // refused.
            Assert.ThrowsAny<Exception>(() => new Swift.RingBuffer(Write(other)).Read<GameSaveData>());
            // A zero-length buffer holds no tag at all and must also be refused.
            Assert.ThrowsAny<Exception>(() => new Swift.RingBuffer(new byte[0]).Read<GameSaveData>());
        }

        [Fact]
        public void GameSaveManager_SavesAndLoadsTheRunFile()
        {
            // SavePath is the real run file, so the wrapper puts back whatever was there before.
            WithFileKept(GameSaveManager.SavePath, () =>
            {
                var manager = new GameSaveManager();

                // A longer save first; the shorter one below must leave no stale bytes after it.
                var longer = SampleSave();
                // Twenty extra trees make the first file clearly longer than the second.
                for (int i = 0; i < 20; i++)
                    longer.AllNodeDatas.Add(Tree());
                // The calls below rely on SaveData writing whatever SetData last stored, and on
                // Load placing its result where GetData returns it.
                GameSaveData.SetData(longer);
                manager.SaveData();

                var d = SampleSave();
                GameSaveData.SetData(d);
                manager.SaveData();
                // The file length must equal the serialized length exactly; a longer file would
                // mean bytes from the first save were left after the second.
                Assert.Equal(Write(d).Length, new FileInfo(GameSaveManager.SavePath).Length);

                // Clearing the current save first ensures the non-null result below comes from the
                // file.
                GameSaveData.SetData(null);
                manager.Load();
                var r = GameSaveData.GetData();
                Assert.NotNull(r);
                AssertSameSave(d, r);
                // Single shows that the 20 extra trees from the first save are gone.
                Assert.Single(r.AllNodeDatas);
            });
            // Runs outside the wrapper and clears the static current save, so other tests do not
            // see it.
            GameSaveData.SetData(null);
        }

        [Fact]
        public void GameData_ReadsBackWhatItWrote()
        {
            EnsureCsvManager();
            var d = new GameData();
            d.Punished = true;
            d.InfoDetail = false;
            d.GameLanguage = GameLanguage.Japanese;
            d.MusicVolume = 0.3f;
            d.SEVolume = 0.8f;
            d.Resolution = GameResolution.W1280_H720;
            // Unlocks are checked on the read copy by calling UnlockOrgan and UnlockDifficulty
            // again and expecting false.
            d.UnlockOrgan(17);
            d.UnlockDifficulty(2);
            d.DiscoverNode(101);
            d.EffectAlpha = 0.4f;
            d.TrainHPOption = TrainHPOption.Low;
            d.TrainFrequencyOption = TrainFrequencyOption.High;
            d.UnlockEndlessDifficulty(3);
            // After this one call with 44, the read copy is expected to report 1 reserve point.
            d.AddEndlessReservePointByAchivement(44);
            d.UnlockFunMode();
            // Triggers and effectors are stored separately; GetFunModeAllBannedOrgans is expected
            // to list the triggers and then the effectors, giving 1, 2, 9.
            d.SetFunModeBannedOrgans(new List<int> { 1, 2 }, new List<int> { 9 });
            d.UnlockDailyChallenge();
            d.MouseMove = true;

            var r = new Swift.RingBuffer(Write(d)).Read<GameData>();

            Assert.True(r.Punished);
            Assert.False(r.InfoDetail);
            Assert.Equal(GameLanguage.Japanese, r.GameLanguage);
            Assert.Equal(0.3f, r.MusicVolume);
            Assert.Equal(0.8f, r.SEVolume);
            Assert.Equal(GameResolution.W1280_H720, r.Resolution);
            Assert.False(r.UnlockOrgan(17));
            Assert.False(r.UnlockDifficulty(2));
            Assert.True(r.IsNodeDiscovered(101));
            // 102 was never discovered, which shows discovery is kept per id.
            Assert.False(r.IsNodeDiscovered(102));
            Assert.Equal(0.4f, r.EffectAlpha);
            Assert.Equal(TrainHPOption.Low, r.TrainHPOption);
            Assert.Equal(TrainFrequencyOption.High, r.TrainFrequencyOption);
            Assert.True(r.IsEndlessDifficultyUnlocked(3));
            Assert.Equal(1, r.GetEndlessReservePoints());
            Assert.True(r.IsFunModeUnlocked());
            Assert.Equal(new List<int> { 1, 2 }, r.GetFunModeTriggers());
            Assert.Equal(new List<int> { 9 }, r.GetFunModeEffectors());
            Assert.Equal(new List<int> { 1, 2, 9 }, r.GetFunModeAllBannedOrgans());
            Assert.True(r.IsDailyChallengeUnlocked());
            Assert.True(r.MouseMove);
        }

        [Fact]
        public void GameData_CharacterDataReadsBack()
        {
            EnsureCsvManager();
            var old = new OldGameData();
            // The character goes into OldGameData and is read back as GameData, which covers the
            // shared leading fields ending where this shorter buffer ends.
            var c = new CharacterData { ID = 901, Unlocked = true, Cleared = true, ClearMax = Difficulty.Daily };
            // Key 1 maps to a list that holds a null, and key 2 maps to a null list; both kinds of
            // null must survive.
            c.ReserveDic[1] = new List<SkillNodeSaveData> { Tree(), null };
            c.ReserveDic[2] = null;
            old.CharacterDic[901] = c;

            var r = new Swift.RingBuffer(Write(old)).Read<GameData>().GetCharacterData(901);

            Assert.NotNull(r);
            Assert.Equal(901, r.ID);
            Assert.True(r.Unlocked);
            Assert.True(r.Cleared);
            Assert.Equal(Difficulty.Daily, r.ClearMax);
            Assert.Equal(2, r.ReserveDic[1].Count);
            AssertSameTree(Tree(), r.ReserveDic[1][0]);
            Assert.Null(r.ReserveDic[1][1]);
            // ContainsKey together with Null separates a key stored with a null value from a key
            // that was dropped.
            Assert.True(r.ReserveDic.ContainsKey(2));
            Assert.Null(r.ReserveDic[2]);
        }

        [Fact]
        public void GameData_OtherVersionTagIsRefused()
        {
            EnsureCsvManager();
            var other = new OldGameData { Tag = "NotArchetto" };
            Assert.ThrowsAny<Exception>(() => new Swift.RingBuffer(Write(other)).Read<GameData>());
        }

        [Fact]
        public void GameDataManager_SaveOverwritesInPlaceAndReadsBack()
        {
            EnsureCsvManager();
            // GameDataManager.path is the real settings file; the wrapper restores it afterwards.
            WithFileKept(GameDataManager.path, () =>
            {
                var manager = new GameDataManager();

                var longer = new GameData();
                // Discovering 200 nodes makes the first file longer than the one written next.
                for (int i = 0; i < 200; i++)
                    longer.DiscoverNode(i);
                manager.Save(longer);
                long longerLength = new FileInfo(GameDataManager.path).Length;

                var d = new GameData();
                d.GameLanguage = GameLanguage.Japanese;
                d.MusicVolume = 0.7f;
                d.DiscoverNode(5000);
                d.MouseMove = true;
                manager.Save(d);

                // Read as GameDataManager.Load reads the file.
                GameData r;
                // Reads the whole file in one block, as GameDataManager.Load does. FileMode.Open
                // throws if Save did not create the file.
                using (var br = new BinaryReader(new FileStream(GameDataManager.path, FileMode.Open)))
                {
                    byte[] raw = br.ReadBytes((int)br.BaseStream.Length);
                    // A strictly shorter file shows that nothing from the longer save remains
                    // after the new data.
                    Assert.True(raw.Length < longerLength);
                    r = new Swift.RingBuffer(raw).Read<GameData>();
                }

                Assert.Equal(GameLanguage.Japanese, r.GameLanguage);
                Assert.Equal(0.7f, r.MusicVolume);
                Assert.True(r.IsNodeDiscovered(5000));
                // Node 5 was discovered only in the first save, so false here shows that no state
                // from that save leaks into the second.
                Assert.False(r.IsNodeDiscovered(5));
                Assert.True(r.MouseMove);
            });
        }

        [Fact]
        public void SRandom_SameSequenceAfterSaveAndRestore()
        {
            // Ten steps are taken before writing, so the restored generator has to continue from
            // the same position, not restart from the seed.
            var srand = new SRandom(20240307);
            for (int i = 0; i < 10; i++)
                srand.Next();

            var restored = new Swift.RingBuffer(Write(srand)).Read<SRandom>();

            // An equal Seed alone is not enough; the loop checks that both generators produce the
            // same values from here on.
            Assert.Equal(srand.Seed, restored.Seed);
            for (int i = 0; i < 100; i++)
            {
                Assert.Equal(srand.Next(), restored.Next());
                Assert.Equal(srand.Next10000(), restored.Next10000());
                Assert.Equal(srand.Next(5, 9), restored.Next(5, 9));
            }
        }

        [Fact]
        public void SRandom_SameSeedSameSequenceAndCloneGoesOnFromTheSamePoint()
        {
            // Two generators built from the same seed must give the same values. A clone taken
            // after 20 steps must then follow the original, and each Next10000 value must lie
            // between 0 and 9999 inclusive.
            var a = new SRandom(42);
            var b = new SRandom(42);
            for (int i = 0; i < 20; i++)
                Assert.Equal(a.Next(), b.Next());

            var c = a.Clone();
            for (int i = 0; i < 20; i++)
            {
                var n = a.Next10000();
                Assert.Equal(n, c.Next10000());
                Assert.InRange(n, 0, 9999);
            }
        }

        [Fact]
        public void SRandom_InsideTheRunSaveGoesOnWhereItStood()
        {
            var d = SampleSave();
            // The clone is taken before writing, so it holds the saved position, which SampleSave
            // set one step past the seed.
            var expected = d.Srand.Clone();
            var r = new Swift.RingBuffer(Write(d)).Read<GameSaveData>();

            // GameSaveData.Recover hands the player a clone of the saved generator.
            var restored = r.Srand.Clone();
            // Fifty values in a row must match, so the restored generator continues where the
            // saved one stood.
            for (int i = 0; i < 50; i++)
                Assert.Equal(expected.Next(), restored.Next());
        }
    }
}
