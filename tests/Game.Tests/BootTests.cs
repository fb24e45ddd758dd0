/*
 * Checks the boot path from a fresh start. GameBoot.Start loads the boot scene and steps frames
 * until the start menu shows. By then the CSV tables are expected to be loaded. One test parses a
 * table straight from bytes with CsvHelper, and another checks that a setting survives a quit and
 * a restart.
 */
using Dradavio;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootShowsTheStartMenuWithEveryTableLoaded()
        {
            GameBoot.Start();

            Assert.NotNull(GameCore.I.Get<CsvManager>());
            Assert.NotEmpty(CsvManager.Instance.GetCsvActors());
            Assert.NotEmpty(CsvManager.Instance.GetCsvLevels());
            Assert.Null(GameBoot.Active<UIStartAni>());
        }

        // A table read with another separator (WriteCSV writes '*' by default) is split at that separator; a quoted
        // cell keeps it.
        [Fact]
        public void ATableIsSplitAtTheSeparatorItIsReadWith()
        {
            var rows = CsvHelper.ReadStringCsv<CsvTag>(System.Text.Encoding.UTF8.GetBytes("tid*modifier*hidedesc\n12*\"3*4\"*true\n"), null, '*');

            CsvTag tag = Assert.Single(rows.Values);
            Assert.Equal(12, tag.tid);
            Assert.Equal("3*4", tag.modifier);
            Assert.True(tag.hidedesc);
        }

        [Fact]
        public void SettingsSavedAtQuitAreFoundByTheNextStart()
        {
            GameBoot.Start();
            GameData.GetData().MusicVolume = 0.8f;
            GameBoot.Quit();

            // The second Start rebuilds the game's singletons and reloads the boot scene, so the
            // 0.8 read next has to come back through what Quit wrote.
            GameBoot.Start();

            Assert.Equal(0.8f, GameData.GetData().MusicVolume);
        }
    }
}
