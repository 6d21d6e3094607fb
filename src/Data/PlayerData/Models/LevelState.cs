/*
 * Tracks a player's progress on one level: a one-way unlocked flag and a growing list of
 * completion records. Complete appends a new record for every finish, and Merge folds in another
 * copy of the state by matching records on UUID. The queries treat game mode id 0 as any mode. The
 * score and playtime queries, and the star query for a specific mode, all read the single record
 * with the highest score.
 */
using UnityEngine;
using Tortavel.ToolKit;
using Serialization;
using System;
using System.Collections.Generic;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;

namespace Tortavel.Kubiko.Data.PlayerData.Models
{
	[SerializeAll]
	public class LevelState : ISyncModelInterface<LevelState>
	{
		private string _uuid;

		private int _id;
		private List<LevelCompletionData> _completionData;
		private bool _unlocked;

		public LevelState()
		{
			_uuid = Guid.NewGuid().ToString();
			_unlocked = false;
			_completionData = new List<LevelCompletionData>();
		}

		public LevelState(int id) : this()
		{
			_id = id;
		}

		public void Complete(
			int gameModeID,
			float playtime,
			List<int> hintsUsed,
			int rotations,
			int difficulty,
			bool completedInEndlessMode)
		{
			LevelCompletionData data = new LevelCompletionData(gameModeID, playtime, hintsUsed, rotations, difficulty, completedInEndlessMode);
			_completionData.Add(data);
		}

		public void Unlock()
		{
			_unlocked = true;
		}

		public void Merge(LevelState data)
		{
			// Takes the incoming id, while the unlocked flag only ever turns on, so merging cannot
			// relock a level.
			_id = data.id;
			if (data.unlocked)
			{
				_unlocked = true;
			}
			foreach (LevelCompletionData completionData in data.CompletionData)
			{
				// Records already present by UUID go to their own Merge; unknown ones are added as
				// the same object, so both states then share it.
				LevelCompletionData parentData = GetCompletionDataWithUUID(completionData.UUID);
				if (parentData != null)
				{
					parentData.Merge(completionData);
				}else
				{
					_completionData.Add(completionData);
				}
			}
		}

		public bool IsCompletedInGameModeWithID(int gameModeID)
		{
			// Mode 0 counts a completion in any mode.
			if (gameModeID == 0 && _completionData.Count > 0)
			{
				return true;
			}

			for (int i=0; i< _completionData.Count; i++)
			{
				if (_completionData[i].gameModeID == gameModeID)
				{
					return true;
				}
			}
			return false;
		}

		public int GetNumberOfStarsInGameModeWithID(int gameModeID)
		{
			// For mode 0 this returns the highest star count of any record. A specific mode
			// returns the stars of its highest-score record, which can be lower than another
			// record's stars in that mode.
			if (gameModeID == 0)
			{
				int stars = 0;
				for (int i=0; i<_completionData.Count; i++)
				{
					if (_completionData[i].stars > stars)
					{
						stars = _completionData[i].stars;
					}
				}
				return stars;
			}
			LevelCompletionData data = GetBestLevelCompletionData(gameModeID);
			if (data != null)
			{
				return data.stars;
			}else
			{
				return 0;
			}
		}

		public int GetScoreInGameModeWithID(int gameModeID)
		{
			LevelCompletionData data = GetBestLevelCompletionData(gameModeID);
			if (data != null)
			{
				return data.score;
			}else
			{
				return 0;
			}
		}

		public float GetPlaytimeInGameModeWithID(int gameModeID)
		{
			LevelCompletionData data = GetBestLevelCompletionData(gameModeID);
			if (data != null)
			{
				return data.completionTime;
			}else
			{
				return 0f;
			}
		}

		/// <summary>
		/// Picks the highest score in the mode, or in all modes for 0; ties keep the earliest
		/// record. Points start at 0 and the test is strict, so records scoring 0 are never picked.
		/// If all records score 0 the result is null and callers report 0.
		/// </summary>
		private LevelCompletionData GetBestLevelCompletionData(int gameModeID)
		{
			if (_completionData.Count < 1)
			{
				return null;
			}

			int points = 0;
			int index = -1;

			for (int i=0; i<_completionData.Count; i++)
			{
				if (_completionData[i].gameModeID == gameModeID || gameModeID == 0)
				{
					if(_completionData[i].score > points)
					{
						points = _completionData[i].score;
						index = i;
					}
				}
			}

			if (index >= 0)
			{
				return _completionData[index];
			}
			return null;
		}

		private LevelCompletionData GetCompletionDataWithUUID(string uuid)
		{
			for (int i=0; i<_completionData.Count; i++)
			{
				if (_completionData[i].UUID.Equals(uuid))
				{
					return _completionData[i];
				}
			}
			return null;
		}

		public int id{ get { return _id; } }
		public bool unlocked{ get { return _unlocked; } }

		public string UUID { get { return _uuid; } }

		public List<LevelCompletionData> CompletionData { get { return _completionData; } }
	}
}
