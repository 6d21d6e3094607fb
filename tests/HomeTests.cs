using System.Linq;
using Xunit;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;

namespace Game.Tests
{
    public class HomeTests
    {
        [Fact]
        public void H1_StartShowsTheMainMenuWithVersionAndCoinsAndAppliesRemoteDefaults()
        {
            using (TestGame game = new TestGame())
            {
                string screen = game.Show();
                Assert.Contains("scene: Home, coins: 50", screen);
                Assert.Contains("[_mainMenuGroup]", screen);
                Assert.Contains("_versionLabel: 1.2.2", screen);
                Assert.Contains("_coinsBalance: 50", screen);
                Assert.False(PlayerDataManager.Instance.FirstLaunch);
                Assert.True(PlayerDataManager.Instance.Data.UseDataSync);
                Assert.Equal(10, GlobalSettings.Instance.HintPrice);
                Assert.Equal(300, GlobalSettings.Instance.SmallCoinsPack);
                Assert.True(LockedPacksManager.Instance.IsLevelPackLocked(3));
                Assert.Equal(1, ((UnityEngine.Texture)game.Find<UITexture>().mainTexture).width);

                Assert.DoesNotContain("[sign-in]", game.Output);
                game.Run("wait 4.1");
                Assert.Contains("[sign-in]", game.Output);
            }
        }
    }
}
