/*
 * Gives the rest of the program one shared, read-only view of game data: level packs, levels, game
 * modes, hints, store prices, achievements, leaderboards and languages. The data is loaded once,
 * when the instance is built, and held in one field. Most methods pass straight through to that
 * loaded object. The rest, such as the level count, first pack ID and leaderboard lookup, are
 * computed here by walking the lists it returns.
 */
using System.Collections.Generic;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.API;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Data.GameData
{
	public class GameDataManager
	{
		/// <summary>
		/// Filled once by Initialize; every query below reads from it, and stays null if loading
		/// failed.
		/// </summary>
		private GameData _data;
		
		#region Singleton
		
		private static GameDataManager instance;

		/// <summary>
		/// The first read of Instance creates the shared manager, and later reads return that same
		/// object.
		/// </summary>
		public static GameDataManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameDataManager();
				}
				
				return instance;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Each direct construction runs Initialize, so it loads its own copy of the data apart
		/// from Instance.
		/// </summary>
		public GameDataManager()
		{
			Initialize();
		}
		
		private void Initialize()
		{
			_data = new GameDataReader().Load();

			// When loading fails, the error is only logged; construction still completes with
			// _data left null.
			if (_data == null)
			{
				ZedLogger.LogError("Can't load game data", LoggerContext.General);
			}
		}

		#region Levelpacks
		
		public List<LevelPackData> GetLevelPacks()
		{
			return _data.GetLevelPacks();
		}
		
		/// <summary>
		/// Sums the per-pack counts, so packs with 10 and 15 levels give 25, and an empty list
		/// gives 0.
		/// </summary>
		public int GetTotalLevels()
		{
			int totalLevels = 0;
			foreach (LevelPackData levelPack in GetLevelPacks())
			{
				totalLevels += levelPack.GetNumberOfLevels();
			}
			
			return totalLevels;
		}
		
		public LevelPackData GetLevelPack(int levelpackID)
		{
			// Linear scan that returns the first pack with a matching id, or null when none
			// matches.
			foreach (LevelPackData levelPack in GetLevelPacks())
			{
				if (levelPack.id == levelpackID) return levelPack;
			}
			
			return null;
		}
		
		public int GetFirstLevelPackID()
		{
			List<LevelPackData> levelpacks = GetLevelPacks();
			if (levelpacks.Count > 0)
			{
				return levelpacks[0].id;
			}
			
			// With no packs loaded, 1 is returned as the fallback ID.
			return 1;
		}
		
		public LevelPackData GetLevelPackForLevel(int levelID)
		{
			// Returns the first pack in list order that reports holding the level, or null.
			foreach (LevelPackData levelPack in GetLevelPacks())
			{
				if (levelPack.ContainsLevel(levelID))
				{
					return levelPack;
				}
			}
			
			return null;
		}
		
		public bool IsLevelPackLastInOrder(int levelPackID)
		{
			List<LevelPackData> levelpacks = GetLevelPacks();
			
			// "Last" means the final entry in list order; with an empty list no pack counts as
			// last.
			if (levelpacks.Count > 0)
			{
				return levelpacks[levelpacks.Count - 1].id == levelPackID;
			}
			
			return false;
		}
		
		public string GetBackgroundForLevelPack(int levelPackID)
		{
			return _data.GetBackgroundForLevelPack(levelPackID);
		}
		
		#endregion
		
		#region Levels
		
		public int GetNumberOfLevelsInLevelPack(int levelPackID)
		{
			return _data.GetNumberOfLevelsInLevelPack(levelPackID);
		}

		public LevelData GetLevelWithIndexFromLevelPack(int levelIndex, int levelPackID)
		{
			return _data.GetLevelWithIndexFromLevelPack(levelIndex, levelPackID);
		}

		public int GetNextLevelIndexForLevelPack(int levelIndex, int levelPackID)
		{
			return _data.GetNextLevelIndexForLevelPack(levelIndex, levelPackID);
		}

		public bool IsLevelLastInLevelPack(int levelIndex, int levelPackID)
		{
			// A next index of -1 marks that there is no following level in the pack.
			return GetNextLevelIndexForLevelPack(levelIndex, levelPackID) == -1;
		}

		public List<int> GetIDsOfFirstLevelsInAllLevelPacks()
		{
			return _data.GetIDsOfFirstLevelsInAllLevelPacks();
		}

		public List<int> GetIDsOfAllLevelsInLevelPackWithID(int levelPackID)
		{
			return _data.GetIDsOfAllLevelsInLevelPackWithID(levelPackID);
		}

		public List<int> GetIDsOfAllLevels()
		{
			return _data.GetIDsOfAllLevels();
		}

		public int GetLevelPositionInGlobalLevelsList(int levelID)
		{
			return _data.GetLevelPositionInGlobalLevelsList(levelID);
		}
		
		#endregion
		
		#region Game Modes
		
		public int GetDefaultGameModeID()
		{
			return _data.GetDefaultGameModeID();
		}

		public GameModeData GetGameModeWithID(int id)
		{
			return _data.GetGameModeWithId(id);
		}
		
		#endregion
		
		#region Hints
		
		public HintData GetHintWithType(HintType type)
		{
			return _data.GetHintWithType(type);
		}		
		
		#endregion

		#region Purchases
		
		public int GetCoinsForPurchase(StoreItemType itemType)
		{
			return _data.GetCoinsForPurchase(itemType);
		}
		
		#endregion
		
		#region Achievements
		
		public List<AchievementData> GetAllAchievements()
		{
			return _data.GetAllAchievements();
		}
		
		public AchievementData GetAchievementWithID(int id)
		{
			return _data.GetAchievementWithID(id);
		}
		
		#endregion

		#region Leaderboards

		public List<LeaderboardData> GetAllLeaderboards()
		{
			return _data.GetAllLeaderboards();
		}

		public LeaderboardData GetLeaderboardWithID(int id)
		{
			return _data.GetLeaderboardWithID(id);
		}

		public LeaderboardData GetLeaderboardForLevelPack(int levelpackID)
		{
			// Returns the first leaderboard tied to the pack, or null when none is.
			foreach (LeaderboardData leaderboard in GetAllLeaderboards())
			{
				if (leaderboard.LevelpackID == levelpackID) return leaderboard;
			}

			return null;
		}
		
		#endregion

		public List<LanguageData> GetLanguages()
		{
			return _data.GetLanguages();
		}
	}
}
