using System;
using System.Collections.Generic;
using UnityEngine;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData.Models;
using Tortavel.Kubiko.API;

using Tortavel.ToolKit;
using Tortavel.Kubiko.Settings;
using PriroDex.Kubiko;

namespace Tortavel.Kubiko.Data.PlayerData{
	#region PlayerData

	/// <summary>
	/// This class contains all variables that will be serialized into the player's game save file, to save players progress.
	/// </summary>
	[SerializeAll]
	public class PlayerData
	{

		#region Variables

		 // Store information about how the player played each level.
		List<LevelState> _levelStates;

		// Current game mode state
		int _currentGameModeId;

		// User profile
		Wallet _wallet;
		int _rateMeEvents;
		int _interstitialsEvents;
		int _interstitialsCounter;
		DateTime _rateMeLastDisplayTime;
		DateTime _bootupAdDisplayTime;
		bool _displayRateMePopup;
		bool _soundEnabled;
		bool _musicEnabled;
		bool _gameCenterLoginRequested;
		bool _adsEnabled;
		bool _rewardedForRating;
		bool _promoVersion;
		string _language = "EN";

		List<int> _unlockedLevelPacks;
		List<int> _unlockedAchievements;

		bool _firstLaunch;

		bool _tutorialGeneralDisplayed;
		bool _tutorialControls01Displayed;
		bool _tutorialControls02Displayed;

		bool _tutorialHintDisplayed;
		bool _tutorialSharingDisplayed;
		bool _tutorialUndoDisplayed;
		
		// Store the user's preferences about cloud syncing, and if they've been asked about it yet
		bool _useDataSync;
		bool _askedToUseSync;
		
		// Version
		string _gameVersion;
		int _buildNumber;
		
		// Timestamp
		DateTime _timestamp;


		#endregion

		#region Methods


		/// <summary>
		/// Initializes a new instance of the <see cref="PlayerData"/> class.
		/// </summary>
		public PlayerData()
		{
			_currentGameModeId = GameDataManager.Instance.GetDefaultGameModeID();
			
			_levelStates = new List<LevelState>();
			_wallet = new Wallet();
			UnlockFirstLevelInEachLevelPack();
			
			_rateMeEvents = 0;
			_rateMeLastDisplayTime = new DateTime(1900,1,1,1,1,1);
			_bootupAdDisplayTime = new DateTime(1900,1,1,1,1,1);
			
			_interstitialsEvents = -GlobalSettings.Instance.InterstitialsOffset;
			_interstitialsCounter = 0;
			
			_displayRateMePopup = true;
			_soundEnabled = true;
			_musicEnabled = true;
			_firstLaunch = true;
		
			_promoVersion = false;
			_gameCenterLoginRequested = false;
			_useDataSync = false;
			_askedToUseSync = false;
			_adsEnabled = true;
			_rewardedForRating = false;
			
			_unlockedLevelPacks = new List<int>();
			_unlockedAchievements = new List<int>();
			
			_tutorialGeneralDisplayed = false;
			_tutorialControls01Displayed = false;
			_tutorialControls02Displayed = false;
			
			_tutorialHintDisplayed = false;
			_tutorialSharingDisplayed = false;
			_tutorialUndoDisplayed = false;
		}
        public void Destroy()
        {
            _levelStates.Clear();
            _levelStates = null;
        }
	
		public void Reset()
		{
			
			_currentGameModeId = GameDataManager.Instance.GetDefaultGameModeID();
			
			_levelStates.Clear();
			_wallet.Reset();
			UnlockFirstLevelInEachLevelPack();
			
			_useDataSync = false;
			_askedToUseSync = false;
			
			_tutorialGeneralDisplayed = false;
			_tutorialControls01Displayed = false;
			_tutorialControls02Displayed = false;
			_tutorialHintDisplayed = false;
			_tutorialSharingDisplayed = false;
			_tutorialUndoDisplayed = false;
		}
		
