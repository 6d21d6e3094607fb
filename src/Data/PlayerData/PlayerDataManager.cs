/*
 * Holds the single in-memory copy of the player's progress and is where the rest of the game reads
 * and changes it. The lazily created instance loads the save through PlayerDataReader, falls back
 * to a fresh PlayerData when nothing loads, migrates it to the current build, then applies the
 * stored audio switches. Several mutators only change memory while others also save or raise
 * DataUpdated, so callers of the first kind must call Save themselves. Completion queries walk the
 * level IDs that GameDataManager supplies.
 */
using System;
using System.Collections.Generic;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Audio;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData.Models;

namespace Tortavel.Kubiko.Data.PlayerData
{
	/// <summary>
	/// Owns the player's progress: loads it once (a new save when there is none), saves it, and
	/// answers questions about it that need the game content.
	/// </summary>
	public class PlayerDataManager
	{
		private PlayerData _data;

		public event Action DataUpdated;

		#region Singleton

		private static PlayerDataManager instance;

		public static PlayerDataManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayerDataManager();
					// Audio state is applied only after the assignment above: ApplyAudioState
					// reads PlayerDataManager.Instance, and calling it before instance is set
					// would construct a second manager.
					AudioManager.Instance.ApplyAudioState();
				}
				return instance;
			}
		}

		#endregion

		private PlayerDataManager()
		{
			_data = new PlayerDataReader().Load();
			if (_data == null)
			{
				_data = new PlayerData();
			}
			// Migration runs on every start, a brand-new save included, with the current build
			// number and game version.
			_data.MigrateVersion(GlobalSettings.Instance.BuildNumber, GlobalSettings.Instance.GameVersion);
		}

		public void Save()
		{
			// The timestamp is refreshed first, so the written copy carries the time of this save.
			_data.UpdateTimestamp();
			new PlayerDataReader().Save(_data);
		}

		public void Reset()
		{
			// Clears, saves, then notifies, in that order, so listeners read the state that was
			// just saved.
			_data.Reset();
			Save();
			RaiseDataUpdated();
		}

		public PlayerData Data
		{
			get { return _data; }
		}

		public Wallet Wallet
		{
			get { return _data.wallet; }
		}

		#region Progress

		/// <summary>
		/// Records the completion, then lets the achievements and the rate-me and ad counters know.
		/// </summary>
		public void CompleteLevel(int levelID, int gameModeID, float playtime, List<int> hintsUsed, int rotations, int difficulty)
		{
			_data.CompleteLevel(levelID, gameModeID, playtime, hintsUsed, rotations, difficulty, false);
			_data.RegisterRateMeEvent();
			_data.RegisterInterstitialsEvent();
			// Unlock checks run after the completion is recorded, so they see this level as
			// completed; nothing here saves, so the caller must.
			UnlocksManager.Instance.CompleteLevel(playtime);
			UnlocksManager.Instance.CheckUnlocks();
		}

		public void UnlockLevel(int levelID)
		{
			_data.UnlockLevel(levelID);
		}

		public bool UnlockLevelPack(int levelPackID, bool raiseDataUpdated, bool save)
		{
			bool unlocked = _data.UnlockLevelPack(levelPackID);
			// Saving comes before the event, so listeners reacting to DataUpdated see data that is
			// already written.
			if (save)
			{
				Save();
			}
			if (raiseDataUpdated)
			{
				RaiseDataUpdated();
			}
			return unlocked;
		}

		public bool UnlockAchievementWithID(int achievementID)
		{
			return _data.UnlockAchievementWithID(achievementID);
		}

		public int GetCurrentGameModeID()
		{
			return _data.GetCurrentGameModeID();
		}

		public bool IsLevelWithIDUnlocked(int levelID)
		{
			return _data.IsLevelWithIDUnlocked(levelID);
		}

		public bool IsLevelWithIDCompletedInGameModeWithID(int levelID, int gameModeID)
		{
			return _data.IsLevelWithIDCompletedInGameModeWithID(levelID, gameModeID);
		}

		public int GetNumberOfStarsForLevelInGameMode(int levelID, int gameModeID)
		{
			return _data.GetNumberOfStarsForLevelWithIDInGameModeWithID(levelID, gameModeID);
		}

		public bool IsLevelPackUnlocked(int levelPackID)
		{
			return _data.IsLevelPackUnlocked(levelPackID);
		}

		public bool IsAchievementWithIDUnlocked(int achievementID)
		{
			return _data.IsAchievementWithIDUnlocked(achievementID);
		}

		/// <summary>
		/// Game mode 0 means any game mode.
		/// </summary>
		public int GetNumberOfCompletedLevelsForLevelPackInGameMode(int levelPackID, int gameModeID)
		{
			// With 3 of a pack's 5 levels completed in the mode the result is 3; a pack with no
			// levels gives 0.
			int completed = 0;
			foreach (int levelID in GameDataManager.Instance.GetIDsOfAllLevelsInLevelPackWithID(levelPackID))
			{
				if (IsLevelWithIDCompletedInGameModeWithID(levelID, gameModeID))
				{
					completed++;
				}
			}
			return completed;
		}

		public bool AreLevelsWithIDsCompletedInGameModeWithID(List<int> levelIDs, int gameModeID)
		{
			// An empty list returns true; the loop stops at the first level that is not completed.
			foreach (int levelID in levelIDs)
			{
				if (!IsLevelWithIDCompletedInGameModeWithID(levelID, gameModeID))
				{
					return false;
				}
			}
			return true;
		}

		public bool IsLevelPackWithIDCompletedInAnyGameMode(int levelPackID)
		{
			// Game mode 0 asks for completion in any game mode.
			return AreLevelsWithIDsCompletedInGameModeWithID(GameDataManager.Instance.GetIDsOfAllLevelsInLevelPackWithID(levelPackID), 0);
		}

		public bool IsGameCompleted()
		{
			return AreLevelsWithIDsCompletedInGameModeWithID(GameDataManager.Instance.GetIDsOfAllLevels(), 0);
		}

		#endregion

		#region Tutorials

		public bool IsTutorialCompleted(int tutorial)
		{
			return _data.IsTutorialCompleted(tutorial);
		}

		public void MarkTutorialAsCompleted(int tutorial)
		{
			_data.MarkTutorialAsCompleted(tutorial);
			Save();
		}

		#endregion

		#region Profile

		public void ChangeLanguage(LanguageCode language, bool save)
		{
			_data.ChangeLangauge(language);
			if (save)
			{
				Save();
			}
		}

		public void SetUseDataSync(bool use)
		{
			// The change stays in memory until something calls Save.
			_data.SetUseDataSync(use);
		}

		public void RegisterLaunch()
		{
			_data.RegisterLaunch();
			Save();
		}

		public void UnlockPromo()
		{
			_data.UnlockPromo();
		}

		public bool FirstLaunch
		{
			get { return _data.FirstLaunch; }
		}

		public bool PromoVersion
		{
			get { return _data.PromoVersion; }
		}

		public bool AdsEnabled
		{
			get { return _data.AdsEnabled; }
		}

		#endregion

		private void RaiseDataUpdated()
		{
			if (DataUpdated != null)
			{
				DataUpdated();
			}
		}
	}
}
