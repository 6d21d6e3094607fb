/*
 * Holds a level pack ID, a level index within that pack and a home-screen flag, all fixed at
 * construction, with the index defaulting to 0 and the flag to false.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Helpers.ScenesManager.Data
{
	public class LevelPackData {

		private int _levelpackID;
		private int _levelIndex;
		private bool _showOnHomeScreen;
		public LevelPackData(int levelpackID, int levelIndex = 0, bool showOnHomeScreen = false)
		{
			_levelpackID = levelpackID;
			_levelIndex = levelIndex;
			_showOnHomeScreen = showOnHomeScreen;
		}
		
		public int GetLevelpackID()
		{
			return _levelpackID;
		}
		
		public int GetLevelIndex()
		{
			return _levelIndex;
		}

		public bool ShowOnHomeScreen
		{
			get { return _showOnHomeScreen; }
		}
	}

}
