using Tortavel.ToolKit;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;

namespace Tortavel.Kubiko.Data
{
	/// <summary>
	/// The difficulty of the level being played: its scramble length and its position in the list
	/// of all levels.
	/// </summary>
	public class DifficultyManager : SimpleSingleton<DifficultyManager>
	{
		private int _currentLevelID;

		public void SetCurrentLevelID(int levelID)
		{
			_currentLevelID = levelID;
		}

		public int GetNumberOfRandomRotations()
		{
			LevelPackData levelPack = GameDataManager.Instance.GetLevelPackForLevel(_currentLevelID);
			if (levelPack == null)
			{
				return 0;
			}
			return levelPack.GetLevelWithID(_currentLevelID).RandomRotations;
		}

		public int GetDifficulty()
		{
			return GameDataManager.Instance.GetLevelPositionInGlobalLevelsList(_currentLevelID);
		}
	}
}
