/*
 * Runs one puzzle level in the gameplay scene. Start reads which level pack and level index were
 * chosen from the scene manager, initialises the puzzle and the game screen UI, and subscribes to
 * their events. Update advances the puzzle every frame and shows or hides the undo button and
 * tutorial prompts. When the puzzle reports completion, the result is scored, saved, unlocks the
 * next level and is logged to analytics. The completion screen's continue callback then loads the
 * next level or returns to level selection after a one-second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Data;

using Tortavel.Kubiko.Helpers.ScenesManager;

using Tortavel.Kubiko.UserInterface.Game;

using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.Gameplay
{
    /// <summary>
    /// Holds the selected pack and level for the scene's lifetime; the handlers rely on these
    /// fields being set in Start before any event can fire.
    /// </summary>
    public class Engine : MonoBehaviour
    {
        [SerializeField]
        private Puzzle _puzzle;
        [SerializeField]
        private UIGameScreenController _ui;
        [SerializeField]
        private GameObject _snow;

        private int _levelpackID;
        private int _levelIndex;
        /// <summary>
        /// Copied from the loaded level data in Start and sent with hint analytics.
        /// </summary>
        private int _levelID;

        #region MonoBehaviour

        private void Start()
        {
            // Both values are read once, so a scene reload is needed to change level;
            // ShowNextLevelWithDelay does this.
            _levelpackID = ScenesManager.Instance.GetLevelpackData().GetLevelpackID();
            _levelIndex = ScenesManager.Instance.GetLevelpackData().GetLevelIndex();

            var levelData = GameDataManager.Instance.GetLevelPack(_levelpackID).GetLevelWithIndex(_levelIndex);

            DifficultyManager.Instance.SetCurrentLevelID(levelData.id);

            // Init must run before RevertEnabled and RotationsLeft are read below, and before
            // listeners are attached, so the first rotation count shown comes from the initialised
            // puzzle.
            _puzzle.Init(levelData);
            _ui.Show();

            _levelID = levelData.id;

            CreateEventListeners();

            if (_puzzle.RevertEnabled) {
                _ui.EnableRotationsNumber();
            }
            // Passes false here but true from OnPuzzleRotate, so the initial count is set
            // differently from later updates.
            _ui.SetRotationsNumber(_puzzle.RotationsLeft, false);

            if (_snow != null) {
                // The snow object is active only for level pack 7 and inactive for every other
                // pack.
                _snow.SetActive(_levelpackID == 7);
            }
        }

        private void OnDestroy()
        {
            // The puzzle is torn down before the handlers are detached, so its events are still
            // subscribed while it is destroyed.
            _puzzle.Destroy();
            RemoveEventListeners();
        }

        private void Update()
        {
            // Time.deltaTime drives the puzzle clock, which the tutorial checks below read through
            // _puzzle.Time.
            _puzzle.Cycle(Time.deltaTime);

            // Recomputed every frame, so undoing back to zero player rotations hides the button
            // again.
            if (_puzzle.PlayerRotatons > 0)
            {
                _ui.ShowUndoButton();
            }
            else
            {
                _ui.HideUndoButton();
            }

            // The three tutorial checks are independent, so more than one ShowControlsTutorial
            // call can happen in the same frame, in this order.
            if (TutorialManager.Instance.DisplayHintSuggestion(_puzzle.Time, _puzzle.PlayerRotatons))
            {
                _ui.ShowControlsTutorial(TutorialManager.HintTutorial);
            }

            if (TutorialManager.Instance.DisplayUndoSuggestion(_puzzle.Time, _puzzle.PlayerRotatons))
            {
                _ui.ShowControlsTutorial(TutorialManager.UndoTutorial);
            }

            if (TutorialManager.Instance.DisplayControlsTutorial(_puzzle.Time, _puzzle.PlayerRotatons))
            {
                _ui.ShowControlsTutorial(TutorialManager.ControlsTutorial02);
            }

        }

        #endregion MonoBehaviour

        #region Events

        private void CreateEventListeners()
        {
            _puzzle.PuzzleRotate += OnPuzzleRotate;
            _puzzle.Complete += OnPuzzleComplete;

            //UI
            _ui.OverlayDisplayed += OnOverlayDisplayed;
            _ui.OverlayHidden += OnOverlayHidden;
            _ui.ExitToMenu += OnExitToMenu;
            _ui.Undo += OnUndo;
            _ui.UseHint += OnUseHint;
        }

        private void RemoveEventListeners()
        {
            _puzzle.PuzzleRotate -= OnPuzzleRotate;
            _puzzle.Complete -= OnPuzzleComplete;

            //UI
            _ui.OverlayDisplayed -= OnOverlayDisplayed;
            _ui.OverlayHidden -= OnOverlayHidden;
            _ui.ExitToMenu -= OnExitToMenu;
            _ui.Undo -= OnUndo;
            _ui.UseHint -= OnUseHint;
        }

        private void OnPuzzleRotate()
        {
            _ui.SetRotationsNumber(_puzzle.RotationsLeft, true);
        }

        /// <summary>
        /// Scoring, saving and analytics all run synchronously inside the puzzle's Complete event,
        /// before the completion screen is shown.
        /// </summary>
        private void OnPuzzleComplete(int levelID, float time, int rotations, List<int> hintsUsed)
        {            
            int gameMode = PlayerDataManager.Instance.GetCurrentGameModeID();
            int difficulty = DifficultyManager.Instance.GetDifficulty();
            int minRandomRotations = DifficultyManager.Instance.GetNumberOfRandomRotations();

            GameModeData gameModeData = GameDataManager.Instance.GetGameModeWithID(gameMode);

            // Score, stars and coins all come from the same four inputs: time, number of hints,
            // rotations and difficulty. Only the hint count is used, so duplicate entries in
            // hintsUsed each count once toward it.
            int score = gameModeData.ConvertTimeToScore(time, hintsUsed.Count, rotations, difficulty);
            int stars = gameModeData.ConvertTimeToStars(time, hintsUsed.Count, rotations, difficulty);
            int coins = gameModeData.ConvertTimeToCoins(time, hintsUsed.Count, rotations, difficulty);

            // Recorded before UnlockNextLevel, Save and IsLastLevelInLevelPack, so the
            // pack-completion check below sees the state left by this call.
            PlayerDataManager.Instance.CompleteLevel(levelID, gameMode, time, hintsUsed, rotations, difficulty);

            // Zero or negative coin results leave the wallet unchanged.
            if (coins > 0)
            {
                PlayerDataManager.Instance.Wallet.AddCoins(coins, false);
            }

            UnlockNextLevel();

            // A single save after the completion record, coins and unlock are all applied.
            PlayerDataManager.Instance.Save();

            APIManager.Instance.Analytics.LogLevelCompletion(
                levelID, 
                gameMode, 
                difficulty, 
                time, 
                score, 
                stars,
                coins, 
                rotations, 
                minRandomRotations, 
                hintsUsed.Count, 
                _puzzle.UndosCount
            );

            string levelName = "no_name";
            // The level is looked up again only for its display name; a null result keeps
            // "no_name".
            var levelData = GameDataManager.Instance.GetLevelPack(_levelpackID).GetLevelWithIndex(_levelIndex);
            if (levelData != null)
            {
                levelName = levelData.name;
            }

            // Time is floored for display, e.g. 42.9 seconds is shown as 42.
            _ui.ShowPuzzleCompletionScreen(Mathf.FloorToInt(time), stars, score, rotations, levelName, OnShowNextLevel);

            // Pack analytics fire right after the completion screen is shown, without waiting for
            // the player to press continue.
            if (IsLastLevelInLevelPack())
            {
                OnPuzzlePackComplete();
            }
        }

        /// <summary>
        /// Callback passed to the completion screen. If the pack is not fully completed but there
        /// is no valid next index, neither branch acts and the screen stays up.
        /// </summary>
        private void OnShowNextLevel()
        {
            if (IsLastLevelInLevelPack())
            {

                // Both branches only log; the navigation that follows is the same either way.
                if (GameCompleted)
                {
                    Debug.Log("Show game completion");
                }
                else
                {
                    Debug.Log("Go back to main menu");
                }

                _ui.Hide();
                StartCoroutine(ShowLevelSelectionScreenWithDelay(1f));
            }
            else
            {
                int nextLevelIndex = GetNextLevelIndex();
                if (nextLevelIndex >= 0)
                {
                    _ui.Hide();
                    StartCoroutine(ShowNextLevelWithDelay(1f, nextLevelIndex));
                }
            }
        }

        /// <summary>
        /// Game completion is logged only when this pack is last in order and the player data
        /// reports the whole game completed.
        /// </summary>
        private void OnPuzzlePackComplete()
        {
            int gameMode = PlayerDataManager.Instance.GetCurrentGameModeID();
            APIManager.Instance.Analytics.LogLevelPackCompletion(_levelpackID, gameMode);

            if (GameCompleted)
            {
                APIManager.Instance.Analytics.LogGameCompletion(gameMode);
            }
        }

        private void OnOverlayDisplayed()
        {
            // Overlays pause the puzzle so its time does not advance while the overlay is shown.
            _puzzle.Pause();
        }

        private void OnOverlayHidden()
        {
            _puzzle.Resume();
        }

        private void OnExitToMenu()
        {
            _ui.Hide();

            StartCoroutine(ShowLevelSelectionScreenWithDelay(1f));
        }

        private void OnUndo()
        {
            _puzzle.Undo();
        }

        private void OnUseHint()
        {
            _puzzle.Hint();
            // Logged after Hint runs, so the time and rotation values are those taken after the
            // hint is applied.
            APIManager.Instance.Analytics.LogHintUse(_levelID, _puzzle.Time, _puzzle.RandomRotations, _puzzle.PlayerRotatons);
        }
        #endregion Events

        /// <summary>
        /// A negative result is treated by callers as no next level.
        /// </summary>
        public int GetNextLevelIndex()
        {
            return GameDataManager.Instance.GetNextLevelIndexForLevelPack(_levelIndex, _levelpackID);
        }

        private void UnlockNextLevel()
        {
            int nextLevelIndex = GetNextLevelIndex();
            if (nextLevelIndex >= 0)
            {
                // Both a negative index and a null lookup skip the unlock.
                LevelData nextLevelData = GameDataManager.Instance.GetLevelWithIndexFromLevelPack(nextLevelIndex, _levelpackID);
                if (nextLevelData != null)
                {
                    PlayerDataManager.Instance.UnlockLevel(nextLevelData.id);
                }
            }
        }

        /// <summary>
        /// True only when every level in the pack is completed in the current game mode and the
        /// current level is also the pack's last one.
        /// </summary>
        private bool IsLastLevelInLevelPack()
        {
            return IsLevelPackCompleted() && IsCurrentLevelLastInLevelPack();
        }

        private bool IsLevelPackCompleted()
        {
            var levelsIDs = GameDataManager.Instance.GetIDsOfAllLevelsInLevelPackWithID(_levelpackID);
            return PlayerDataManager.Instance.AreLevelsWithIDsCompletedInGameModeWithID(levelsIDs, PlayerDataManager.Instance.GetCurrentGameModeID());
        }

        private bool IsCurrentLevelLastInLevelPack()
        {
            return GameDataManager.Instance.IsLevelLastInLevelPack(_levelIndex, _levelpackID);
        }

        private bool GameCompleted
        {
            get { return GameDataManager.Instance.IsLevelPackLastInOrder(_levelpackID) && PlayerDataManager.Instance.IsGameCompleted(); }
        }

        private IEnumerator ShowNextLevelWithDelay(float delay, int nextLevelIndex)
        {
            // WaitForSeconds uses scaled time, so the scene change is held back while
            // Time.timeScale is zero.
            yield return new WaitForSeconds(delay);
            // Reloading the gameplay scene makes Start read the new level index from the scene
            // manager.
            ScenesManager.Instance.ShowGameplayScene(_levelpackID, nextLevelIndex);
        }

        private IEnumerator ShowLevelSelectionScreenWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            ScenesManager.Instance.ShowLevelSelectionScene(_levelpackID);
        }
    }
}
