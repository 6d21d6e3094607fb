/*
 * Keeps per-session counters that gameplay calls update, and on each CheckUnlocks tests every
 * achievement not yet unlocked against its condition. Matching achievements are unlocked through
 * the player data manager. Counter-based conditions read the fields set by CompleteLevel,
 * SolveEquation and FindNumber, while level-pack and whole-game conditions query stored progress.
 */
using Tortavel.Kubiko.Data.GameData;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Data.GameData.Models;
using UnityEngine;

namespace Tortavel.Kubiko.Data.PlayerData
{
	public class UnlocksManager : SimpleSingleton<UnlocksManager>
	{
		//session counters
		private int _completedLevelsCounter;
		private int _solvedEquationsCounter;
		private float _levelCompletionTime;
		private float _levelPlayTime;
		private int _numbersFound;

		/// <summary>
		/// Only records the count and time, without checking anything. Achievements that depend on
		/// them are tested at the next CheckUnlocks call, such as the one made by SolveEquation or
		/// FindNumber.
		/// </summary>
		public void CompleteLevel(float completionTime)
		{
			_completedLevelsCounter++;
			_levelCompletionTime = completionTime;
		}

		public void SolveEquation()
		{
			_solvedEquationsCounter++;
			CheckUnlocks();
		}

		/// <summary>
		/// Clears only the per-level values, so the find-numbers check sees the current level's
		/// count and playtime. The completed-level count and the completion time are left as they
		/// are.
		/// </summary>
		public void ResetLevelCounters ()
		{
			_levelPlayTime = 0;
			_numbersFound = 0;
		}

		public void FindNumber (float playtime)
		{
			_numbersFound++;
			_levelPlayTime = playtime;
			CheckUnlocks();
		}

		public void CheckUnlocks()
		{
			var startTime = Time.realtimeSinceStartup;

			var achievements = GameDataManager.Instance.GetAllAchievements();
			foreach (var achievement in achievements)
			{
				//already unlocked, no need to check
				if(PlayerDataManager.Instance.IsAchievementWithIDUnlocked(achievement.id))
					continue;

				// Conditions that have no case here are skipped.
				switch (achievement.UnlockCondition)
				{
					case AchievementUnlockCondition.CompleteLevelPack:
						CheckLevelPackAchievement(achievement);
						break;
					case AchievementUnlockCondition.CompleteTheGame:
						CheckGameAchievement(achievement);
						break;
					case AchievementUnlockCondition.CompleteFirstLevel:
						CheckFirstLevelCompletedAchievement(achievement);
						break;
					case AchievementUnlockCondition.CompleteLevelInTime:
						CheckCompleteLevelInTime(achievement);
						break;
					case AchievementUnlockCondition.SolveEquation:
						CheckSolveEquationAchievement(achievement);
						break;
					case AchievementUnlockCondition.FindNumbersInTime:
						CheckFindNumbersInTime(achievement);
						break;
				}
			}
			CheckLevelPacksUnlock();

			ZedLogger.Log("Achievement check finished in: "+(Time.realtimeSinceStartup - startTime), LoggerContext.General);
		}

		public void CheckLevelPacksUnlock()
		{
		}

		#region private_methods
			
		private void CheckLevelPackAchievement (AchievementData achievement)
		{
			if(PlayerDataManager.Instance.IsLevelPackWithIDCompletedInAnyGameMode(achievement.LevelpackID))
				UnlockAchievement(achievement);
		}

		private void CheckGameAchievement (AchievementData achievement)
		{
			if(PlayerDataManager.Instance.IsGameCompleted())
				UnlockAchievement(achievement);
		}

		/// <summary>
		/// One level completed this session is enough, because this counter only ever increases.
		/// </summary>
		private void CheckFirstLevelCompletedAchievement (AchievementData achievement)
		{
			if(_completedLevelsCounter > 0)
				UnlockAchievement(achievement);
		}

		private void CheckSolveEquationAchievement (AchievementData achievement)
		{
			if(_solvedEquationsCounter > 0)
				UnlockAchievement(achievement);
		}

		/// <summary>
		/// A zero completion time, which is the value before any level is completed, never
		/// qualifies. With a limit of 60, a completion time of 45 unlocks the achievement and 75
		/// does not.
		/// </summary>
		private void CheckCompleteLevelInTime(AchievementData achievement)
		{
			if ((_levelCompletionTime <= achievement.CompleteLevelInTime) && _levelCompletionTime > 0)
				UnlockAchievement (achievement);
		}

		/// <summary>
		/// Both the count and the time must hold. With an amount of 3 and a time of 20, finding the
		/// third number at playtime 18 unlocks the achievement, while finding it at 25 does not. A
		/// playtime of zero never qualifies.
		/// </summary>
		private void CheckFindNumbersInTime(AchievementData achievement)
		{
			if (_numbersFound >= achievement.FindFirstNumbersAmount && 
				_levelPlayTime <= achievement.FindFirstNumbersTime && 
				_levelPlayTime > 0)
				UnlockAchievement (achievement);
		}

		private void UnlockAchievement (AchievementData achievement)
		{
			PlayerDataManager.Instance.UnlockAchievementWithID(achievement.id);
		}

		#endregion
	}
}
