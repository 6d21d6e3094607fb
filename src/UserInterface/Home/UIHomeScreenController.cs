/*
 * Drives the home screen. On each Init it sets up its UI groups, and on the first pass it also
 * places the camera and background, then opens level selection directly when the current level
 * pack asks for it. Init then does launch-time work: the boot-up ad, push setup, an Android
 * install check that grants rewards, delayed score-service authorisation and second-tier API
 * startup. Button handlers and group close callbacks move a private State value between main menu,
 * settings, localisation, credits and level selection, and the Android back button goes to
 * whichever group that state names. Opening level selection hides the main menu and turns the sun
 * with a tween, closing it reverses both, and picking a level hides the screen and loads the next
 * scene after a delay.
 */
using UnityEngine;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.UserInterface.Home.Groups;
using Tortavel.Kubiko.Helpers.ScenesManager;
using Tortavel.ToolKit;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.UserInterface.Home.Elements;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Settings;

namespace Tortavel.Kubiko.UserInterface.Home {
	public class UIHomeScreenController : UIScreenController {

		/// <summary>
		/// OnAndroidBackButton switches on this value, so each handler that opens or closes a group
		/// sets it before showing or hiding anything.
		/// </summary>
		private enum State
		{
			MainMenu = 1,
			Settings = 2,
			LevelSelection = 3,
			Credits = 4,
			Localisation = 5
		}

		[SerializeField] CameraCrane _cameraCrane;
		[SerializeField] Background _background;
		[SerializeField] UIMainMenuGroup _mainMenuGroup;
		[SerializeField] UISettingsGroup _settingsGroup;
		[SerializeField] UILocalisationGroup _localisationGroup;
		[SerializeField] UICreditsGroup _creditsGroup;
		[SerializeField] UIPuzzleSelectionGroup _puzzleSelectionGroup;
		[SerializeField] UISprite _syncButtonIcon;
		[SerializeField] UILabel _versionLabel;
		[SerializeField] UIVoxelIconManager _voxelIconManager;
		[SerializeField] Transform _sun;
		[SerializeField] UILabel _coinsBalance;
		[SerializeField] Batch.BatchPlugin _batchPlugin;

		private State _state = State.MainMenu;
		/// <summary>
		/// Static, so its value is kept when this controller is created again, for example when a
		/// language change reloads the main menu scene.
		/// </summary>
		private static bool _bootUpAdDisplayed;

