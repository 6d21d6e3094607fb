/*
 * Drives the gameplay scene through scripted input and checks the results: that levels load
 * scrambled, that drags, swipes, undo and paid hints turn the model, and where solving, pausing,
 * tips, sharing and the back key lead. Most tests open a TestGame in a using block and start a
 * level through Level. They feed it command strings such as drags, clicks and waits through Run.
 * They then read state back through Show, Output and private fields reached with TestGame.Field.
 * Puzzle, Voxels and History look the live objects up again on every access, so they follow the
 * new puzzle after a restart. Player is the shared PlayerDataManager singleton, and its coins,
 * unlocks and achievements carry the asserted totals.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using UnityEngine;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.Gameplay.Data;
using Tortavel.Kubiko.Helpers.ScenesManager;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.UserInterface.Game.Groups;

namespace Game.Tests
{
    public class MainTests
    {
        /// <summary>
        /// Drag commands give start x and y, then end x and y, in screen points. The horizontal
        /// drag across the model's centre ends with a turn about Y, as the drag test checks. The
        /// drag beside the model starts off the model and logs the alt controls message.
        /// </summary>
        private const string DragOnModel = "drag 320 568 520 568";
        private const string DragBesideModel = "drag 30 1000 30 1100";
        /// <summary>
        /// Click commands name a component and its handler. A hint only changes the puzzle once the
        /// confirm popup's button is clicked, so the two always travel together.
        /// </summary>
        private const string Hint = "click UIGameScreenController OnHintButtonClick";
        private const string Confirm = "click PopupConfirm OnConfirmButtonClick";

        private static PlayerDataManager Player
        {
            get { return PlayerDataManager.Instance; }
        }

        /// <summary>
        /// Starts a level as the level grid does, the general tutorial already seen.
        /// </summary>
        private static TestGame Level(int levelPackID, int levelIndex, int seed = 1)
        {
            // The seed reaches the game's random source, which is why different seeds give the
            // crate different scrambles in the scramble test.
            TestGame game = new TestGame(null, seed);
            Player.MarkTutorialAsCompleted(TutorialManager.GeneralTutorial);
            ScenesManager.Instance.ShowGameplayScene(levelPackID, levelIndex);
            // The short wait lets the scene change finish before the loaded scene name is checked.
            game.Run("wait 0.1");
            Assert.Equal("Main", EngineHost.LoadedScene);
            return game;
        }

        private static Puzzle Puzzle
        {
            // Single throws unless exactly one Puzzle exists, so every use of this property also
            // asserts that.
            get { return EngineHost.Find<Puzzle>().Single(); }
        }

        private static VoxelsData Voxels
        {
            // The private voxel data is read by reflection; the cast fails if the field holds
            // another type.
            get { return (VoxelsData)TestGame.Field(Puzzle, "_data"); }
        }

        private static List<Rotation> History
        {
            // The list holds the scramble steps first and then the player's turns, so right after
            // loading its count equals the scramble count.
            get { return (List<Rotation>)TestGame.Field(Puzzle, "_rotationsHistory"); }
        }

        private static T Ui<T>(string field)
        {
            // Reads a private field of the one UIGameScreenController and casts it to the type the
            // caller names.
            return (T)TestGame.Field(EngineHost.Find<Tortavel.Kubiko.UserInterface.Game.UIGameScreenController>().Single(), field);
        }

        /// <summary>
        /// Two hints undo the player's turn and the crate's two scramble steps.
        /// </summary>
        private static void SolveCrate(TestGame game)
        {
            // The crate starts with two scramble steps. The drag adds a third entry, the first
            // hint removes it and one scramble step, and the second hint removes the last step: 3,
            // then 1, then 0. The waits let each animation end before the next input arrives.
            game.Run(DragOnModel, "wait 1", Hint, Confirm, "wait 3", Hint, Confirm, "wait 3");
            Assert.Contains("solved yes", game.Show());
        }

        [Theory]
        [InlineData(0, 64)]
        [InlineData(1, 64)]
        [InlineData(2, 125)]
        public void ALevelLoadsItsModelScrambledWithTheCounter(int levelIndex, int voxels)
        {
            using (TestGame game = Level(1, levelIndex))
            {
                // The expected count comes from DifficultyManager, so the test follows whatever
                // difficulty is set rather than a fixed number.
                int scramble = DifficultyManager.Instance.GetNumberOfRandomRotations();
                Assert.Equal(scramble, History.Count);
                Assert.Equal(AssembleDirection.None, Voxels.Assembled);
                // Counts filled voxels by walking each Y layer from 0 to Size - 1 and skipping
                // null cells.
                Assert.Equal(voxels, Enumerable.Range(0, Voxels.Size).Sum(y => Voxels.Voxels(y, RotationAxis.Y).Count(v => v != null)));
                // The collider's mesh must have as many vertices as the voxel data, so the
                // collider was built from the current model.
                Assert.Equal(Voxels.Vertices.Length, Puzzle.GetComponent<MeshCollider>().sharedMesh.vertexCount);
                // The same remaining count must show in both the on-screen label and the puzzle's
                // own status line.
                int rotations = Puzzle.RotationsLeft;
                Assert.Contains("_rotationsLabel: " + rotations, game.Show());
                Assert.Contains("puzzle: rotations left " + rotations + ", player rotations 0", game.Show());
            }
        }

        [Fact]
        public void TheCrateIsScrambledByItsRotationsStringOrAtRandom()
        {
            HashSet<string> firstSteps = new HashSet<string>();
            // For seeds 1 to 8 the crate must have two scramble steps every time. Both listed
            // first steps must appear among the seeds, so the first step is not the same for all
            // of them.
            for (int seed = 1; seed <= 8; seed++)
            {
                using (Level(1, 0, seed))
                {
                    Assert.Equal(2, History.Count);
                    firstSteps.Add(History[0].Axis + "," + History[0].Group + "," + History[0].Direction);
                }
            }
            Assert.Contains("Z,1,1", firstSteps);
            Assert.Contains("Y,3,1", firstSteps);
        }

        [Fact]
        public void DragsAndTwoFingerSwipesTurnTheModelOverFrames()
        {
            using (TestGame game = Level(1, 0))
            {
                game.Run(DragOnModel);
                // Straight after the drag the turn is still running in _rotation, yet it is
                // already counted: the label drops from 12 to 11.
                Assert.NotNull(TestGame.Field(Puzzle, "_rotation"));
                Assert.Equal(1, Puzzle.PlayerRotatons);
                Assert.Contains("_rotationsLabel: 11", game.Show());
                // Half a second lets the turn finish, after which _rotation is cleared and the
                // turn sits last in the history.
                game.Run("wait 0.5");
                Assert.Null(TestGame.Field(Puzzle, "_rotation"));
                Assert.Equal(RotationAxis.Y, History.Last().Axis);

                game.Run("drag 320 568 320 800", "wait 0.5");
                Assert.Equal(2, Puzzle.PlayerRotatons);
                Assert.NotEqual(RotationAxis.Y, History.Last().Axis);

                // A drag that starts beside the model still turns it, counted as the third player
                // turn, and logs the alt controls message.
                game.Run(DragBesideModel, "wait 0.5");
                Assert.Contains("Use alt controls", game.Output);
                Assert.Equal(3, Puzzle.PlayerRotatons);

                // A two-finger swipe is recorded with group -1. Four player turns leave 12 - 4 = 8
                // rotations.
                game.Run("swipe2 left", "wait 0.5");
                Assert.Equal(-1, History.Last().Group);
                Assert.Contains("puzzle: rotations left 8, player rotations 4", game.Show());
            }
        }

        [Fact]
        public void ADragFromAGridLineTurnsTheSliceOfTheFrontVoxelUnderIt()
        {
            const string Undo = "click UIGameScreenController OnUndoButtonClick";
            using (TestGame game = Level(1, 0, 3))
            {
                // With seed 3, drags starting at x 330 or 320 and at y 364 or 400 must all record
                // an equal rotation. Undo between drags puts each one on the same state.
                // Assert.Equivalent compares the rotations member by member because each drag
                // makes a new object.
                game.Run("drag 330 364 330 564", "wait 0.5");
                Rotation beside = History.Last();
                game.Run(Undo, "wait 1", "drag 320 364 320 564", "wait 0.5");
                Assert.Equivalent(beside, History.Last());
                game.Run(Undo, "wait 1", "drag 320 400 320 600", "wait 0.5");
                Assert.Equivalent(beside, History.Last());
            }
        }

        [Fact]
        public void ADragAboutAnAxisTheLevelDoesNotAllowTurnsNothing()
        {
            using (TestGame game = Level(1, 0))
            {
                // The level's private step counts for X and Z are zeroed by reflection while the
                // level is already running. The puzzle reads them at drag time, so both vertical
                // drags are ignored while a horizontal drag still turns about Y.
                LevelData crate = GameDataManager.Instance.GetLevelWithIndexFromLevelPack(0, 1);
                typeof(LevelData).GetField("_xRotationSteps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(crate, 0);
                typeof(LevelData).GetField("_zRotationSteps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(crate, 0);
                game.Run("drag 320 568 320 800", "wait 0.5", "drag 320 300 320 500", "wait 0.5");
                Assert.Equal(0, Puzzle.PlayerRotatons);
                game.Run(DragOnModel, "wait 0.5");
                Assert.Equal(RotationAxis.Y, History.Last().Axis);
            }
        }

        [Fact]
        public void AtNoRotationsLeftThePuzzleTurnsBackToItsScramble()
        {
            using (TestGame game = Level(1, 0))
            {
                List<Rotation> scramble = History.ToList();
                // Twelve alternating horizontal and vertical drags spend all 12 rotations the
                // crate starts with.
                for (int i = 0; i < 12; i++)
                {
                    game.Run(i % 2 == 0 ? DragOnModel : "drag 320 568 320 800", "wait 0.4");
                }
                // Five seconds let the puzzle play back to its scramble. The history then equals
                // the saved scramble list and both counters are back at their starting values.
                game.Run("wait 5");
                Assert.Equal(scramble, History);
                Assert.Contains("puzzle: rotations left 12, player rotations 0", game.Show());
            }
        }

        [Fact]
        public void UndoTurnsBackTheLastTurn()
        {
            using (TestGame game = Level(1, 0))
            {
                // The undo button stays hidden until the player has made a turn, both on the
                // element and in Show's listing.
                Assert.False(Ui<UIElement>("_undoButton").Visible);
                Assert.DoesNotContain("_undoButton", game.Show());
                game.Run(DragOnModel, "wait 0.5");
                Assert.Contains("_undoButton", game.Show());

                game.Run("click UIGameScreenController OnUndoButtonClick", "wait 1");
                // After one undo only the two scramble steps remain, UndosCount is 1 and the full
                // 12 rotations are back.
                Assert.Equal(2, History.Count);
                Assert.Equal(1, Puzzle.UndosCount);
                Assert.Contains("puzzle: rotations left 12, player rotations 0", game.Show());
                Assert.DoesNotContain("_undoButton", game.Show());
            }
        }

        [Fact]
        public void AHintIsPaidAndTurnsBackPastThePlayersTurnsAndOneScrambleStep()
        {
            using (TestGame game = Level(1, 0))
            {
                // Two player turns come before the hint. The popup shows the price of 10 against a
                // balance of 50.
                game.Run(DragOnModel, "wait 0.5", "drag 320 568 320 800", "wait 0.5", Hint);
                Assert.Contains("Header: Use a hint?\n  Price: 10 coins\n  Balance: 50 coins", game.Show());
                // Confirming costs 50 - 10 = 40 coins. The history drops from 4 entries to 1: both
                // player turns and one scramble step.
                game.Run(Confirm, "wait 4");
                Assert.Equal(40, Player.Wallet.Coins);
                Assert.Single(History);
                Assert.Equal(0, Puzzle.PlayerRotatons);

                // Spending 35 leaves 5 coins, below the price of 10. The not-enough-coins popup
                // appears and neither the balance nor the history changes.
                Player.Wallet.UseCoins(35);
                game.Run(Hint, Confirm);
                Assert.Contains("Header: Not enough coins", game.Show());
                Assert.Equal(5, Player.Wallet.Coins);
                Assert.Single(History);
            }

            using (TestGame game = Level(1, 0))
            {
                // Here the hint is confirmed while the drag's turn is still running. The player's
                // turn stays counted, and a second hint afterwards still ends at one scramble
                // step.
                game.Run(DragOnModel, Hint, Confirm, "wait 1");
                Assert.Equal(1, Puzzle.PlayerRotatons);
                game.Run(Hint, Confirm, "wait 4");
                Assert.Single(History);
            }
        }

        [Fact]
        public void SolvingShowsTheResultsPaysSavesAndUnlocksTheNextLevel()
        {
            using (TestGame game = Level(1, 0))
            {
                SolveCrate(game);
                string results = game.Show();
                Assert.Contains("[_puzzleCompleteGroup]", results);
                Assert.Contains("_levelName: Crate", results);
                Assert.Contains("_star3", results);
                // Worked example: a solve time of 4.7 s floors to 4, 4 * 0.1 = 0.4 ceils to 1, so
                // the balance is 30 + 30 - 1 - 10 = 49.
                int coins = 30 + 30 - Mathf.CeilToInt(Mathf.FloorToInt(Puzzle.Time) * 0.1f) - 10;
                Assert.Equal(coins, Player.Wallet.Coins);
                Assert.Contains("_score: " + Player.Data.GetScoreForLevelInGameMode(101, 1), results);
                // The "00:0" prefix holds only while the solve takes under ten seconds.
                Assert.Contains("_time: 00:0" + Mathf.FloorToInt(Puzzle.Time), results);
                Assert.True(Player.IsLevelWithIDUnlocked(102));
                Assert.Contains(1, Player.Data.UnlockedAchievements);
                // The achievement must also reach the save file on disk. Carriage returns are
                // stripped so the match does not depend on line endings.
                Assert.Contains("\"_unlockedAchievements\": [\n    1", File.ReadAllText(Path.Combine(game.DataFolder, GlobalSettings.Instance.SaveGameFilename)).Replace("\r", ""));

                // The shifted results part stays hidden until the toggle button is clicked.
                UIElement shift = (UIElement)TestGame.Field(EngineHost.Find<UIPuzzleCompleteGroup>().Single(), "_resultsShift");
                Assert.False(shift.Visible);
                game.Run("click UIPuzzleCompleteGroup OnToggleButtonClick");
                Assert.True(shift.Visible);

                // 1.2 seconds let the scene reload. The same Main scene then holds the pack's
                // second level, index 1.
                game.Run("click UIGameScreenController OnNextLevelButtonClick", "wait 1.2");
                Assert.Equal("Main", EngineHost.LoadedScene);
                Assert.Equal(1, ScenesManager.Instance.GetLevelpackData().GetLevelIndex());
            }
        }

        [Fact]
        public void AfterThePacksLastLevelNextLeadsBackToThePack()
        {
            using (TestGame game = Level(1, 2))
            {
                // Marking levels 101 and 102 complete and unlocking 102 and 103 makes level index
                // 2 the pack's last open level before it is solved.
                Player.CompleteLevel(101, 1, 20f, new List<int>(), 2, 0);
                Player.CompleteLevel(102, 1, 20f, new List<int>(), 2, 1);
                Player.UnlockLevel(102);
                Player.UnlockLevel(103);
                for (int i = 0; i < 3; i++)
                {
                    // Three confirmed hints, each with four seconds to animate, solve the level
                    // with no player turn.
                    game.Run(Hint, Confirm, "wait 4");
                }
                Assert.Contains("solved yes", game.Show());
                Assert.Contains(2, Player.Data.UnlockedAchievements);

                // Next after the pack's last level returns to Home, where the level is listed as
                // open and solved.
                game.Run("click UIGameScreenController OnNextLevelButtonClick", "wait 1.2");
                Assert.Equal("Home", EngineHost.LoadedScene);
                Assert.Contains("level 3: open 3, solved", game.Show());
            }
        }

        [Fact]
        public void PauseStopsTheClockAndLeadsToMenuOrRestart()
        {
            using (TestGame game = Level(1, 0))
            {
                game.Run("click UIGameScreenController OnPauseButtonClick");
                // The clock must not move through a one-second wait and a sound toggle while
                // paused. The toggle dims the sound icon.
                float time = Puzzle.Time;
                game.Run("wait 1", "click UIGameScreenController OnSoundButtonClick");
                Assert.Equal(time, Puzzle.Time);
                Assert.Contains("[_pauseMenuGroup]\n  _soundButtonIcon (dimmed)", game.Show());

                game.Run("click UIGameScreenController OnContinueButtonClick", "wait 1");
                Assert.DoesNotContain("[_pauseMenuGroup]", game.Show());
                Assert.True(Puzzle.Time > time);

                game.Run("click UIGameScreenController OnPauseButtonClick", "click UIGameScreenController OnRestartButtonClick");
                Assert.Contains("Header: Start again?", game.Show());
                // The old reference is kept because the Puzzle property will find the new instance
                // that the restart creates, with a lower time.
                Puzzle before = Puzzle;
                game.Run(Confirm, "wait 1");
                Assert.NotSame(before, Puzzle);
                Assert.True(Puzzle.Time < before.Time);

                // Leaving through the pause menu needs the confirm click, then 1.2 seconds for
                // Home to load.
                game.Run("click UIGameScreenController OnPauseButtonClick", "click UIGameScreenController OnMenuButtonClick", Confirm, "wait 1.2");
                Assert.Equal("Home", EngineHost.LoadedScene);
                Assert.Contains("level 1: open 1", game.Show());
            }
        }

        [Fact]
        public void TipsShowOnceEachWhenTheirTimeAndTurnsCome()
        {
            using (TestGame game = Level(1, 0))
            {
                UITutorialGroup tips = EngineHost.Find<UITutorialGroup>().Single();
                // Tips arrive in order as time passes and turns are made: undo, then hint, then
                // the second controls tip. Each stays a few seconds and then the group closes.
                game.Run("wait 5", DragOnModel, "wait 0.5");
                Assert.Equal("_undoTutorial", ((UIElement)TestGame.Field(tips, "_currentElement")).name);
                game.Run("drag 320 568 320 800", "wait 0.5", DragOnModel, "wait 6.5");
                Assert.Equal("_hintTutorial", ((UIElement)TestGame.Field(tips, "_currentElement")).name);
                game.Run("drag 320 568 320 800", "wait 3");
                Assert.Equal("_controlsTutorial02", ((UIElement)TestGame.Field(tips, "_currentElement")).name);
                game.Run("wait 4");
                Assert.DoesNotContain("[_tutorialGroup]", game.Show());

                // Loading the crate again shows no tip, since each has been shown once. Solving
                // then brings the share tip.
                ScenesManager.Instance.ShowGameplayScene(1, 0);
                game.Run("wait 6", DragOnModel, "wait 10");
                Assert.DoesNotContain("[_tutorialGroup]", game.Show());
                SolveCrate(game);
                game.Run("wait 1");
                Assert.Contains("[_tutorialGroup]\n  _shareTutorial", game.Show());
            }
        }

        [Fact]
        public void ShareSharesTheScreenshotWithTheMessage()
        {
            using (TestGame game = Level(1, 0))
            {
                SolveCrate(game);
                // The share log line is not there half a second after the click, only after one
                // more second.
                game.Run("click UIGameScreenController OnShareButtonClick", "wait 0.5");
                Assert.DoesNotContain("[share]", game.Output);
                game.Run("wait 1");
                Assert.Contains("[share] Kubiko (screenshot): I put this one back together. Can you? http://bit.ly/kubikoapp", game.Output);
            }
        }

        [Fact]
        public void TheBackKeyPausesThenAsksToLeave()
        {
            using (TestGame game = Level(1, 0))
            {
                // The first back press opens the pause menu and the second asks to leave.
                // Session.Quit stays false at that prompt.
                game.Run("back");
                Assert.Contains("[_pauseMenuGroup]", game.Show());
                game.Run("back");
                Assert.Contains("Header: Leave this puzzle?", game.Show());
                Assert.False(game.Session.Quit);
            }
        }

        [Fact]
        public void WholeModelTurnsAreAssembledFacingEachSide()
        {
            // No level is started. The voxel data is loaded straight from its resource path.
            using (new TestGame())
            {
                VoxelsData data = new VoxelsData("Levels/tower", LevelData.Format.Qubicle);
                List<AssembleDirection> sides = new List<AssembleDirection>();
                for (int i = 0; i < 4; i++)
                {
                    // A fresh whole-model turn about Y is made each pass. It is not animated, and
                    // three updates with no elapsed time complete it, the same count
                    // PuzzleRotationTests asserts for a turn without animation.
                    PuzzleRotation turn = new PuzzleRotation(RotationAxis.Y, 1, 1, -1, null, data, false, 1, false, false, true);
                    turn.Update(0, data);
                    turn.Update(0, data);
                    turn.Update(0, data);
                    sides.Add(data.Assembled);
                }
                // Four quarter turns face the model left, back, right and finally front again.
                Assert.Equal(new[] { AssembleDirection.Left, AssembleDirection.Back, AssembleDirection.Right, AssembleDirection.Front }, sides);
            }
        }
    }
}
