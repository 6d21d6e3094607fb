/*
 * Exercises the game's store, sign-in, cloud save, ad and rate-me services through TestGame,
 * reading the log lines they write to Output. PayingStore and SignedInUser are assigned to
 * Billing.Backend and Social.localUser partway through a test to switch from the unpaid or
 * signed-out case to the paid or signed-in one. SolveCrateAfter first records earlier level
 * completions, then solves the crate with two hints and clicks Next. This lets the tests check
 * what happens when the crate is the second, third or fourth level solved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Helpers.ScenesManager;
using Tortavel.Kubiko.Settings;

namespace Game.Tests
{
    public class ServicesTests
    {
        private const string Next = "click UIGameScreenController OnNextLevelButtonClick";

        private static PlayerDataManager Player
        {
            get { return PlayerDataManager.Instance; }
        }

        /// <summary>A store that takes the payment: it lies among the tests alone.</summary>
        private class PayingStore : StoreBackend
        {
            public override bool Pay(string productId)
            {
                // Reports every payment as taken, whatever the product.
                return true;
            }
        }

        private class SignedInUser : ILocalUser
        {
            public bool authenticated
            {
                get { return true; }
            }

            public void Authenticate(Action<bool> callback)
            {
                // Reports success to the callback straight away.
                callback(true);
            }
        }

        /// <summary>
        /// Solves the crate after the levels already completed, then asks for the next level.
        /// </summary>
        private static void SolveCrateAfter(TestGame game, int completedLevels)
        {
            // Take limits the completions to the first completedLevels IDs, so any value above 3
            // still records only three.
            foreach (int level in new[] { 201, 202, 203 }.Take(completedLevels))
            {
                Player.CompleteLevel(level, 1, 20f, new List<int>(), 2, 0);
            }
            Player.MarkTutorialAsCompleted(TutorialManager.GeneralTutorial);
            ScenesManager.Instance.ShowGameplayScene(1, 0);
            // Two confirmed hints undo the crate's two scramble steps, with three seconds each to
            // animate.
            game.Run("wait 0.1", "click UIGameScreenController OnHintButtonClick", "click PopupConfirm OnConfirmButtonClick", "wait 3",
                "click UIGameScreenController OnHintButtonClick", "click PopupConfirm OnConfirmButtonClick", "wait 3");
            Assert.Contains("solved yes", game.Show());
            // Next is clicked with no wait, so the caller can see what appears before the next
            // level opens.
            game.Run(Next);
        }

        [Fact]
        public void TheCoinsShopSellsPacksOnlyWhenTheStoreIsPaid()
        {
            using (TestGame game = new TestGame())
            {
                game.Run("click UIHomeScreenController OnCoinsButtonClick");
                Assert.Contains("[PopupCoinsShop]\n  Header: Coins shop\n  CoinsPackSmall: 300 coins\n  CoinsPackMedium: 1000 coins\n  CoinsPackBig: 10000 coins", game.Show());

                // The default backend takes no payment: the log says not paid and the balance
                // stays at 50.
                game.Run("click PopupCoinsShop OnSmallPackButtonClick");
                Assert.Contains("[billing] CoinsPackSmall: not paid", game.Output);
                Assert.Equal(50, Player.Wallet.Coins);

                Billing.Backend = new PayingStore();
                // With the paying store the medium pack adds 1000, so 50 + 1000 = 1050, shown with
                // a thousands separator.
                game.Run("click PopupCoinsShop OnMediumPackButtonClick", "click PopupCoinsShop OnCloseButtonClick");
                Assert.Equal(1050, Player.Wallet.Coins);
                Assert.Contains("_coinsBalance: 1,050", game.Show());
                Assert.DoesNotContain("[PopupCoinsShop]", game.Show());

                // The remove-ads button opens the same coins shop popup.
                game.Run("click UIHomeScreenController OnRemoveAdsButtonClick");
                Assert.Contains("[PopupCoinsShop]", game.Show());
            }
        }

        [Fact]
        public void SignInListsAndSyncGoToTheServicesAndTheMenuFollowsTheSignIn()
        {
            using (TestGame game = new TestGame())
            {
                game.Run("click UIHomeScreenController OnAchievementsButtonClick", "click UIHomeScreenController OnLeaderboardsButtonClick",
                    "click UIHomeScreenController OnGooglePlusButtonClick", "click UIHomeScreenController OnSyncButtonClick", "wait 2.1");
                // Splitting on the message and subtracting one counts its occurrences: three of
                // the four clicks report no account, and sync reports no signed-in player instead.
                Assert.Equal(3, game.Output.Split("[sign-in] no account").Length - 1);
                Assert.Contains("[cloud] saved games: no signed-in player", game.Output);
                object menu = EngineHost.Find<Tortavel.Kubiko.UserInterface.Home.UIMainMenuGroup>().Single();
                Assert.True(((UISprite)TestGame.Field(menu, "_googlePlusSprite")).enabled);
                // Signed out, the sign-in sprite is shown and the sync button is fully
                // transparent.
                Assert.Equal(0f, ((UISprite)TestGame.Field(menu, "_syncButton")).alpha);

                Social.localUser = new SignedInUser();
                // The 2.1-second wait lets the menu notice the new user. It then swaps the two
                // states, and the lists open instead of failing.
                game.Run("wait 2.1", "click UIHomeScreenController OnAchievementsButtonClick", "click UIHomeScreenController OnLeaderboardsButtonClick");
                Assert.False(((UISprite)TestGame.Field(menu, "_googlePlusSprite")).enabled);
                Assert.Equal(1f, ((UISprite)TestGame.Field(menu, "_syncButton")).alpha);
                Assert.Contains("[sign-in] achievements list shown", game.Output);
                Assert.Contains("[sign-in] leaderboards list shown", game.Output);
            }
        }

        [Fact]
        public void TheBetweenLevelsAdIsShownOnTheDueLevelThenTheNextLevelOpens()
        {
            using (TestGame game = new TestGame())
            {
                SolveCrateAfter(game, 1);
                // With one earlier completion no between-levels ad is shown.
                Assert.DoesNotContain("between_levels", game.Output);
            }
            using (TestGame game = new TestGame())
            {
                SolveCrateAfter(game, 2);
                Assert.Contains("[ads] interstitial shown: between_levels", game.Output);
                // After the ad is shown, the event count is back at 0 and the shown counter is 1.
                Assert.Equal(0, Player.Data.InterstitialsEvents);
                Assert.Equal(1, Player.Data.InterstitialsCounter);
                game.Run("wait 1.2");
                Assert.Equal(1, ScenesManager.Instance.GetLevelpackData().GetLevelIndex());
                // The next level opens after the ad with no confirm popup in the way.
                Assert.DoesNotContain("[PopupConfirm]", game.Show());
            }
        }

        [Fact]
        public void RemovingAdsStopsTheBetweenLevelsAdAndHidesWhatOnlyAdsNeed()
        {
            using (TestGame game = new TestGame())
            {
                Assert.NotNull(GameObjectNamed("RemoveAdsButton"));
                // The simulated purchase turns ads off and removes the active remove-ads root at
                // once.
                APIManager.Instance.Store.SimulateRemoveAdsPurchase();
                Assert.False(Player.AdsEnabled);
                Assert.Null(GameObjectNamed("RemoveAdsButton"));

                SolveCrateAfter(game, 2);
                Assert.DoesNotContain("between_levels", game.Output);
                game.Run("wait 1.2");
                Assert.Equal(1, ScenesManager.Instance.GetLevelpackData().GetLevelIndex());
            }
        }

        [Fact]
        public void TheRateMePopupIsDueAfterFourLevelsOncePerDayAndRatingPaysOnce()
        {
            using (TestGame game = new TestGame())
            {
                SolveCrateAfter(game, 3);
                // With three earlier completions the popup is due when the crate is solved, and
                // its event counter is reset to 0.
                Assert.Contains("[PopupRateMe]", game.Show());
                Assert.Equal(0, Player.Data.RateMeEventsCounter);

                int coins = Player.Wallet.Coins;
                game.Run("click PopupRateMe OnRateButtonClick", "wait 1.2");
                Assert.Contains("[url] " + GlobalSettings.Instance.StoreURL, game.Output);
                // Rating opens the store address and pays 100 coins.
                Assert.Equal(coins + 100, Player.Wallet.Coins);
                Assert.Equal(1, ScenesManager.Instance.GetLevelpackData().GetLevelIndex());
                Tortavel.Kubiko.UserInterface.Popups.PopupManager.Instance.ShowRateMePopup(LogScreens.LevelSelection);
                // A second rating from a popup opened by hand pays nothing more.
                game.Run("click PopupRateMe OnRateButtonClick");
                Assert.Equal(coins + 100, Player.Wallet.Coins);

                for (int i = 0; i < 4; i++)
                {
                    Player.CompleteLevel(301, 1, 20f, new List<int>(), 2, 0);
                }
                // Four more completions in the same game do not make the popup due again.
                Assert.False(RateMeController.Instance.ShouldDisplayPopup());
            }
            using (TestGame game = new TestGame())
            {
                for (int i = 0; i < 4; i++)
                {
                    // In a fresh game the popup becomes due only on the fourth completion.
                    Assert.False(RateMeController.Instance.ShouldDisplayPopup());
                    Player.CompleteLevel(301, 1, 20f, new List<int>(), 2, 0);
                }
                Assert.True(RateMeController.Instance.ShouldDisplayPopup());
                RateMeController.Instance.DisplayPopup(LogScreens.Game);
                for (int i = 0; i < 4; i++)
                {
                    Player.CompleteLevel(301, 1, 20f, new List<int>(), 2, 0);
                }
                // Once displayed, four more completions do not make it due again. Never then turns
                // the popup off for good in player data.
                Assert.False(RateMeController.Instance.ShouldDisplayPopup());
                game.Run("click PopupRateMe OnNeverButtonClick");
                Assert.False(Player.Data.DisplayRateMePopup);
            }
        }

        private static GameObject GameObjectNamed(string name)
        {
            // Returns the first root object with that name that is active itself, or null if none
            // is.
            return EngineHost.Roots().FirstOrDefault(root => root.name == name && root.activeSelf);
        }
    }
}