		protected override void Init () {
			// Read before base.Init, so the first-load branch after it still sees the value from
			// before this call.
			bool firstLoad = !Initialized;
			if (!Initialized) {
				AddGroup (_mainMenuGroup);
				_settingsGroup.Init();
				_localisationGroup.Init();
				_creditsGroup.Init();
				// The icon manager is initialized before the puzzle selection group because that
				// group receives it.
				_voxelIconManager.Init (_cameraCrane.ScreenWidthInWorldUnits);
				_puzzleSelectionGroup.Init(_voxelIconManager);
			}

			base.Init ();
			
			if (firstLoad) {
				_cameraCrane.SetSize (20);
				_cameraCrane.SetFocusPoint ();
				_background.Init (6, "BackgroundOrange");
				
				Show ();
				// When the level pack data sets ShowOnHomeScreen, level selection opens for that
				// pack with zero delay and open set to true. The state is set first so the back
				// button closes it.
				if (ScenesManager.Instance.GetLevelpackData().ShowOnHomeScreen) {
					_state = State.LevelSelection;
					ShowPuzzleSelection(
						ScenesManager.Instance.GetLevelpackData().GetLevelpackID(),
						0.0f,
						true
					);
				}
			}

			_versionLabel.text = GlobalSettings.Instance.GameVersion;
			UpdateICloudButton();

			// Ads
			if (PlayerDataManager.Instance.FirstLaunch) {
				// On the first launch the launch is recorded and the boot-up ad is marked as shown
				// without showing it. Otherwise the ad is shown once, the first time Init reaches
				// this point while the static flag is still false.
				PlayerDataManager.Instance.RegisterLaunch();
				_bootUpAdDisplayed = true;
			} else if (!_bootUpAdDisplayed) {
				APIManager.Instance.AdsMediation.ShowBootup ();
				_bootUpAdDisplayed = true;
			}
			// The format {0:n0} uses group separators and no decimals, so 12500 coins shows as
			// "12,500" under an English culture.
			_coinsBalance.text = string.Format("{0:n0}", PlayerDataManager.Instance.Wallet.Coins);

			// Batch
			if (_batchPlugin != null) {
				_batchPlugin.Push.GCMSenderID = "YOUR_GCM_SENDER_ID";
				// The automatic-offer handler is detached in RemoveEventListeners under the same
				// null check.
				_batchPlugin.Unlock.RedeemAutomaticOffer += OnRedeemAutomaticOffer;

				Batch.Config config = new Batch.Config ();
				config.IOSAPIKey = "YOUR_IOS_API_KEY";
				config.AndroidAPIKey = "YOUR_ANDROID_API_KEY";
				_batchPlugin.StartPlugin (config);
				_batchPlugin.Push.ClearBadge ();
				// Push notification registration is requested 5 seconds after Init, not during it.
				StartCoroutine (AskForPushNotificationsWithDelay (5.0f));
			}

			// AppTurbo
			bool unlockable = Application.platform == RuntimePlatform.Android && isAppTurboUnlockable();
			Debug.Log("Unlock appturbo: " + unlockable);
			// The && short-circuits, so the Java bridge calls only run on Android. When the check
			// passes and PromoVersion is false, the player gets packs 8 to 12, a simulated
			// ad-removal purchase and 10,000 coins, followed by a message popup.
			if (unlockable && !PlayerDataManager.Instance.PromoVersion)
			{
				PlayerDataManager.Instance.UnlockLevelPack(8, false, false);
				PlayerDataManager.Instance.UnlockLevelPack(9, false, false);
				PlayerDataManager.Instance.UnlockLevelPack(10, false, false);
				PlayerDataManager.Instance.UnlockLevelPack(11, false, false);
				PlayerDataManager.Instance.UnlockLevelPack(12, false, false);
				APIManager.Instance.Store.SimulateRemoveAdsPurchase();
				PlayerDataManager.Instance.UnlockPromo();
				PlayerDataManager.Instance.Wallet.AddCoins(10000, true);
				PopupManager.Instance.ShowMessagePopup (null, "Enjoy 5 additional level packs, 10,000 coins and no ads thanks to App of the Day!");
			}

			// Score-service authorisation is requested 4 seconds after Init.
			StartCoroutine (AskForGameCenter (4.0f));

			// Google Play builds turn data sync on at every Init.
			if (GlobalSettings.Instance.BuildType == BuildType.GooglePlay) {
				PlayerDataManager.Instance.SetUseDataSync (true);
			}

			// Init things after menu start.
			APIManager.Instance.InitSecondTier ();
			LockedPacksManager.Instance.Init ();
		}

