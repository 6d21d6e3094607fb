/*
 * Groups levels into a pack with its display data and the number of stars needed to unlock it.
 * Levels are kept in the order AddLevel receives them. Lookups work either by list index
 * (GetLevelWithIndex, GetNextIndex) or by level id, and the list index is separate from each
 * level's own position value.
 */
using UnityEngine;
using System.Collections.Generic;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.Data.GameData.Models
{
	public class LevelPackData : OrderedModelData
	{
		private string _name;
		private string _background;
		private string _icon;
		private int _starsToUnlock;
		private List<LevelData> _levels;
		private Color _color;
		public string _decals;

		public LevelPackData(int id, 
            int position, 
            bool enabled, 
            string name, 
            string background, 
            string icon, 
            int starsToUnlock,
            Color color,
            string decals
            ) : base(id, enabled, position)
		{
			_name = name;
			_background = background;
			_icon = icon;
			_starsToUnlock = starsToUnlock;
			_levels = new List<LevelData>();
			_color = color;
			_decals = decals;
		}

		/// <summary>
		/// Returns false and adds nothing when List.Contains already finds this level.
		/// </summary>
		public bool AddLevel(LevelData levelData)
		{
			if (_levels.Contains(levelData))
			{
				return false;
			}
			_levels.Add(levelData);
			return true;
		}

		public Color color{ get{ return _color; } }

		/// <summary>
		/// Returns the live list, so changes made by a caller change the pack.
		/// </summary>
		public List<LevelData> GetLevels()
		{ 
			return _levels;
		}

		public int GetNumberOfLevels()
		{
			return GetLevels().Count;
		}

		/// <summary>
		/// Returns the level's stored position, not its index in this list; 0 when no level has
		/// this id.
		/// </summary>
		public int GetLevelPosition(int levelID)
		{
			for (int i=0; i<_levels.Count; i++)
			{
				if (_levels[i].id == levelID)
				{
					return _levels[i].position;
				}
			}
			return 0;
		}

		/// <summary>
		/// Null for any index outside 0..Count-1, including every index on an empty pack.
		/// </summary>
		public LevelData GetLevelWithIndex(int levelIndex)
		{
			if (levelIndex > _levels.Count-1 || levelIndex < 0)
			{
				return null;
			}
			return _levels[levelIndex];
		}

		public LevelData GetLevelWithID(int levelID)
		{
			for (int i=0; i<_levels.Count; i++)
			{
				if (_levels[i].id == levelID)
				{
					return _levels[i];
				}
			}
			return null;
		}

		/// <summary>
		/// With three levels, index 1 gives 2 and index 2 gives -1, marking the end of the pack.
		/// </summary>
		public int GetNextIndex(int levelIndex)
		{
			if (levelIndex < _levels.Count-1)
			{
				return levelIndex+1;
			}else
			{
				return -1;
			}
		}

		public bool ContainsLevel(int levelID)
		{
			return GetLevelWithID(levelID) != null;
		}

		public string name{ get{ return LocalisationManager.Instance.Get(_name, LocalisationPages.Levels); } }

		public string nameNotLocalised{ get{ return _name; } }

		public string background{ get{ return _background; } }

		public string icon{get{ return _icon; }}

		public int starsToUnlock{get{ return _starsToUnlock; }}

		public string decalsName{get{ return _decals; }}
	}
}
