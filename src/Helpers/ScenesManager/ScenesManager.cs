/*
 * Moves the game between its named Unity scenes through one lazily created instance. It remembers
 * the current, previous and pending next scene names, and the level pack selection. ShowScene is
 * the common path: it optionally saves player data, shifts the current scene to previous, records
 * the new name as both current and next, unloads unused assets and loads the scene. Gameplay
 * requests may detour through the tutorial scene, which stores where to go afterwards.
 * LoadNextScene hands out the recorded next scene once, as a load that stays inactive.
 */
using UnityEngine;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Helpers.ScenesManager.Data;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Helpers.ScenesManager
{
    public class ScenesManager
    {
        public const string MAIN_MENU_SCENE = "Home";
        public const string LEVEL_SELECTION_SCENE = "LevelSelection";
        public const string GAMEPLAY_SCENE = "Main";
        public const string TUTORIAL_SCENE = "Tutorial";

        /// <summary>
        /// Starts at the home scene, so the first ShowScene records it as the previous scene.
        /// </summary>
        private string _currentScene = MAIN_MENU_SCENE;
        private string _nextScene;
        /// <summary>
        /// Null until the first ShowScene; ShowPreviousScene falls back to the main menu in that
        /// case.
        /// </summary>
        private string _previousScene;

        /// <summary>
        /// Only the gameplay and level selection names lead somewhere specific in
        /// ShowNextSceneAfterTutorial; any other value, including null, goes to the main menu.
        /// </summary>
        private string _nextSceneAfterTutorial;

        private LevelPackData _levelpackData;

        #region Instance

        private static ScenesManager instance;

        /// <summary>
        /// A plain static object rather than a scene object, so its fields persist across scene
        /// loads.
        /// </summary>
        public static ScenesManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScenesManager();
                }
                return instance;
            }
        }

        #endregion

        #region Scenes

        public void ShowScene(string sceneName, bool save = true)
        {
            if (save) PlayerDataManager.Instance.Save();
            // The outgoing scene must be read before _currentScene is overwritten.
            _previousScene = _currentScene;
            _currentScene = _nextScene = sceneName;
            Resources.UnloadUnusedAssets();
            Application.LoadLevel(_nextScene);
        }

        public void ShowPreviousScene()
        {
            // Example: Home, then LevelSelection, then Main leaves LevelSelection as previous.
            // Going back makes Main the previous scene, so a second call returns to Main, not
            // Home.
            if (_previousScene != null)
            {
                ShowScene(_previousScene);
            }
            else
            {
                ZedLogger.Log("No previous scene is set, switching to main screen instead.");
                ShowMainMenuScene();
            }
        }

        public void ShowMainMenuScene(bool saveProgress = true)
        {
            ShowScene(MAIN_MENU_SCENE, saveProgress);
        }

        public void ShowLevelSelectionScene(int levelPackID)
        {
            // Replaces any stored pack data with this pack at index 0 and the home-screen flag
            // set, then shows the main menu scene.
            FillLevelpackData(levelPackID, 0, true);
            ShowScene(MAIN_MENU_SCENE);
        }

        public void ShowLevelSelectionScene()
        {
            // GetLevelpackData creates data for the first level pack when none is stored.
            if (GetLevelpackData() != null)
            {
            ShowScene(LEVEL_SELECTION_SCENE);
            }
            else
            {
                ZedLogger.LogError("Trying to show level selection scene, but level pack data is empty.");
            }
        }

        /// <summary>
        /// Shows the gameplay scene, and passes level pack ID so it knows the one to play.
        /// </summary>
        public void ShowGameplayScene(int levelPackID, int levelIndex = 0)
        {
            // Stored before the branch, so the pack data is in place whether the tutorial or
            // gameplay loads first.
            FillLevelpackData(levelPackID, levelIndex);
            if (TutorialManager.Instance.DisplayGeneralTutorial())
            {
                ShowTutorialScene(GAMEPLAY_SCENE);
            }
            else
            {
                ShowScene(GAMEPLAY_SCENE);
            }
        }

        public void ShowNextSceneAfterTutorial()
        {
            if (_nextSceneAfterTutorial == GAMEPLAY_SCENE)
            {
                ShowScene(GAMEPLAY_SCENE);
            }
            else if (_nextSceneAfterTutorial == LEVEL_SELECTION_SCENE)
            {
                ShowLevelSelectionScene(9997);
            }
            else
            {
                ShowMainMenuScene();
            }
        }

        public void ShowTutorialScene(string nextSceneAfterTutorial)
        {
            _nextSceneAfterTutorial = nextSceneAfterTutorial;

            // The general tutorial counts as completed as soon as it is shown, before its scene
            // loads.
            PlayerDataManager.Instance.MarkTutorialAsCompleted(TutorialManager.GeneralTutorial);
            ShowScene(TUTORIAL_SCENE);
        }

        #endregion

        #region LevelpacData

        public LevelPackData GetLevelpackData()
        {
            // Lazily defaults to the first level pack at index 0.
            if (_levelpackData == null)
            {
                FillLevelpackData(GameDataManager.Instance.GetFirstLevelPackID());
            }
            return _levelpackData;
        }

        private void FillLevelpackData(int levelPackID, int levelIndex = 0, bool showOnHomeScreen = false)
        {
            _levelpackData = new LevelPackData(levelPackID, levelIndex, showOnHomeScreen);
        }

        #endregion

        #region Scene loading stuff

        public AsyncOperation LoadScene(string sceneName)
        {
            AsyncOperation op = Application.LoadLevelAsync(sceneName);
            // The load continues in the background, but the scene only switches in once the caller
            // sets this flag true on the returned operation.
            op.allowSceneActivation = false;
            return op;
        }

        public AsyncOperation LoadNextScene()
        {
            if (_nextScene != null)
            {
                var op = LoadScene(_nextScene);
                // Cleared so each recorded scene is handed out once. A repeat call without a new
                // ShowScene logs a warning and returns null.
                _nextScene = null;
                return op;
            }
            else
            {
                ZedLogger.LogWarning("No next scene is set!");
            }
            return null;
        }

        #endregion
    }
}
