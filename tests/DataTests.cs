/*
 * Checks the game's data layer: content read from the database, level results, achievements,
 * scoring, the wallet and text lookup. Each test opens a TestGame in a using block and then reads
 * singletons, mostly PlayerDataManager.Instance through the Player property. Most tests call the
 * managers' methods directly and assert on what they return. The first test instead drives the UI
 * with scripted commands through game.Run and reads the screen dump from game.Show. It then opens
 * a second TestGame on the first one's DataFolder, so its assertions can only pass on what the
 * first session saved.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Audio;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Data.PlayerData.Models;
using Tortavel.Kubiko.Localisation;

namespace Game.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Shared empty list passed as CompleteLevel's list argument; nothing may add to it, or
        /// later calls in any test would no longer pass an empty list.
        /// </summary>
        private static readonly List<int> NoHints = new List<int>();

        /// <summary>
        /// Read on each access rather than stored, so a test never holds an instance kept from an
        /// earlier TestGame.
        /// </summary>
        private static PlayerDataManager Player
        {
            get { return PlayerDataManager.Instance; }
        }

        [Fact]
        public void ProgressPlayedThroughTheScenesSurvivesAStop()
        {
            // Command prefixes: a click names a type and one of its methods, and Selection still
            // needs the method name appended.
            const string Selection = "click UIPuzzleSelectionGroup ";
            const string Hint = "click UIGameScreenController OnHintButtonClick";
            const string Confirm = "click PopupConfirm OnConfirmButtonClick";
            // Kept outside the using block so that the second session can reopen the save this one
            // writes.
            string folder;
            using (TestGame game = new TestGame())
            {
                folder = game.DataFolder;
                // The script mutes sound, switches to German, pages forward to the rate prompt,
                // confirms a pack click one page back, then opens the first pack's first level
                // through the tutorial and makes one drag.
                game.Run("click UIHomeScreenController OnSettingsButtonClick", "click UISettingsGroup OnSoundButtonClick",
                    "click UISettingsGroup OnLocalisationButtonClick", "click UILocalisationGroup OnDEButtonClick", "wait 1",
                    "click UIHomeScreenController OnPlayButtonClick", "wait 2",
                    Selection + "OnNextPageButtonClick", Selection + "OnNextPageButtonClick", Selection + "OnNextPageButtonClick",
                    Selection + "OnPuzzlePackButtonClick", "click PopupRateMe OnRateButtonClick",
                    Selection + "OnPreviousPageButtonClick", Selection + "OnPuzzlePackButtonClick", Confirm,
                    Selection + "OnPreviousPageButtonClick", Selection + "OnPreviousPageButtonClick", Selection + "OnPuzzlePackButtonClick", "wait 1",
                    "click UILevelButton OnClick", "wait 1.2", "click UITutorialScreenController OnContinueButtonClick", "wait 5",
                    "drag 320 568 520 568", "wait 1");
                // After the drag the undo tutorial is on screen; the two confirmed hint clicks
                // below move it on to the sharing tutorial.
                Assert.Contains("[_tutorialGroup]\n  _undoTutorial", game.Show());
                game.Run(Hint, Confirm, "wait 3", Hint, Confirm, "wait 4");
                Assert.Contains("[_tutorialGroup]\n  _shareTutorial", game.Show());
                Assert.Equal(89, Player.Wallet.Coins);
            }

            // Same folder, new session: everything asserted below must come from what the first
            // session saved.
            using (TestGame game = new TestGame(folder))
            {
                Assert.False(Player.FirstLaunch);
                Assert.Contains("[ads] interstitial shown: bootup", game.Output);
                Assert.Equal(89, Player.Wallet.Coins);
                // Level 101 keeps its three stars and only 102 is unlocked after it, while pack 3
                // stays open from the confirmed pack click.
                Assert.Equal(3, Player.GetNumberOfStarsForLevelInGameMode(101, 1));
                Assert.True(Player.IsLevelWithIDUnlocked(102));
                Assert.False(Player.IsLevelWithIDUnlocked(103));
                Assert.True(Player.IsLevelPackUnlocked(3));
                // The sound toggle must show both in AudioManager and in the MasterAudio mute
                // flag, while music, never clicked, stays on.
                Assert.False(AudioManager.Instance.IsSoundEnabled());
                Assert.True(DarkTonic.MasterAudio.MasterAudio.SoundsMuted);
                Assert.True(AudioManager.Instance.IsMusicEnabled());
                Assert.Equal(LanguageCode.DE, Player.Data.GetCurrentLanguage());
                Assert.True(Player.IsTutorialCompleted(TutorialManager.UndoTutorial));
                Assert.True(Player.IsTutorialCompleted(TutorialManager.SharingTutorial));
                // The hint tutorial is expected to stay incomplete even though the script clicked
                // the hint button twice.
                Assert.False(Player.IsTutorialCompleted(TutorialManager.HintTutorial));
                // Counting matches, rather than Contains, also catches the first-level achievement
                // being stored twice across the two sessions.
                Assert.Equal(1, Player.Data.UnlockedAchievements.Count(id => id == 1));
                Assert.Contains("_coinsBalance: 89", game.Show());
            }
        }

        [Fact]
        public void ContentComesFromTheDatabaseInOrder()
        {
            using (new TestGame())
            {
                GameDataManager data = GameDataManager.Instance;
                Assert.Equal(new[] { 1, 2, 3 }, data.GetLevelPacks().Select(p => p.id));
                Assert.Equal(new[] { "Crate", "Tower", "Gem" }, data.GetLevelPack(1).GetLevels().Select(l => l.name));
                Assert.Equal(new[] { 201, 202, 203 }, data.GetIDsOfAllLevelsInLevelPackWithID(2));
                // The zero-based index comes first and the pack id second, so (0, 1) is Crate and
                // (1, 1) is Tower.
                LevelData crate = data.GetLevelWithIndexFromLevelPack(0, 1);
                Assert.Equal(LevelData.Format.Magica, crate.DataFormat);
                Assert.Equal(2, crate.Rotations.Length);
                Assert.Equal(LevelData.Format.Qubicle, data.GetLevelWithIndexFromLevelPack(1, 1).DataFormat);
                Assert.Equal(1, data.GetDefaultGameModeID());
                Assert.Equal("default", data.GetGameModeWithID(1).name);
                Assert.Equal(10, data.GetHintWithType(HintType.Simple).price);
                // Six achievements in database order; three of them share the CompleteLevelPack
                // condition.
                Assert.Equal(new[] { AchievementUnlockCondition.CompleteFirstLevel, AchievementUnlockCondition.CompleteLevelPack, AchievementUnlockCondition.CompleteLevelPack,
                    AchievementUnlockCondition.CompleteLevelPack, AchievementUnlockCondition.CompleteLevelInTime, AchievementUnlockCondition.CompleteTheGame },
                    data.GetAllAchievements().Select(a => a.UnlockCondition));
                Assert.Equal(2, data.GetLeaderboardForLevelPack(2).id);
                Assert.Equal(new[] { "EN", "DE" }, data.GetLanguages().Select(l => l.code));
            }
        }

        [Fact]
        public void EachUnlockConditionUnlocksItsAchievement()
        {
            using (new TestGame())
            {
                // At 45 seconds the first completion earns only achievement 1; the 25-second run
                // that follows also earns 5, so the timed one is not earned at 45 seconds but is
                // at 25.
                Player.CompleteLevel(101, 1, 45f, NoHints, 5, 0);
                Assert.Equal(new[] { 1 }, Player.Data.UnlockedAchievements);

                Player.CompleteLevel(102, 1, 25f, NoHints, 5, 1);
                Assert.Contains(5, Player.Data.UnlockedAchievements);
                Assert.DoesNotContain(2, Player.Data.UnlockedAchievements);

                // Completing 103 finishes pack 1 and earns 2; 6 still waits for the other packs.
                Player.CompleteLevel(103, 1, 50f, NoHints, 5, 2);
                Assert.Contains(2, Player.Data.UnlockedAchievements);
                Assert.DoesNotContain(6, Player.Data.UnlockedAchievements);

                // These six levels finish packs 2 and 3 and with them the game, which brings the
                // set to all six IDs.
                foreach (int level in new[] { 201, 202, 203, 301, 302, 303 })
                {
                    Player.CompleteLevel(level, 1, 50f, NoHints, 5, 3);
                }
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Player.Data.UnlockedAchievements.OrderBy(id => id));
            }
        }

        [Fact]
        public void ALevelKeepsItsBestScoreAndStarsAndCountsInAnyGameMode()
        {
            using (new TestGame())
            {
                // Three runs of level 101; only the 30-second run with one hint is expected to be
                // kept, though it comes neither first nor last.
                Player.CompleteLevel(101, 1, 130f, NoHints, 10, 0);
                Player.CompleteLevel(101, 1, 30f, new List<int> { 1 }, 4, 0);
                Player.CompleteLevel(101, 1, 250f, NoHints, 10, 0);

                // Worked expectation for the kept run: 500 - 60 - 50 - 20 = 370, that is two
                // points per second over 30 seconds, 50 for the single entry in the list and five
                // for each of the 4 passed as the fifth argument.
                Assert.Equal(500 - 30 * 2 - 50 - 4 * 5, Player.Data.GetScoreForLevelInGameMode(101, 1));
                Assert.Equal(3, Player.GetNumberOfStarsForLevelInGameMode(101, 1));
                // Playtime is taken from the best run too, not from the latest at 250 seconds.
                Assert.Equal(30f, Player.Data.GetPlaytimeForLevelInGameMode(101, 1));
                // Mode 2 has no result for 101, while mode 0 is expected to match a completion in
                // any mode.
                Assert.Equal(0, Player.Data.GetScoreForLevelInGameMode(101, 2));
                Assert.False(Player.IsLevelWithIDCompletedInGameModeWithID(101, 2));
                Assert.True(Player.IsLevelWithIDCompletedInGameModeWithID(101, 0));

                Player.CompleteLevel(102, 2, 10f, NoHints, 1, 0);
                Player.CompleteLevel(103, 1, 10f, NoHints, 1, 0);
                // 101 and 103 are completed in mode 1 but 102 only in mode 2, so mode 1 counts two
                // and the all-three check fails; pack 1 still counts as completed across modes,
                // and packs 2 and 3 keep the game incomplete.
                Assert.Equal(2, Player.GetNumberOfCompletedLevelsForLevelPackInGameMode(1, 1));
                Assert.False(Player.AreLevelsWithIDsCompletedInGameModeWithID(new List<int> { 101, 102, 103 }, 1));
                Assert.True(Player.IsLevelPackWithIDCompletedInAnyGameMode(1));
                Assert.False(Player.IsGameCompleted());
            }
        }

        [Fact]
        public void TheGameModeTurnsTimeIntoScoreStarsAndCoins()
        {
            using (new TestGame())
            {
                GameModeData mode = GameDataManager.Instance.GetGameModeWithID(1);
                // Times on both sides of the star bounds: up to 60.9 seconds gives 3, 61 gives 2,
                // 240 gives 1 and 241 gives none.
                Assert.Equal(new[] { 3, 3, 2, 1, 0 }, new[] { 10f, 60.9f, 61f, 240f, 241f }.Select(t => mode.ConvertTimeToStars(t, 0, 0, 0)));
                Assert.Equal(2, mode.ConvertTimeToStars(130f, 0, 0, 20));
                // Score here is 500 less 2 per second and 5 per unit of the third argument: 500 -
                // 40 - 15 = 445.
                Assert.Equal(500 - 2 * 20 - 5 * 3, mode.ConvertTimeToScore(20f, 0, 3, 0));
                // 1000 seconds with large counts would take the score far below zero, yet 100 is
                // expected.
                Assert.Equal(100, mode.ConvertTimeToScore(1000f, 3, 30, 0));
                // Coins start from 30 and drop by 2 and by 5 for this input, leaving 23; a
                // 1000-second run earns none.
                Assert.Equal(30 - 2 - 5, mode.ConvertTimeToCoins(20f, 1, 3, 0));
                Assert.Equal(0, mode.ConvertTimeToCoins(1000f, 0, 0, 0));
            }
        }

        [Fact]
        public void TheWalletBalanceIsTheStartBalanceWithEveryTransaction()
        {
            using (new TestGame())
            {
                Wallet wallet = Player.Wallet;
                // Worked balance: a start of 50 plus 30 minus 70 leaves 10, so a use of 11 must
                // fail and leave the balance as it was.
                wallet.AddCoins(30, false);
                Assert.True(wallet.UseCoins(70));
                Assert.Equal(10, wallet.Coins);
                Assert.False(wallet.UseCoins(11));
                Assert.Equal(10, wallet.Coins);
                // Only the two applied changes are recorded; the failed use leaves no transaction
                // and the start balance is not one either.
                Assert.Equal(new[] { 30, -70 }, wallet.Transactions.Select(t => t.Amount));
            }
        }

        [Fact]
        public void TextsFallBackToEnglishThenToTheKey()
        {
            using (new TestGame())
            {
                LocalisationManager texts = LocalisationManager.Instance;
                Player.ChangeLanguage(LanguageCode.DE, false);
                Assert.Equal("Erste Schritte", texts.Get("PACK_FIRST_STEPS", LocalisationPages.Levels));
                // French has no text for this key, so English is used; the General page lacks the
                // key, so the key itself comes back, as it does for an unknown key.
                Player.ChangeLanguage(LanguageCode.FR, false);
                Assert.Equal("First Steps", texts.Get("PACK_FIRST_STEPS", LocalisationPages.Levels));
                Assert.Equal("PACK_FIRST_STEPS", texts.Get("PACK_FIRST_STEPS", LocalisationPages.General));
                Assert.Equal("NO_SUCH_KEY", texts.Get("NO_SUCH_KEY", LocalisationPages.Levels));
            }
        }
    }
}
