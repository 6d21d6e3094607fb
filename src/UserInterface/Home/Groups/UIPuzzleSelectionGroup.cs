/*
 * Drives the home-screen level-pack carousel. Init registers one icon, one navigation page and one
 * pack ID for each entry, in this order: tutorial, the game-data packs, coming-soon, then
 * more-games. It keeps three dictionaries that map icon index, pack ID and page to each other.
 * Swipes, page buttons and navigation page changes all move the icon manager's current icon and
 * then refresh the name, progress and lock display through ShowLevelPackInfo. The pack button
 * unlocks, starts the tutorial, opens a link or popup, or toggles between carousel and level grid,
 * tracked by _open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Tortavel.Kubiko.Settings;
using Tortavel.ToolKit;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.Localisation;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.UserInterface.Home.Elements;
using Tortavel.Kubiko.Data.GameData.Models;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Home.Groups {
	public class UIPuzzleSelectionGroup : UIElementsGroup {

		/// <summary>
		/// Sentinel pack IDs for the three entries that are not in game data. They share the
		/// dictionaries with data packs, so a clashing game-data ID would make Dictionary.Add throw
		/// during Init.
		/// </summary>
		private const int tutorialID = 9997;
		private const int moreGamesID = 9999;
		private const int moreLevelsID = 9998;

		// Levelpack data
		private const string tutorialLabel = "LABEL_TUTORIAL";
		private const string moreGamesLabel = "LABEL_MORE_GAMES";
		private const string moreLevelsLabel = "LABEL_MORE_LEVELS_COMING_SOON";




		[SerializeField] private UIPagesNavigation _navigation;
		[SerializeField] private UILevelButtonManager _levels;
		[SerializeField] private UIElement _lockedSign;
		[SerializeField] private UILabel _lockedLabel;
		[SerializeField] private UILevelPackButton _levelPackButton;





		private UIVoxelIconManager _iconManager;

		/// <summary>
		/// Icon index to pack ID, pack ID to page, and pack ID to icon index. All three are filled
		/// together in CreateLevelPackButton, so every registered entry is present in each map.
		/// </summary>
		private Dictionary<int, int> _packIDByIcon;
		private Dictionary<int, int> _pageByPackID;
		private Dictionary<int, int> _iconByPackID;



		/// <summary>
		/// True while a data pack is opened into its level grid. In that state swipes are ignored
		/// and the back button closes the pack instead of the group.
		/// </summary>
		private bool _open;
		/// <summary>
		/// Next page number to hand out. Pages follow registration order, so the tutorial gets page
		/// 0 and more-games the last page.
		/// </summary>
		private int _pageCount;

		// Handlers
		private Action _closeHandler;
		private Action<int, int> _puzzleSelectHandler;






		public void Init (UIVoxelIconManager iconManager) {
			_iconManager = iconManager;
			_packIDByIcon = new Dictionary<int, int>();
			_pageByPackID = new Dictionary<int, int>();
			_iconByPackID = new Dictionary<int, int>();

			_levels.Init();
			_lockedSign.Init(true);

			int levelPacksCount = 0;


			// Tutorial
			levelPacksCount += CreateLevelPackButton("tutorial", tutorialID);

			// Main levelPack
			levelPacksCount += CreateLevelPacksButtons(GameDataManager.Instance.GetLevelPacks());

			// Coming soon
			levelPacksCount += CreateLevelPackButton("more_levels", moreLevelsID);

			// More games
			levelPacksCount += CreateLevelPackButton("more_games", moreGamesID);

			// The page count equals the number of registered entries, because each
			// CreateLevelPackButton call adds exactly 1.
			_navigation.Init(levelPacksCount, 0.25f);



			



			base.Init();
		}


		private void OnDestroy () {
			RemoveEventListeners();
		}






		public float Show (int levelpackID, Action CloseHandler, Action<int, int> PuzzleSelectHandler, bool open = false) {
			CreateEventListeners();

			// Handlers
			_closeHandler = CloseHandler;
			_puzzleSelectHandler = PuzzleSelectHandler;

			// With -1 the carousel falls back to icon index 2; otherwise it starts on the
			// requested pack's icon. An unregistered ID throws from the dictionary lookup.
			int currentIconIndex = (levelpackID != -1) ? _iconByPackID[levelpackID] : 2;
			_iconManager.ShowIcon(currentIconIndex, open);

			_navigation.Show();
			// Subscribed on every Show and removed in Hide, so Show and Hide must stay paired or
			// the handler would fire more than once per page change.
			_navigation.OnShowPage += OnNavigationShowPage;

			float delay = Show();
			ShowLevelPackInfo(_packIDByIcon[_iconManager.IconIndex]);


			// The tutorial has no level grid, so opening is suppressed; otherwise
			// OnPuzzlePackButtonClick would start the tutorial game immediately.
			if (levelpackID == tutorialID) {
				open = false;
			}
			if (open) OnPuzzlePackButtonClick(open);


			return delay;
		}


		public override float Hide () {
			RemoveEventListeners();

			// Handlers
			_closeHandler = null;
			_puzzleSelectHandler = null;


			_navigation.Hide();
			_lockedSign.Hide();
			_navigation.OnShowPage -= OnNavigationShowPage;


			return base.Hide();
		}








		private void CreateEventListeners () {
			EasyTouch.On_SwipeEnd += OnHandleSwipeEnd;
		}

		private void RemoveEventListeners () {
			EasyTouch.On_SwipeEnd -= OnHandleSwipeEnd;
		}








		private void OnHandleSwipeEnd (Gesture gesture) {
			// Only horizontal swipes longer than 60 move the carousel by one icon. A leftward
			// swipe (x <= 0) goes to the next icon and a rightward one to the previous. For
			// example, vector (-80, 10) with length above 60 shows the next pack.
			if (_open) return;

			if (gesture.swipeLength > 60 && Mathf.Abs(gesture.swipeVector.x) > Mathf.Abs(gesture.swipeVector.y)) {
				if (gesture.swipeVector.x <= 0) {
					_iconManager.ShowNextIcon();
				} else {
					_iconManager.ShowPreviousIcon();
				}
				ShowLevelPackInfo(_packIDByIcon[_iconManager.IconIndex]);
			}
		}

		/// <summary>
		/// Finds the pack that owns the page by a linear search of _pageByPackID, then finds that
		/// pack's icon in _packIDByIcon. This keeps the carousel in step with page changes made by
		/// the navigation control. If no pack owns the page, nothing changes.
		/// </summary>
		private void OnNavigationShowPage (int index) {
			int levelPackID = -1;
			foreach (KeyValuePair<int, int> keyValue in _pageByPackID) {
				if (keyValue.Value == index) {
					levelPackID = keyValue.Key;
				}
			}

			if (levelPackID > -1) {
				foreach (KeyValuePair<int, int> keyValue in _packIDByIcon) {
					if (keyValue.Value == levelPackID) {
						_iconManager.ShowIcon(keyValue.Key, false);
						ShowLevelPackInfo(_packIDByIcon[_iconManager.IconIndex]);
						break;
					}
				}
			}
		}

		private void OnPuzzleSelect (int index) {
			if (_puzzleSelectHandler != null) _puzzleSelectHandler(_packIDByIcon[_iconManager.IconIndex], index);
		}

		private void OnLevelPackUnlock (int id) {
			ShowLevelPackInfo(id);
		}




		/// <summary>
		/// The three sentinel entries show only a localised name with empty progress. Data packs
		/// show their name and completed/total levels for the current game mode, e.g. 3/20. An ID
		/// missing from game data leaves both strings empty, but the page lookup still requires the
		/// ID to be registered.
		/// </summary>
		private void ShowLevelPackInfo (int id) {
			string levelpackName = string.Empty;
			string levelpackProgress = string.Empty;

			if (id == tutorialID) {
				levelpackName = LocalisationManager.Instance.Get(tutorialLabel, LocalisationPages.General);

			} else if (id == moreGamesID) {
				levelpackName = LocalisationManager.Instance.Get(moreGamesLabel, LocalisationPages.General);

			} else if (id == moreLevelsID) {
				levelpackName = LocalisationManager.Instance.Get(moreLevelsLabel, LocalisationPages.General);

			} else {
				LevelPackData levelpack = GameDataManager.Instance.GetLevelPack(id);
				if (levelpack != null) {
					levelpackName = levelpack.name;

					int gameModeID = PlayerDataManager.Instance.GetCurrentGameModeID();
					int levels = PlayerDataManager.Instance.GetNumberOfCompletedLevelsForLevelPackInGameMode(id, gameModeID);
					int levelpackLevels = levelpack.GetNumberOfLevels();
					levelpackProgress = levels.ToString() + "/" + levelpackLevels.ToString();
				}

			}


			_navigation.ShowPage(_pageByPackID[id]);
			_levelPackButton.SetPackName(levelpackName);
			_levelPackButton.SetProgress(levelpackProgress);

			if (LockedPacksManager.Instance.IsLevelPackLocked(id)) {
				_lockedLabel.text = LockedPacksManager.Instance.GetLockString(id);
				_lockedSign.Show();
				_levelPackButton.ChangeLockState(true);
			} else {
				_lockedSign.Hide();
				_levelPackButton.ChangeLockState(false);
			}
		}









		/// <summary>
		/// Registers one carousel entry and returns 1 so that callers can sum the entries. A
		/// repeated icon index or pack ID makes Dictionary.Add throw.
		/// </summary>
		private int CreateLevelPackButton (string icon, int id) {
			int iconIndex = _iconManager.CreateIcon(icon);
			_packIDByIcon.Add(iconIndex, id);
			_pageByPackID.Add(id, _pageCount++);
			_iconByPackID.Add(id, iconIndex);
			return 1;
		}

		private int CreateLevelPacksButtons (List<LevelPackData> levelPacks) {
			int levelPacksCount = 0;
			foreach (LevelPackData data in levelPacks) {
				levelPacksCount += CreateLevelPackButton(data.icon, data.id);
			}
			return levelPacksCount;
		}




		/// <summary>
		/// When a pack is open, back only closes it. Otherwise the close handler runs first,
		/// because Hide clears it.
		/// </summary>
		public void OnBackButtonClick () {
			if (_open) {
				OnPuzzlePackButtonClick(false);
			} else {
				if (_closeHandler != null) _closeHandler();
				Hide();
			}
		}
		public void OnNextPageButtonClick () {
			_iconManager.ShowNextIcon();
			ShowLevelPackInfo(_packIDByIcon[_iconManager.IconIndex]);
		}
		public void OnPreviousPageButtonClick () {
			_iconManager.ShowPreviousIcon();
			ShowLevelPackInfo(_packIDByIcon[_iconManager.IconIndex]);
		}
		/// <summary>
		/// A locked pack only offers the unlock popup, whose callback refreshes the display through
		/// OnLevelPackUnlock. For data packs the button toggles: from closed it hides navigation,
		/// opens the icon and shows the level grid; from open it reverses those steps.
		/// </summary>
		public void OnPuzzlePackButtonClick (bool instant = false) {
			int id = _packIDByIcon[_iconManager.IconIndex];

			// Check if state is locked
			if (LockedPacksManager.Instance.IsLevelPackLocked(id)) {
				LockedPacksManager.Instance.AskPlayerToUnlockPopup(id, OnLevelPackUnlock);
				return;
			}

			if (id == tutorialID) {

				// Start Game
				if (_puzzleSelectHandler != null) _puzzleSelectHandler(0, 0);

			} else if (id == moreGamesID) {
				ExternalLinksManager.Open(GlobalSettings.Instance.MoreGamesURL, true);

			} else if (id == moreLevelsID) {
				PopupManager.Instance.ShowRateMePopup(LogScreens.LevelSelection);

			} else if (_open) {
				_navigation.Show();
				_iconManager.CloseIcon();
				_levels.Hide();
				_open = false;
			} else {
				_navigation.Hide();
				_iconManager.OpenIcon(instant);
				_iconManager.PlayPressAnimation();
				// OnPuzzleSelect reports the current pack ID together with the chosen level index.
				_levels.Show(_packIDByIcon[_iconManager.IconIndex], OnPuzzleSelect);
				_open = true;
			}
		}
	}
}