		/// <summary>
		/// Returns true if an installed application's lower-cased package name equals one of the
		/// listed names. Failing that, it returns true if any activity answers a VIEW intent for
		/// the check URI. It relies on the Java bridge, so it can only run on Android.
		/// </summary>
		bool isAppTurboUnlockable () {
			// Lower-cased so they compare equal to the lower-cased package names regardless of
			// case.
			string[] turboApps = new string[] {
				"com.appturbo.appturboCA2015".ToLower(),
				"com.appturbo.appoftheday2015".ToLower(),
				"com.appturbo.appofthenight".ToLower()
			};

			AndroidJavaClass packageManageClass = new AndroidJavaClass("android.content.pm.PackageManager");
			AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			int GET_META_DATA = packageManageClass.GetStatic<int>("GET_META_DATA");

			AndroidJavaObject packageManager = activityObject.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject packages = packageManager.Call<AndroidJavaObject>("getInstalledApplications", GET_META_DATA);

			int packageCount = packages.Call<int>("size");
			string packageName = null;

			// The finally block disposes each element whether it matched, threw or neither, and a
			// return inside try still runs it. A package whose name cannot be read is logged and
			// skipped rather than ending the scan.
			for (int i = 0; i < packageCount; i++) {
				var packageInfo = packages.Call<AndroidJavaObject>("get", i);
				try {
					packageName = packageInfo.Get<string>("packageName").ToLower();
					foreach (string turboApp in turboApps) {
						if (packageName.Equals(turboApp)) {
							return true;
						}
					}
				} catch {
					Debug.Log("Skipping package with index: " + i);
				} finally {
					packageInfo.Dispose();
				}
			}
			
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			string ACTION_VIEW = intentClass.GetStatic<string>("ACTION_VIEW");
			int FLAG_ACTIVITY_NEW_TASK = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
			int MATCH_DEFAULT_ONLY = packageManageClass.GetStatic<int>("MATCH_DEFAULT_ONLY");

			// Builds a VIEW intent with the new-task flag and the check URI, then asks for
			// activities that handle it under MATCH_DEFAULT_ONLY. Any result means unlockable.
			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);
			intent.Call<AndroidJavaObject>("setFlags", FLAG_ACTIVITY_NEW_TASK);
			intent.Call<AndroidJavaObject>("setData", uriClass.CallStatic<AndroidJavaObject>("parse", "appturbo://check"));
			AndroidJavaObject infos = packageManager.Call<AndroidJavaObject>("queryIntentActivities", intent, MATCH_DEFAULT_ONLY);
			packageCount = infos.Call<int>("size");
			return packageCount > 0;
		}

		/**
		 * Handlers
		 */
		public void OnPlayButtonClick () {
			// Opens level selection with no pack preselected (-1). The group appears after 1
			// second while the voxel icon press animation plays.
			APIManager.Instance.AdsMediation.ShowCrossPromo ();
			_state = State.LevelSelection;
			_voxelIconManager.PlayPressAnimation();
			ShowPuzzleSelection (-1, 1f, false);
		}

		public void OnAchievementsButtonClick () {
			APIManager.Instance.Score.DisplayAchievementsList ();
		}

		public void OnLeaderboardsButtonClick () {
			APIManager.Instance.Score.DisplayLeaderboardsList ();
		}

		public void OnRemoveAdsButtonClick () {
			APIManager.Instance.Store.ShowCoinsShop (LogScreens.Menu, LogButtons.RemoveAds);
		}

		public void OnSyncButtonClick () {
			// Apple builds ask through a popup whose confirm and cancel callbacks set the sync
			// flag. Google Play builds open the sync service UI, and other build types do nothing.
			if (GlobalSettings.Instance.BuildType == BuildType.Apple) {
				PopupManager.Instance.ShowUseICloudPopup (OnICloudPopupConfirm, OnICloudPopupCancel);
			} else if(GlobalSettings.Instance.BuildType == BuildType.GooglePlay) {
				APIManager.Instance.Sync.DisplayUI ();
			}
		}

		public void OnCreditsButtonClick () {
			// Credits and settings open over an overlay, and their close callbacks hide it and
			// return the state to MainMenu.
			_state = State.Credits;
			ShowOverlay();
			_creditsGroup.Show (OnCreditsClose);
			APIManager.Instance.Analytics.LogScreen (LogScreens.Credits);
		}

		public void OnSettingsButtonClick () {
			_state = State.Settings;
			ShowOverlay();
			_settingsGroup.Show (OnSettingsClose, OnLanguagesShow);
			APIManager.Instance.Analytics.LogScreen (LogScreens.Options);
		}

		public void OnCoinsButtonClick () {
			APIManager.Instance.Store.ShowCoinsShop (LogScreens.Menu, LogButtons.CoinsShop);
		}

		public void OnGooglePlusButtonClick () {
			APIManager.Instance.Score.Login ();
		}
		/**
		 * Logic
		 */
		protected override void CreateEventListeners () {
			base.CreateEventListeners ();
			// Each subscription here is removed in RemoveEventListeners. Otherwise the singletons
			// would keep delegates pointing at this controller.
			PlayerDataManager.Instance.DataUpdated += OnDataUpdated;
			PlayerDataManager.Instance.Wallet.OnWalletBalanceUpdated += OnWalletBalanceUpdated;
		}

