/*
 * Drives the Home scene through scripted TestGame sessions and checks what the screen, the console
 * output and the loaded scene show. Each test passes commands to game.Run as strings: a click with
 * a type name, an optional "#" index and a method, a wait in seconds, a left or right swipe, or
 * back. Assertions read the text dump from game.Show, game.Output, EngineHost.LoadedScene or
 * singletons such as PlayerDataManager and GlobalSettings. Some tests change player data directly
 * between scripts, or open a second TestGame on the same DataFolder to check what was saved.
 * CurrentDot reads which page dot is lit.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using UnityEngine;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Helpers.ScenesManager;
using Tortavel.Kubiko.UserInterface.Home.Elements;

namespace Game.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Every script waits after Play before clicking on the pages, since a pack click straight
        /// after Play counts as a click on a hidden group.
        /// </summary>
        private const string Play = "click UIHomeScreenController OnPlayButtonClick";
        private const string Next = "click UIPuzzleSelectionGroup OnNextPageButtonClick";
        private const string Previous = "click UIPuzzleSelectionGroup OnPreviousPageButtonClick";
        private const string OpenPack = "click UIPuzzleSelectionGroup OnPuzzlePackButtonClick";

        private static PlayerDataManager Player
        {
            get { return PlayerDataManager.Instance; }
        }

        [Fact]
        public void StartShowsTheMainMenuWithVersionAndCoinsAndAppliesRemoteDefaults()
        {
            using (TestGame game = new TestGame())
            {
                string screen = game.Show();
                // A fresh save starts with 50 coins, and the remote defaults from the resources
                // set the hint price, the small coin pack and pack 3's lock.
                Assert.Contains("scene: Home, coins: 50", screen);
                Assert.Contains("[_mainMenuGroup]", screen);
                Assert.Contains("_versionLabel: 1.2.2", screen);
                Assert.Contains("_coinsBalance: 50", screen);
                Assert.False(Player.FirstLaunch);
                Assert.True(Player.Data.UseDataSync);
                Assert.Equal(10, GlobalSettings.Instance.HintPrice);
                Assert.Equal(300, GlobalSettings.Instance.SmallCoinsPack);
                Assert.True(LockedPacksManager.Instance.IsLevelPackLocked(3));
                Assert.Equal(1, game.Find<UITexture>().mainTexture.width);

                // The sign-in line appears only once game time passes about four seconds, so it is
                // checked on both sides of the wait.
                Assert.DoesNotContain("[sign-in]", game.Output);
                game.Run("wait 4.1");
                Assert.Contains("[sign-in]", game.Output);

                // Defaults that lack keys and a pack's price still apply what they hold.
                string resources = Directory.CreateTempSubdirectory("voxel-puzzle-resources").FullName;
                foreach (string file in Directory.GetFiles(EngineHost.ResourcesFolder, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(resources, Path.GetRelativePath(EngineHost.ResourcesFolder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
                File.WriteAllText(Path.Combine(resources, "defaultRemoteJSON.json"),
                    "{ \"hint_price\": 15, \"locked_packs\": [ { \"id\": 2, \"year\": 2035, \"month\": 1, \"day\": 1, \"locked\": true } ] }");
                // From here on, resource loads read the copy; reloading Home makes the remote
                // defaults apply again, and the short wait lets that scene run.
                EngineHost.ResourcesFolder = resources;
                EngineHost.LoadScene("Home");
                game.Run("wait 0.1");
                Assert.Equal(15, GlobalSettings.Instance.HintPrice);
                Assert.True(LockedPacksManager.Instance.IsLevelPackLocked(2));
            }
        }

        [Fact]
        public void PagesShowEachPackWithItsProgressAndChangeByButtonsDotsAndSwipes()
        {
            using (TestGame game = new TestGame())
            {
                // Play opens the pages on First Steps, the second dot; dot 0 is the How to play
                // page.
                game.Run(Play, "wait 2");
                Assert.Contains("_label: First Steps\n  _progressLabel: 0/3", game.Show());
                Assert.Equal(1, CurrentDot());

                game.Run(Next);
                Assert.Contains("_label: Animals", game.Show());
                // A left swipe moves forward like Next, from Animals to Castles at dot 3.
                game.Run("swipe left");
                string castles = game.Show();
                // Castles is still locked on a fresh save, so its page shows a countdown and an
                // unlock offer.
                Assert.Contains("_lockedLabel: Unlocks in ", castles);
                Assert.Contains("_label: Unlock now", castles);
                Assert.Equal(3, CurrentDot());

                // The right swipe goes back one page; the dot button then jumps straight to More
                // games, the last of the six dots.
                game.Run("swipe right", "click UIPagesNavigationButton#5 OnClick");
                Assert.Contains("_label: More games", game.Show());
                Assert.Equal(5, CurrentDot());
                // One dot per page: How to play, the three packs, the page after them and More
                // games.
                Assert.Equal(6, EngineHost.Find<UIPagesNavigationButton>().Count);

                // The Previous presses beyond the first page are expected to leave the pages on
                // dot 0.
                game.Run("click UIPagesNavigationButton#1 OnClick", Previous, Previous, Previous);
                Assert.Contains("_label: How to play", game.Show());
                Assert.Equal(0, CurrentDot());
            }
        }

        [Fact]
        public void APackOpensWithItsFirstLevelAndSolvedLevelsWithStars()
        {
            using (TestGame game = new TestGame())
            {
                game.Run(Play, "wait 2", OpenPack, "wait 1");
                string grid = game.Show();
                // Only the first of the pack's three levels is open on a fresh save.
                Assert.Contains("level 1: open 1\n  level 2: locked\n  level 3: locked", grid);
                Assert.DoesNotContain("level 4", grid);

                // This click loads no level and the scene stays Home, unlike the plain
                // UILevelButton click in other tests, which reaches the Tutorial scene.
                game.Run("click UILevelButton#1 OnClick", "wait 2");
                Assert.Equal("Home", EngineHost.LoadedScene);

                // The two backs close the grid and then the pages; progress is then written
                // straight into the player data, and reopening the pack must show it.
                game.Run("back", "back");
                Player.CompleteLevel(101, 1, 100f, new List<int>(), 3, 0);
                Player.UnlockLevel(102);
                game.Run(Play, "wait 2", OpenPack, "wait 1");
                Assert.Contains("level 1: open 1, solved, 2 stars\n  level 2: open 2\n  level 3: locked", game.Show());
                Assert.Contains("_progressLabel: 1/3", game.Show());

                game.Run("back");
                Assert.DoesNotContain("level 1", game.Show());
                Assert.Contains("_label: First Steps", game.Show());
                game.Run("back");
                Assert.Contains("[_mainMenuGroup]", game.Show());
            }
        }

        [Fact]
        public void AClickOnWhatIsNotShownDoesNothing()
        {
            using (TestGame game = new TestGame())
            {
                // Three of these clicks reach UIPuzzleSelectionGroup while it is hidden: Previous
                // before Play, OpenPack over the settings, and OpenPack right after Play before
                // any wait; each must only log a not-shown line.
                game.Run(Previous, "click UIHomeScreenController OnSettingsButtonClick", OpenPack, "click UISettingsGroup OnBackButtonClick", Play, OpenPack);
                // Split gives one more part than there are matches, so subtracting one counts the
                // messages, three here.
                Assert.Equal(3, game.Output.Split("UIPuzzleSelectionGroup is not shown").Length - 1);
                // After the wait the same pack click opens the first pack's grid.
                game.Run("wait 2", OpenPack, "wait 1");
                Assert.Contains("level 1: open 1", game.Show());
            }
        }

        [Fact]
        public void ALevelOpensThroughTheTutorialTheFirstTimeThenStraightAway()
        {
            using (TestGame game = new TestGame())
            {
                // The first opening of the first level goes through the Tutorial scene, which is
                // loaded after the 1.2-second wait.
                game.Run(Play, "wait 2", OpenPack, "wait 1", "click UILevelButton OnClick", "wait 1.2");
                Assert.Equal("Tutorial", EngineHost.LoadedScene);
                Assert.Contains("_text: Drag a cube", game.Show());

                game.Run("click UITutorialScreenController OnContinueButtonClick", "wait 0.5");
                Assert.Equal("Main", EngineHost.LoadedScene);
                // Continue loads Main with a fresh puzzle: 12 rotations left and none made by the
                // player.
                Assert.Contains("puzzle: rotations left 12, player rotations 0", game.Show());

                // Pause, menu and confirm leave the level; Home comes back with the pack grid
                // still open.
                game.Run("click UIGameScreenController OnPauseButtonClick", "click UIGameScreenController OnMenuButtonClick",
                    "click PopupConfirm OnConfirmButtonClick", "wait 1.2");
                Assert.Equal("Home", EngineHost.LoadedScene);
                Assert.Contains("level 1: open 1", game.Show());

                // The second opening skips the tutorial and goes straight to Main.
                game.Run("click UILevelButton OnClick", "wait 1.2");
                Assert.Equal("Main", EngineHost.LoadedScene);
            }
        }

        [Fact]
        public void ALockedPackIsBoughtOnlyWithEnoughCoins()
        {
            string folder;
            using (TestGame game = new TestGame())
            {
                folder = game.DataFolder;
                // Two Nexts from First Steps reach Castles, the locked pack 3, so the pack click
                // asks for a purchase.
                game.Run(Play, "wait 2", Next, Next, OpenPack);
                string confirm = game.Show();
                Assert.Contains("[PopupConfirm]\n  Header: Unlock this pack?\n  Price: 60 coins\n  Balance: 50 coins", confirm);

                game.Run("click PopupConfirm OnCancelButtonClick");
                Assert.DoesNotContain("[PopupConfirm]", game.Show());
                Assert.True(LockedPacksManager.Instance.IsLevelPackLocked(3));

                // Confirming with 50 of the 60 coins gives the not-enough-coins popup and spends
                // nothing.
                game.Run(OpenPack, "click PopupConfirm OnConfirmButtonClick");
                Assert.Contains("Header: Not enough coins", game.Show());
                Assert.Equal(50, Player.Wallet.Coins);
                game.Run("click PopupConfirm OnCancelButtonClick");

                // Worked purchase: 50 + 10 = 60 coins covers the 60-coin price exactly and leaves
                // 0, and the page then shows Castles open with no progress.
                Player.Wallet.AddCoins(10, false);
                game.Run(OpenPack, "click PopupConfirm OnConfirmButtonClick");
                Assert.Contains("_label: Castles\n  _progressLabel: 0/3", game.Show());
                Assert.Contains("_coinsBalance: 0", game.Show());
                // The bought pack opens like any other.
                game.Run(OpenPack, "wait 1");
                Assert.Contains("level 1: open 1", game.Show());
            }
            // A new session on the same folder must find both the purchase and the empty balance
            // saved.
            using (new TestGame(folder))
            {
                Assert.True(Player.IsLevelPackUnlocked(3));
                Assert.Equal(0, Player.Wallet.Coins);
            }
        }

        [Fact]
        public void TutorialMoreLevelsAndMoreGamesPages()
        {
            using (TestGame game = new TestGame())
            {
                // Previous from First Steps reaches How to play; its pack click loads the Tutorial
                // scene, and Continue returns to Home on that same page rather than to a level.
                game.Run(Play, "wait 2", Previous, OpenPack, "wait 1.2");
                Assert.Equal("Tutorial", EngineHost.LoadedScene);
                game.Run("click UITutorialScreenController OnContinueButtonClick", "wait 1");
                Assert.Equal("Home", EngineHost.LoadedScene);
                Assert.Contains("_label: How to play", game.Show());

                // Four Nexts from How to play reach the page after the packs, whose click shows
                // the rate prompt; after Later, one more Next reaches More games, whose click
                // opens the URL that Application.OpenURL prints with the [url] prefix.
                game.Run(Next, Next, Next, Next, OpenPack);
                Assert.Contains("[PopupRateMe]", game.Show());
                game.Run("click PopupRateMe OnLaterButtonClick", Next, OpenPack);
                Assert.Contains("[url] " + GlobalSettings.Instance.MoreGamesURL, game.Output);
            }
        }

        [Fact]
        public void SettingsToggleSoundMusicGraphicsAndResetProgress()
        {
            using (TestGame game = new TestGame())
            {
                // A solved level gives the reset below something to clear.
                Player.CompleteLevel(101, 1, 30f, new List<int>(), 3, 0);
                game.Run("click UIHomeScreenController OnSettingsButtonClick");
                // Graphics quality starts Low on a fresh save.
                Assert.Contains("_graphicsQualityButtonLabel: Graphics: Low", game.Show());

                game.Run("click UISettingsGroup OnSoundButtonClick", "click UISettingsGroup OnMusicButtonClick", "click UISettingsGroup OnGraphicsQualityButtonClick");
                string settings = game.Show();
                Assert.Contains("_soundButtonIcon (dimmed)", settings);
                Assert.Contains("_musicButtonIcon (dimmed)", settings);
                Assert.Contains("_graphicsQualityButtonLabel: Graphics: High", settings);
                Assert.True(DarkTonic.MasterAudio.MasterAudio.SoundsMuted);
                // The save file already holds the sound setting right after the click, before the
                // settings are closed.
                Assert.Contains("\"_soundEnabled\": false", File.ReadAllText(Path.Combine(game.DataFolder, GlobalSettings.Instance.SaveGameFilename)));

                // Reset asks first; after confirming, 101 is no longer completed in any mode (mode
                // 0) but stays unlocked.
                game.Run("click UISettingsGroup OnResetButtonClick");
                Assert.Contains("Header: Reset progress?", game.Show());
                game.Run("click PopupConfirm OnConfirmButtonClick");
                Assert.False(Player.IsLevelWithIDCompletedInGameModeWithID(101, 0));
                Assert.True(Player.IsLevelWithIDUnlocked(101));

                game.Run("click UISettingsGroup OnBackButtonClick");
                Assert.DoesNotContain("[_settingsGroup]", game.Show());
            }
        }

        [Fact]
        public void ChoosingGermanReloadsHomeInGerman()
        {
            using (TestGame game = new TestGame())
            {
                game.Run("click UIHomeScreenController OnSettingsButtonClick", "click UISettingsGroup OnLocalisationButtonClick");
                Assert.Contains("[_localisationGroup]", game.Show());
                // Back from the language list returns to settings, not to the main menu.
                game.Run("click UILocalisationGroup OnBackButtonClick");
                Assert.Contains("[_settingsGroup]", game.Show());

                // The one-second wait lets Home reload in German before Play is clicked.
                game.Run("click UISettingsGroup OnLocalisationButtonClick", "click UILocalisationGroup OnDEButtonClick", "wait 1", Play, "wait 2");
                Assert.Contains("_label: Erste Schritte", game.Show());
                // Two left swipes reach the locked Castles page, whose countdown label is
                // translated too.
                game.Run("swipe left", "swipe left");
                Assert.Contains("_lockedLabel: Verfügbar in ", game.Show());
            }
        }

        [Fact]
        public void CreditsShowTheVersionAndOpenContactLinksAndTheAdTestSuite()
        {
            using (TestGame game = new TestGame())
            {
                game.Run("click UIHomeScreenController OnCreditsButtonClick");
                // Credits show the version with a v prefix and a bracketed number, unlike the
                // plain 1.2.2 on the main menu.
                Assert.Contains("[_creditsGroup]\n  _versionLabel: v1.2.2 (545)", game.Show());

                // The contact button prints a mail line and the two social buttons open URLs, all
                // checked in the console output.
                game.Run("click UICreditsGroup OnContactButtonClick", "click UICreditsGroup OnFacebookButtonClick", "click UICreditsGroup OnTwitterButtonClick");
                Assert.Contains("[mail] to: support@puzzlestudio.example", game.Output);
                Assert.Contains("[url] http://www.puzzlegame.example/facebook", game.Output);
                Assert.Contains("[url] http://www.puzzlegame.example/twitter", game.Output);

                // Four clicks on the name button show nothing; only the fifth opens the ad
                // mediation test suite.
                for (int i = 0; i < 4; i++)
                {
                    game.Run("click UICreditsGroup OnMyNameButtonClick");
                }
                Assert.DoesNotContain("test suite", game.Output);
                game.Run("click UICreditsGroup OnMyNameButtonClick");
                Assert.Contains("[ads] mediation test suite shown", game.Output);

                game.Run("click UICreditsGroup OnBackButtonClick");
                Assert.DoesNotContain("[_creditsGroup]", game.Show());
            }
        }

        [Fact]
        public void TheBackKeyClosesEachLayerAndQuitsOnTheMainMenu()
        {
            using (TestGame game = new TestGame())
            {
                // Back closes settings, credits and the language list one layer at a time.
                game.Run("click UIHomeScreenController OnSettingsButtonClick", "back");
                Assert.DoesNotContain("[_settingsGroup]", game.Show());
                game.Run("click UIHomeScreenController OnCreditsButtonClick", "back");
                Assert.DoesNotContain("[_creditsGroup]", game.Show());
                game.Run("click UIHomeScreenController OnSettingsButtonClick", "click UISettingsGroup OnLocalisationButtonClick", "back");
                Assert.Contains("[_settingsGroup]", game.Show());
                Assert.DoesNotContain("[_localisationGroup]", game.Show());
                // From the pack grid, back returns to the pages and then to the main menu; only a
                // back on the main menu sets Session.Quit.
                game.Run("back", Play, "wait 2", OpenPack, "wait 1", "back");
                Assert.Contains("_label: First Steps", game.Show());
                game.Run("back");
                Assert.Contains("[_mainMenuGroup]", game.Show());
                Assert.False(game.Session.Quit);
                game.Run("back");
                Assert.True(game.Session.Quit);
            }
        }

        [Fact]
        public void TheBackKeyClosesTheSelectionAfterReturningFromALevel()
        {
            using (TestGame game = new TestGame())
            {
                // Opens the level selection straight through ScenesManager, and two backs from
                // there must reach the main menu without quitting.
                ScenesManager.Instance.ShowLevelSelectionScene(1);
                game.Run("wait 1");
                Assert.Contains("level 1: open 1", game.Show());
                game.Run("back", "back");
                Assert.Contains("[_mainMenuGroup]", game.Show());
                Assert.False(game.Session.Quit);
            }
        }

        /// <summary>
        /// Finds the lit page dot: the position, in the list EngineHost.Find returns, of the first
        /// dot whose UISprite alpha is exactly 1, or -1 when no dot has it.
        /// </summary>
        private static int CurrentDot()
        {
            List<UIPagesNavigationButton> dots = EngineHost.Find<UIPagesNavigationButton>();
            return dots.FindIndex(dot => dot.GetComponent<UISprite>().alpha == 1f);
        }
    }
}
