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
            // Start must already be past UIStartAni, so no instance of it is active when Start
            // returns.
            Assert.Null(GameBoot.Active<UIStartAni>());
        }

        [Fact]
        public void SettingsSavedAtQuitAreFoundByTheNextStart()
        {
            GameBoot.Start();
            GameData.GetData().MusicVolume = 0.8f;
            // The volume set before Quit must reach the next Start, so Quit is what has to save
            // it.
            GameBoot.Quit();

            GameBoot.Start();

            Assert.Equal(0.8f, GameData.GetData().MusicVolume);
        }
    }
}
