/*
 * Stores one finished play of a level: game mode, time, hints, rotation count, difficulty and an
 * endless-mode flag. It also carries a GUID that LevelState uses to match records when merging.
 * Stars and score are not stored but recomputed on each read by the game mode from
 * GameDataManager. They therefore follow the current mode rules, and they are 0 if the mode id is
 * unknown.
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
	public class LevelCompletionData : ISyncModelInterface<LevelCompletionData>
	{
		private string _uuid;

		private float _completionTime;
		private int _gameModeID;
		private int _difficulty;
		private bool _completedInEndlessMode;
		private List<int> _idsForHintsUsed;
		private int _rotations;

		public LevelCompletionData()
		{
			_uuid = Guid.NewGuid().ToString();
		}

		public LevelCompletionData(
			int gameModeID,
			float completionTime,
			List<int> hintsUsed,
			int rotations,
			int difficulty,
			bool completedInEndlessMode) : this()
		{
			_completionTime = completionTime;
			_gameModeID = gameModeID;
			// Copies the caller's list so later changes to it do not alter this record; a null
			// list throws.
			_idsForHintsUsed = new List<int>(hintsUsed);
			_difficulty = difficulty;
			_completedInEndlessMode = completedInEndlessMode;
			_rotations = rotations;
		}


		public void Merge(LevelCompletionData data)
		{

		}

		public bool HintsUsed()
		{
			return _idsForHintsUsed.Count > 0;
		}

		public int NumberOfHintsUsed()
		{
			// Treats a missing list as zero hints.
			return _idsForHintsUsed != null ? _idsForHintsUsed.Count : 0;
		}

		public int gameModeID{ get { return _gameModeID; } }
		public float completionTime{ get { return _completionTime; } }
		public bool completedInEndlessMode{ get { return _completedInEndlessMode; } }

		public int stars
		{
			get
			{
				GameModeData gameMode = GameDataManager.Instance.GetGameModeWithID(gameModeID);
				if (gameMode != null)
				{
					// The stored rotation count and difficulty are passed along with time and
					// hints, so both can affect the result.
					return gameMode.ConvertTimeToStars(completionTime, NumberOfHintsUsed(), _rotations, _difficulty);
				}
				return 0;
			}
		}
		public int score
		{
			get
			{
				GameModeData gameMode = GameDataManager.Instance.GetGameModeWithID(gameModeID);
				if (gameMode != null)
				{
					return gameMode.ConvertTimeToScore(completionTime, NumberOfHintsUsed(), _rotations, _difficulty);
				}
				return 0;
			}
		}

		public string UUID { get { return _uuid; } }
	}
}
