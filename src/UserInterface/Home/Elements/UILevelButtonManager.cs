/*
 * Lays out the child level buttons of a pack on a four-column grid and shows the ones it needs.
 * Init must run first: it collects every child holding a UILevelButton and initialises it. Show
 * fills buttons in child order, one per level of the pack, with lock, completion and star data for
 * the current game mode, and hides the rest. Hide hides only the buttons the last Show used.
 */
using System;
using System.Collections.Generic;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UILevelButtonManager : UnityEngine.MonoBehaviour
	{
		#region PRIVATE VARIABLES

		private List<UILevelButton> _buttons;

		private List<UILevelButton> _activeButtons;

		#endregion
		
		#region PUBLIC METHODS

		public void Init()
		{
			_buttons = new List<UILevelButton>();
			_activeButtons = new List<UILevelButton>();
			
			foreach (UnityEngine.Transform child in transform)
			{
				UILevelButton button = child.GetComponent<UILevelButton>();
				
				if (button != null)
				{
					button.Init();
					_buttons.Add(button);
				}
			}
		}
		
		public void Show(int levelpackID, Action<int> LevelSelectHandler)
		{
			_activeButtons.Clear();

			// With 128 between columns, the four columns sit at -192, -64, 64 and 192, centred on
			// zero. Index 5 lands at column 1, row 1, which is (-64, -128).
			const int firstColumnX = -192;
			int column = 0;
			int row = 0;
			int index = 0;
			
			LevelPackData levelpack = GameDataManager.Instance.GetLevelPack(levelpackID);

			int gamemodeID = PlayerDataManager.Instance.GetCurrentGameModeID();
			
			// With no pack found nothing is shown, buttons shown earlier keep their state, and the
			// cleared active list means a later Hide hides none of them.
			if (levelpack != null)
			{
				foreach (UILevelButton button in _buttons)
				{
					if (_activeButtons.Count < levelpack.GetNumberOfLevels())
					{
						_activeButtons.Add(button);
						
						button.transform.localPosition = new UnityEngine.Vector3(128 * column + firstColumnX, -128 * row, 0.0f);
						column++;

						int levelID = levelpack.GetLevelWithIndex(index).id;
						
						bool locked = !PlayerDataManager.Instance.IsLevelWithIDUnlocked(levelID);
				
						bool completed = PlayerDataManager.Instance.IsLevelWithIDCompletedInGameModeWithID(levelID, gamemodeID);

						int stars = 0;
						
						if (completed)
						{
							stars = PlayerDataManager.Instance.GetNumberOfStarsForLevelInGameMode(levelID,
								gamemodeID);
						}
						
						// Staggers the show animations, so the eleventh level (index 10) starts
						// after a delay of 0.5.
						button.Show(index, stars, locked, completed, index * 0.05f, LevelSelectHandler);
						
						index++;
				
						if (column >= 4)
						{
							column = 0;
							row++;
						}
					}
					else
					{
						button.Hide(0.0f);
					}
				}
			}
		}
	
		public void Hide()
		{
			float delay = 0.0f;
      		// Walks backwards so the last button hides first with delay 0, the one before it at
      		// 0.02, and so on.
      		for (int i = _activeButtons.Count - 1; i >= 0; i--)
             {
                 _activeButtons[i].Hide(delay++ * 0.02f);
 			}
       		
			_activeButtons.Clear();
		}

		#endregion
	}
}