		protected override void RemoveEventListeners () {
			base.RemoveEventListeners ();
			PlayerDataManager.Instance.DataUpdated -= OnDataUpdated;
			PlayerDataManager.Instance.Wallet.OnWalletBalanceUpdated -= OnWalletBalanceUpdated;
			if (_batchPlugin != null) {
				_batchPlugin.Unlock.RedeemAutomaticOffer -= OnRedeemAutomaticOffer;
			}
		}

		void OnPuzzleSelectionClose () {
			_state = State.MainMenu;
			HidePuzzleSelection ();
		}

		void OnCreditsClose () {
			_state = State.MainMenu;
			HideOverlay();
		}

		void OnSettingsClose () {
			_state = State.MainMenu;
			HideOverlay();
		}

		void OnLanguagesShow () {
			// Settings is only hidden, so the overlay stays up. Closing localisation returns to
			// settings through OnLanguageHide with the same callbacks.
			_state = State.Localisation;
			_settingsGroup.Hide ();
			_localisationGroup.Show (OnLanguageHide, OnLanguageChange);
		}

		void OnLanguageHide () {
			_state = State.Settings;
			_settingsGroup.Show (OnSettingsClose, OnLanguagesShow);
		}

		void OnLanguageChange (LanguageCode code) {
			// The language is saved and the main menu scene is reloaded. By then the static
			// boot-up flag is set, so the boot-up ad does not appear on that reload.
			PlayerDataManager.Instance.ChangeLanguage (code, false);
			ScenesManager.Instance.ShowMainMenuScene(true);
		}

		void OnICloudPopupConfirm () {
			PlayerDataManager.Instance.SetUseDataSync (true);
			APIManager.Instance.Sync.Sync ();
			UpdateICloudButton ();
		}

		void OnICloudPopupCancel () {
			PlayerDataManager.Instance.SetUseDataSync (false);
			UpdateICloudButton ();
		}

		void OnDataUpdated () {
			UpdateICloudButton ();
		}

		void OnPuzzleSelect (int levelpackID, int levelIndex) {
			// Hides the screen and loads the chosen level 1 second later.
			Hide();
			StartCoroutine (ShowGameSceneWithDelay (1.0f, levelpackID, levelIndex));
		}

		void OnWalletBalanceUpdated () {
			_coinsBalance.text = string.Format("{0:n0}", PlayerDataManager.Instance.Wallet.Coins);
		}

		void OnRedeemAutomaticOffer (Batch.Offer offer) {
			StartCoroutine (UnlockOfferWithDelay (offer, 1.6f));
		}

		protected override bool OnAndroidBackButton () {
			// Returns true when the group named by the state consumed the press. In MainMenu it
			// returns false, leaving the press to the caller.
			bool intercepted = false;
			switch (_state) {
				case State.MainMenu: break;
				case State.Settings:
					_settingsGroup.OnBackButtonClick ();
					intercepted = true;
				break;
				case State.Credits:
					_creditsGroup.OnBackButtonClick ();
					intercepted = true;
				break;
				case State.LevelSelection:
					_puzzleSelectionGroup.OnBackButtonClick ();
					intercepted = true;
				break;
				case State.Localisation:
					_localisationGroup.OnBackButtonClick ();
					intercepted = true;
				break;
			}

			return intercepted;
		}
		/**
		 * Utility */
		void UpdateICloudButton () {
		}

		/// <summary>
		/// The main menu hides at once. The selection group appears and the sun turns to (50, 40,
		/// 0) after the given delay, taking 1 second. HidePuzzleSelection turns it back to (50, 60,
		/// 0) with no delay.
		/// </summary>
		void ShowPuzzleSelection (int levelpackID = -1, float delay = 1.0f, bool open = false) {
			APIManager.Instance.Analytics.LogScreen (LogScreens.LevelSelection);
			_mainMenuGroup.Hide ();
			StartCoroutine (ShowPuzzleSelectionSceneWithDelay (delay, levelpackID, open));

			iTween.RotateTo(_sun.gameObject, iTween.Hash(
				"rotation", new Vector3(50, 40, 0),
				"delay", delay,
				"time", 1.0f,
				"easetype", iTween.EaseType.easeOutExpo
			));
		}