		// Unlock the first levels of each level pack
		void UnlockFirstLevelInEachLevelPack()
		{
			var firstLevelsInLevelpacksIDS = GameDataManager.Instance.GetIDsOfFirstLevelsInAllLevelPacks();
			
			foreach(int firstLevelInLevelpackID in firstLevelsInLevelpacksIDS)
			{
				var levelState = GetLevelStateForID(firstLevelInLevelpackID);
				
				if(levelState != null)
					levelState.Unlock();	
			}
			
		}

		public void Merge(PlayerData data)
		{
			_currentGameModeId = data.GetCurrentGameModeID();
			
			MergeTutorialState(data);
			MergeLevelsProgress(data);
			MergeWallet(data);
			MergeAchivements(data);
			MergeUnlockedLevelPacks(data);
		}
		
		void MergeTutorialState(PlayerData data)
		{
			_tutorialGeneralDisplayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialGeneral);
			_tutorialControls01Displayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialControls01);
			_tutorialControls02Displayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialControls02);
			_tutorialHintDisplayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialHint);
			_tutorialSharingDisplayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialSharing);
			_tutorialUndoDisplayed |= data.IsTutorialCompleted ((int)TutorialType.TutorialUndo);
		}
		
		void MergeLevelsProgress(PlayerData data)
		{
			foreach(LevelState state in data.LevelStates)
			{
				var levelState = GetLevelStateForID(state.id);
				levelState.Merge (state);
			}
		}
		
		void MergeWallet(PlayerData data)
		{
			wallet.Merge (data.wallet);
		}
		
		void MergeAchivements(PlayerData data)
		{
			foreach(var achievementID in data.UnlockedAchievements)
			{
				if(!_unlockedAchievements.Contains (achievementID))
				{
					_unlockedAchievements.Add (achievementID);	
				}
			}
		}
		
		void MergeUnlockedLevelPacks(PlayerData data)
		{
			foreach(var unlockedLevelPackID in data._unlockedLevelPacks)
			{
				if(!_unlockedLevelPacks.Contains(unlockedLevelPackID))
				{
					_unlockedLevelPacks.Add (unlockedLevelPackID);
				}
			}
	
		}
		
		public void MigrateVersion(int buildNumber, string version)
		{
			if (_buildNumber != buildNumber) {
				ZedLogger.Log("Migrating from build " + _buildNumber + " to " + buildNumber + ": no action required", LoggerContext.General);
			} else {
				ZedLogger.Log("Build number is the same as in the save game file, no action required", LoggerContext.General);
			}
			
			UnlockFirstLevelInEachLevelPack();
			
			_buildNumber = buildNumber;
			_gameVersion = version;
		}
		
		/// <summary>
		/// Completes the level with the given id in the given game mode with the given playtime. New highscores are recorded.
		/// </summary>
		/// <param name="id">The identifier of the level.</param>
		/// <param name="gameModeID">The gameMode identifier.</param>
		/// <param name="playtime">Playtime.</param>
		/// <param name="hintsUsed">Number of hints used in the current level.</param>
		/// <param name="rotations">Number of board rotations made in the current level.</param>
		/// <param name="difficulty">The difficulty of the current level.</param>
		/// <param name="completedInEndlessMode">Was the level completed in endless mode.</param>
		public void CompleteLevel(int id, int gameModeID, float playtime, List<int> hintsUsed, int rotations, int difficulty, bool completedInEndlessMode)
		{
			var levelState = GetLevelStateForID(id);
			
			levelState.Complete(gameModeID, playtime, hintsUsed, rotations, difficulty, completedInEndlessMode);
		}
		
		/// <summary>
		/// Changes the current game mode.
		/// </summary>
		/// <param name="newGameModeID">ID of the new game mode.</param>
		public void ChangeGameMode(int newGameModeID)
		{
			_currentGameModeId = newGameModeID;
		}

		/// <summary>
		/// Unlocks the level with the given id.
		/// </summary>
		/// <param name="id">The identifier of the level to unlock.</param>
		public void UnlockLevel(int id)
		{
			var levelState = GetLevelStateForID(id);
			levelState.Unlock();
		}
		
		/// <summary>
		/// Updates the timestamp.
		/// </summary>
		public void UpdateTimestamp()
		{
			_timestamp = DateTime.UtcNow;
		}
		
		
		/// <summary>
		/// Changes the languaag.
		/// </summary>
		/// <param name="newLanguage">New language.</param>
		public void ChangeLangauge(LanguageCode newLanguage)
		{
			_language = newLanguage.ToString().ToUpper();
		}
		
		/// <summary>
		/// Records a rate me event.
		/// </summary>
		public void RegisterRateMeEvent()
		{
			_rateMeEvents += 1;
		}
		
		/// <summary>
		/// Records the interstitial constraint event.
		/// </summary>
		public void RegisterInterstitialsEvent()
		{
			_interstitialsEvents += 1;
		}
		
		/// <summary>
		/// Resets the rate me events counter.
		/// </summary>
		public void ResetRateMeEventsCounter()
		{
			_rateMeEvents = 0;
		}
		
		/// <summary>
		/// Resets the intersititals events counter.
		/// </summary>
		public void ResetIntersititalsEvents()
		{
			_interstitialsEvents = 0;
		}
		
		/// <summary>
		/// Records the rate me date.
		/// </summary>
		public void RegisterRateMeDate()
		{
			_rateMeLastDisplayTime = DateTime.UtcNow;
		}
		
		/// <summary>
		/// Records the bootup ad date.
		/// </summary>
		public void RegisterBootupAdDate()
		{
			_bootupAdDisplayTime = DateTime.UtcNow;
		}
		
		/// <summary>
		/// Turnes off the rate me popup
		/// </summary>
		public void DontDisplayRateMePopup()
		{
			_displayRateMePopup = false;
		}

		public void MarkTutorialAsCompleted(int tutorialType)
		{
			switch((TutorialType)tutorialType)
			{
			case TutorialType.TutorialGeneral:
				_tutorialGeneralDisplayed = true;
				break;
			case TutorialType.TutorialControls01:
				_tutorialControls01Displayed = true;
				break;
			case TutorialType.TutorialControls02:
				_tutorialControls02Displayed = true;
				break;
			case TutorialType.TutorialSharing:
				_tutorialSharingDisplayed = true;
				break;
			case TutorialType.TutorialUndo:
				_tutorialUndoDisplayed = true;
				break;
			case TutorialType.TutorialHint:
				_tutorialHintDisplayed = true;
				break;
			}
		}

		public void RequestGameCenterLogin()
		{
			_gameCenterLoginRequested = true;
		}
		
		/// <summary>
		/// Set whether or not to sync save data to the cloud
		/// </summary>
		public void SetUseDataSync(bool use)
		{

			APIManager.Instance.Analytics.LogDataSyncStatusChange(use);

			_useDataSync = use;
		}
		
		/// <summary>
		/// Mark that we've asked them
		/// </summary>
		public void MarkAsAskedToUseSync()
		{
			_askedToUseSync = true;
		}
		
		public bool UnlockLevelPack(int levelpackID)
		{

			if(!_unlockedLevelPacks.Contains(levelpackID))
			{
				_unlockedLevelPacks.Add(levelpackID);
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Disables Advertisments.
		/// </summary>
		public void DisableAds()
		{
			_adsEnabled = false;
		}
		
		/// <summary>
		/// Marks the user as rewarded for rating.
		/// </summary>
		public void RewardForRating()
		{
			_rewardedForRating = true;
		}
		
		/// <summary>
		/// Registers the launch.
		/// </summary>
		public void RegisterLaunch()
		{
			_firstLaunch = false;
		}
		
		/// <summary>
		/// Unlocks the promo version.
		/// </summary>
		public void UnlockPromo()
		{
			_promoVersion = true;
		}

		#region Is Methods
		
		/// <summary>
		/// Determines whether a tutorial was completed.
		/// </summary>
		/// <returns><c>true</c> if was completed; otherwise, <c>false</c>.</returns>
		/// <param name="tutorial">Tutorial type.</param>
		public bool IsTutorialCompleted(int tutorial)
		{
			switch((TutorialType)tutorial)
			{
			case TutorialType.TutorialGeneral:
				return _tutorialGeneralDisplayed;
			case TutorialType.TutorialControls01:
				return _tutorialControls01Displayed;
			case TutorialType.TutorialControls02:
				return _tutorialControls02Displayed;
			case TutorialType.TutorialSharing:
				return _tutorialSharingDisplayed;
			case TutorialType.TutorialUndo:
				return _tutorialUndoDisplayed;
			case TutorialType.TutorialHint:
				return _tutorialHintDisplayed;
			default:
				return false;
			}
		}
		
		public bool IsLevelPackUnlocked(int id)
		{
			if(_unlockedLevelPacks.Contains(id))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the the ID of the current game mode.
		/// </summary>
		/// <returns>The current game mode iD.</returns>
		public int GetCurrentGameModeID()
		{
			return _currentGameModeId;
		}
		
		/// <summary>
		/// Determines whether the level with the specified id has been completed in a playmode with the specified id
		/// </summary>
		/// <returns><c>true</c> if level with the specified id and gamemode with the given id is completed; otherwise, <c>false</c>.</returns>
		/// <param name="levelID">The level identifier.</param>
		/// <param name="gameModeID">The game mode identifier.</param>
		public bool IsLevelWithIDCompletedInGameModeWithID(int levelID, int gameModeID)
		{	
			var levelState = GetLevelStateForID(levelID);
			
			if(levelState != null)
				return levelState.IsCompletedInGameModeWithID(gameModeID);
			
			return false;
		}

		/// <summary>
		/// Determines whether the level with the specified id is unlocked.
		/// </summary>
		/// <returns><c>true</c> if level with the specified id is unlocked; otherwise, <c>false</c>.</returns>
		/// <param name="levelID">The level identifier.</param>
		public bool IsLevelWithIDUnlocked(int levelID)
		{
			var levelState = GetLevelStateForID(levelID);
			
			if(levelState != null)
				return levelState.unlocked;
			
			return false;
		}
		
		/// <summary>
		/// Gets the number of levels completed in the gamemode with id.
		/// </summary>
		/// <returns>The number of levels completed in gamemode with id.</returns>
		/// <param name="gameModeID">Game mode identifier.</param>
		public int GetNumberOfLevelsCompletedInGameModeWithID(int gameModeID)
		{
			var allLevelIDs = GameDataManager.Instance.GetIDsOfAllLevels();
			int completedLevels = 0;
			
			foreach(var levelID in allLevelIDs)
      		{
				if(IsLevelWithIDCompletedInGameModeWithID(levelID,gameModeID))
				{
					completedLevels += 1;
				}
			} 

			return completedLevels;
		}

		/// <summary>
		/// Gets the number of stars for displaying completion of the level.
		/// </summary>
		/// <returns>The number of stars for level.</returns>
		/// <param name="levelID">Level identifier.</param>
		/// <param name="gameModeID">Game mode identifier.</param>
		public int GetNumberOfStarsForLevelWithIDInGameModeWithID(int levelID, int gameModeID)
		{
			var levelState = GetLevelStateForID(levelID);
			
			if(levelState != null)
				return levelState.GetNumberOfStarsInGameModeWithID(gameModeID);
			
			return 0;
		}

		/// <summary>
		/// Gets the score for level with the given id in gamemode with the given id.
		/// </summary>
		/// <returns>The score for gmae mode with id.</returns>
		/// <param name="levelID">Level identifier.</param>
		/// <param name="gameModeID">Game mode identifier.</param>
		public int GetScoreForLevelInGameMode(int levelID, int gameModeID)
		{	
			var levelState = GetLevelStateForID(levelID);
			
			if(levelState != null)
				return levelState.GetScoreInGameModeWithID(gameModeID);
			
			return 0;
		}
		
		/// <summary>
		/// Gets the playtime for level with the given id in gamemode with the given id.
		/// </summary>
		/// <returns>The playtime for level in game mode.</returns>
		/// <param name="levelID">Level identifier.</param>
		/// <param name="gameModeID">Game mode identifier.</param>
		public float GetPlaytimeForLevelInGameMode(int levelID, int gameModeID)
		{	
			var levelState = GetLevelStateForID(levelID);
			
			if(levelState != null)
				return levelState.GetPlaytimeInGameModeWithID(gameModeID);
			
			return 0.0f;
		}
		#endregion
		
		
		#region Get Methods
		
		/// <summary>
		/// Gets the current language.
		/// </summary>
		/// <returns>The language.</returns>
		public LanguageCode GetCurrentLanguage()
		{
			return LocalizationSettings.GetLanguageEnum (_language);
		}
		
		#region Achievements
		/// <summary>
		/// Unlocks the achievement with identified ID
		/// </summary>
		/// <param name="achievementID">identifier of the achievement to unlock.</param>
		public bool UnlockAchievementWithID(int achievementID)
		{	
			if(!_unlockedAchievements.Contains(achievementID))
			{
				_unlockedAchievements.Add(achievementID);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the achievement with specified ID is unlocked
		/// </summary>
		/// <returns>Returns <c>true</c> if achievement with specified ID is unlocked, <c>false</c> otherwise.</returns>
        public bool IsAchievementWithIDUnlocked(int achievementID)
		{	
			if(_unlockedAchievements.Contains(achievementID))
			{
				return true;
			}
			return false;
		}
		#endregion Achievements
		#endregion Get Methods
		
		public bool GameCenterLoginRequested{get{return _gameCenterLoginRequested;}}
		public bool UseDataSync{get{return _useDataSync;}}
		public bool AskedToUseSync{get{return _askedToUseSync;}}
		public bool AdsEnabled{get{return _adsEnabled;}}
		public bool RewardedForRating{get{return _rewardedForRating;}}
		public Wallet wallet{get{return _wallet;}}
		
		public void SetSoundState(bool state)
		{
			_soundEnabled = state;
		}
		public void SetMusicState(bool state)
		{
			_musicEnabled = state;
		}
		public bool GetSoundState(){return _soundEnabled;}
		public bool GetMusicState(){return _musicEnabled;}
		
		public bool PromoVersion{get{return _promoVersion;}}
		public bool FirstLaunch{get{return _firstLaunch;}}
		
		public string GameVersion{get{return _gameVersion;}}
		public int BuildNumber{get{return _buildNumber;}}
		
		public DateTime Timestamp{get{return _timestamp;}}
		
		public int RateMeEventsCounter{get{return _rateMeEvents;}}
		public int InterstitialsEvents{get{return _interstitialsEvents;}}
		public int InterstitialsCounter{get{return _interstitialsCounter;}set{_interstitialsCounter = value;}}
		
		public DateTime RateMeDisplayDate{get{return _rateMeLastDisplayTime;}}
		public DateTime BootupAdDate{get{return _bootupAdDisplayTime;}}
		public bool DisplayRateMePopup{get{return _displayRateMePopup;}}
		public List<LevelState> LevelStates{get{return _levelStates;}}

		public List<int> UnlockedAchievements { get { return _unlockedAchievements; } }
		
		#endregion

		#region Utility Methods

		/// <summary>
		/// Gets the level state for the level with given id.
		/// </summary>
		/// <returns>The level state for ID.</returns>
		/// <param name="id">Identifier.</param>
		LevelState GetLevelStateForID(int id)
		{
			for(int i = 0; i < _levelStates.Count; i++){
				if(_levelStates[i].id == id){
					return _levelStates[i];
				}
			}
			LevelState newLevelState = new LevelState(id);
			_levelStates.Add(newLevelState);
			
			return newLevelState;
		}
		#endregion
	}
	#endregion
}
