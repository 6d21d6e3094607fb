/*
 * Decides whether to show each tutorial or suggestion by checking whether player data records it
 * as completed. When a tutorial should show, it is marked completed before true is returned, so
 * the completed check rejects it on later calls while that record stays. Suggestions also need
 * playtime and rotation thresholds to be met.
 */
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Data
{
	public class TutorialManager : SimpleSingleton<TutorialManager>
	{
		/// <summary>
		/// These IDs are passed to player data to track each tutorial's completion.
		/// </summary>
		public const int GeneralTutorial = 90;
		public const int ControlsTutorial01 = 1;
		public const int ControlsTutorial02 = 5;
		public const int HintTutorial = 2;
		public const int SharingTutorial = 3;
		public const int UndoTutorial = 4;

		
		public bool DisplayGeneralTutorial ()
		{
			if(!PlayerDataManager.Instance.IsTutorialCompleted(GeneralTutorial))
			{
				PlayerDataManager.Instance.MarkTutorialAsCompleted(GeneralTutorial);
				return true;
			}
			return false;
		}
			
		public bool DisplayHintSuggestion (float playtime, int rotations)
		{
			// Both thresholds must be met. A playtime of 13 with 3 rotations shows the hint, while
			// 2 rotations does not.
			if(playtime > 12 && rotations >= 3 &&  !PlayerDataManager.Instance.IsTutorialCompleted(HintTutorial))
			{
				PlayerDataManager.Instance.MarkTutorialAsCompleted(HintTutorial);
				return true;
			}
			return false;
		}

		public bool DisplayUndoSuggestion(float playtime, int rotations)
		{
			if (playtime > 5 && rotations >= 1 && !PlayerDataManager.Instance.IsTutorialCompleted(UndoTutorial))
			{
				PlayerDataManager.Instance.MarkTutorialAsCompleted(UndoTutorial);
				return true;
			}
			return false;
		}

		public bool DisplaySharingSuggestion ()
		{
			if(!PlayerDataManager.Instance.IsTutorialCompleted(SharingTutorial))
			{
				PlayerDataManager.Instance.MarkTutorialAsCompleted(SharingTutorial);
				return true;
			}
			return false;
		}

		public bool DisplayControlsTutorial (float playtime, int rotations)
		{
			// The ControlsTutorial02 ID is used for both the check and the mark. The thresholds
			// require more than 15 seconds and at least 4 rotations.
			if (playtime > 15 && rotations >= 4 && !PlayerDataManager.Instance.IsTutorialCompleted(ControlsTutorial02))
			{
				PlayerDataManager.Instance.MarkTutorialAsCompleted(ControlsTutorial02);
				return true;
			}
			return false;
		}
	}
}