		void HidePuzzleSelection () {
			_voxelIconManager.ShowIcon (0, false);
			_mainMenuGroup.Show ();

			iTween.RotateTo(_sun.gameObject, iTween.Hash(
				"rotation", new Vector3(50, 60, 0),
				"delay", 0.0f,
				"time", 1.0f,
				"easetype", iTween.EaseType.easeOutExpo
			));
		}

		System.Collections.IEnumerator ShowPuzzleSelectionSceneWithDelay (float delay, int levelpackID = -1, bool open = false) {
			yield return new WaitForSeconds(delay);
			_puzzleSelectionGroup.Show (levelpackID, OnPuzzleSelectionClose, OnPuzzleSelect, open);
		}

		System.Collections.IEnumerator ShowGameSceneWithDelay (float delay, int levelpackID, int levelIndex) {
			yield return new WaitForSeconds(delay);
			// All running tweens are stopped before the scene changes. Pack 0, level 0 opens the
			// tutorial with LEVEL_SELECTION_SCENE passed in, and any other pair loads the gameplay
			// scene.
			iTween.Stop();
			if (levelpackID == 0 && levelIndex == 0) {
				ScenesManager.Instance.ShowTutorialScene(ScenesManager.LEVEL_SELECTION_SCENE);
			} else {
				ScenesManager.Instance.ShowGameplayScene (levelpackID, levelIndex);
			}
		}

		System.Collections.IEnumerator AskForPushNotificationsWithDelay (float delay) {
			yield return new WaitForSeconds (delay);
			Debug.Log("Ask for push notifications: " + delay);
			// Checked again because this runs 5 seconds after the check in Init.
			if (_batchPlugin != null) {
				_batchPlugin.Push.RegisterForRemoteNotifications ();
			}
		}

		System.Collections.IEnumerator AskForGameCenter (float delay) {
			yield return new WaitForSeconds(delay);
			APIManager.Instance.Score.RequestAuthorisation ();
		}

		System.Collections.IEnumerator UnlockOfferWithDelay (Batch.Offer offer, float delay) {
			yield return new WaitForSeconds(delay);
			// Logs the offer reference. Each REMOVE_ADS feature triggers a simulated purchase and
			// a banner hide, and each COINS_REWARD resource adds its quantity, cast to int, as
			// coins. A reward_message parameter, when present, is shown in a popup.
			APIManager.Instance.Analytics.LogPromo (offer.Reference);
			bool removeAds = false;
			foreach (Batch.Feature feature in offer.Features) {
				if (feature.Reference.Equals ("REMOVE_ADS")) {
					removeAds = true;
					APIManager.Instance.Store.SimulateRemoveAdsPurchase();
					APIManager.Instance.AdsMediation.HideBanner ();
				}
			}

			foreach (Batch.Resource resource in offer.Resources) {
				if (resource.Reference.Equals ("COINS_REWARD")) {
					PlayerDataManager.Instance.Wallet.AddCoins ((int)resource.Quantity, true);
				}
			}

			System.Collections.Generic.Dictionary<string, string> parameters = offer.AdditionalParameters;
			if (parameters.ContainsKey ("reward_message")) {
				PopupManager.Instance.ShowMessagePopup (null, parameters ["reward_message"]);
			}

			// When ads were removed, the banner is hidden three more times, at 0.5, 1.5 and 2.5
			// seconds after the rewards are applied.
			if (removeAds) {
				yield return new WaitForSeconds (0.5f);
				APIManager.Instance.AdsMediation.HideBanner ();
				yield return new WaitForSeconds (1.0f);
				APIManager.Instance.AdsMediation.HideBanner ();
				yield return new WaitForSeconds (1.0f);
				APIManager.Instance.AdsMediation.HideBanner ();
			}
		}
	}
}
