/*
 * Holds app-wide configuration as a lazily created singleton: starting coins and rewards, feature
 * flags, store and contact links, version data, and which back-end services each platform uses.
 * The constructor fills in shared defaults, runs SetupDefaultBuild, and then runs one platform
 * routine chosen by _build. That routine overrides flags and URLs and registers services with
 * APIManager and RateMeController. So the first read of Instance also configures those two
 * singletons and starts crash reporting. After that, values are read through getters, and a few
 * economy values and the graphics quality can be changed through setters.
 */
using System;
using UnityEngine;
using UnityEngine.CrashLog;
using Tortavel.Kubiko.Data;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Settings
{
    public class GlobalSettings
    {
        private int _startCoinsBalance;
        private bool _IAPEnabled = false;
        private bool _giftAppEnabled = false;
        private bool _adsEnabled = false;
        private bool _useAPIForMoreGames = false;
		private int _interstitialsLevelsInterval;
        private SharingReward _rewardForSharingTheGame;
        private SharingReward _rewardForSharingTheLevel;
		private bool _developmentBuild = false;
        private bool _graphicsQualityHigh = true;
		private float _delayBeforeHintSuggestionIsDisplayed;

        private ContactLink _contactLink;
        private ContactLink _supportLink;
        private string _storeURL;
		private string _shareURL;
		private string _shareURLShort;
        private string _gameSiteURL;
        private string _logoURL;
        private string _moreGamesURL;
        private string _twitterURL;
        private string _facebookURL;
        private int _coinsRewardForRating;
		private bool _demoBuild = false;
		private int _coinsRewardForVideo;

        /// <summary>
        /// These keep their initializer values unless a setter is called, because neither the
        /// constructor nor any platform routine assigns them.
        /// </summary>
        private float _supersonicChance = 0.5f;
        private int _hintPrice = 10;

        private int _smallCoinsPack = 300;
        private int _mediumCoinsPack = 1000;
        private int _bigCoinsPack = 10000;

        private BuildType _build;
        private GameDataSourceType _gameDataSource;
        private PlayerDataSourceType _playerDataSource;
        private string _version;
        private int _buildNumber;
        private string _saveGameFilename;

        /// <summary>
        /// These are static and not readonly, so they are shared by every instance and any code can
        /// reassign them.
        /// </summary>
        public static int MORE_GAMES_ID = 999;
		public static int MORE_LEVELS_ID = 998;

        private APISettings _apiSettings;

        public GlobalSettings()
        {
            _startCoinsBalance = 50;
			_coinsRewardForRating = 100;
			_coinsRewardForVideo = 20;
            _graphicsQualityHigh = true;

            _rewardForSharingTheGame.Currency = SocialSharingReward.None;
            _rewardForSharingTheGame.Amount = 30;
            _rewardForSharingTheLevel.Currency = SocialSharingReward.None;
            _rewardForSharingTheLevel.Amount = 2;

            _IAPEnabled = true;
            _giftAppEnabled = true;
            _adsEnabled = false;
            _useAPIForMoreGames = false;
			_interstitialsLevelsInterval = 1;
			_delayBeforeHintSuggestionIsDisplayed = 35f;

            _contactLink.type = ContactLinkType.Email;
            _contactLink.link = "support@puzzlestudio.example";
            _supportLink.type = ContactLinkType.Email;
            _supportLink.link = "support@puzzlestudio.example";

            _gameSiteURL = "http://www.puzzlegame.example";
            _storeURL = "https://itunes.apple.com/app/kubiko/id1008362582";
			_shareURL = "https://itunes.apple.com/app/kubiko/id1008362582";
			_shareURLShort = "http://bit.ly/kubikoapp";

            _logoURL = "http://www.puzzlegame.example/icons/icon_big.png";
            _moreGamesURL = "http://itunes.apple.com/app/blueprint-3d/id456244246";
            _twitterURL = "http://www.puzzlegame.example/twitter";
            _facebookURL = "http://www.puzzlegame.example/facebook";

            _developmentBuild = false;

			_demoBuild = false;

            // _apiSettings must exist before SetupDefaultBuild runs, because that method passes
            // the save file name into it. Creating it after that call would fail on a null
            // reference.
            _apiSettings = new APISettings();

			// A demo build starts with a far larger coin balance. The platform routines also use
			// _demoBuild to turn ads off on iOS and to raise the rate prompt's events delay.
			if(_demoBuild)
			{
				_startCoinsBalance = 90000;
			}

			// The target platform is fixed here. It selects which Setup routine runs below and
			// which label crash reporting receives.
			_build = BuildType.GooglePlay;
            // This runs before the platform routine so that the shared values are already in
            // place. The platform routine can then override some of them, such as the events
            // delay.
            SetupDefaultBuild();

			// Generic and any build type without its own case keep this label.
			string buildType = "Unity Editor";

			switch (_build) 
			{
				case BuildType.GooglePlay:
					buildType = "Google Play";
				SetupGooglePlayBuild();
					break;
                case BuildType.iOSAppStoreFree:
                    buildType = "iOS";
                SetupIOSAppStoreFreeBuild();
                    break;
                case BuildType.Generic:
				default:
                    SetupGenericBuild();
                    break;
            }

			// This call must follow SetupDefaultBuild, because FullVersion reads the version and
			// build number that method sets.
			CrashReporting.Init("YOUR_CRASH_REPORTING_PROJECT_ID", FullVersion, buildType);
		}

        public void Init()
        {
            
        }

        /// <summary>
        /// Sets the data source types, version, build number and save file name, and hands the same
        /// file name to APISettings. The rate prompt gets an events delay of 4 and a display delay
        /// of one day. Platform routines may later replace the events delay, but none of them
        /// touches the display delay.
        /// </summary>
        private void SetupDefaultBuild()
        {
            _gameDataSource = GameDataSourceType.SQLite;
            _playerDataSource = PlayerDataSourceType.SERIALIZED_FILE;
            _version = "1.2.2";
            _buildNumber = 545;
            _saveGameFilename = "kubiko_100a.kub";
		    _apiSettings.SetiCloudFilename(_saveGameFilename);
			RateMeController.Instance.SetEventsDelay(4);
			RateMeController.Instance.SetDisplayDelay(TimeSpan.FromDays(1));
        }

        /// <summary>
        /// Runs for BuildType.Generic and for any value without its own case. It leaves the
        /// constructor's flags as they are, so IAP and gifting stay on and ads stay off. It
        /// registers social, store, score, sync and analytics services but no ads mediation
        /// service, and it does not change the events delay of 4.
        /// </summary>
        private void SetupGenericBuild()
        {

            _apiSettings.SetTwitter(
                "none",
                "none");
			
			APIManager.Instance.Social.UseAPI(MultipleAPIUseMode.Select,
			                                                   APIs.Facebook,
			                                                   APIs.Twitter,
			                                                   APIs.Email);
			APIManager.Instance.Store.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                   APIs.Generic,
			                                                   APIs.AppleStoreKit);
			APIManager.Instance.Score.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                   APIs.AppleGameCenter);
			APIManager.Instance.Sync.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                  APIs.AppleGameCenter);
			APIManager.Instance.Analytics.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                      APIs.AppleGameCenter);
			
			RateMeController.Instance.SetRateURL(_storeURL);
        }

        /// <summary>
        /// Turns on IAP and gifting, and turns ads on unless this is a demo build. It re-sets the
        /// store and more-games URLs to the same values the constructor uses. Sync goes through
        /// iCloud here rather than Game Center, and an ads mediation service is added. A demo build
        /// raises the rate prompt's events delay from 4 to 100.
        /// </summary>
        private void SetupIOSAppStoreFreeBuild()
        {
			_IAPEnabled = true;      		
			_giftAppEnabled = true;      		
			_adsEnabled = _demoBuild ? false : true;      		
			_useAPIForMoreGames = true;

			_storeURL = "https://itunes.apple.com/app/kubiko/id1008362582";
			_moreGamesURL = "http://itunes.apple.com/app/blueprint-3d/id456244246";
      
			APIManager.Instance.Social.UseAPI(MultipleAPIUseMode.Select,
			                                                   APIs.Email);
			APIManager.Instance.Store.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                   APIs.AppleStoreKit);
			APIManager.Instance.Score.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                   APIs.AppleGameCenter);
			APIManager.Instance.Sync.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                  APIs.AppleICloud);
			APIManager.Instance.Analytics.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                      APIs.UnityAnalytics);
			APIManager.Instance.AdsMediation.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                      APIs.HeyZap);
			
			RateMeController.Instance.SetRateURL(_storeURL);
			RateMeController.Instance.SetEventsDelay(_demoBuild ? 100 : 4);
        }

		/// <summary>
		/// The only platform routine that lowers graphics quality. It turns gifting off and turns
		/// ads on whatever the demo flag says. It points the store, more-games and share URLs at
		/// the Play Store, while ShareURLShort keeps the constructor's value. The rate URL is set
		/// after _storeURL is replaced, so the prompt opens the Play Store page.
		/// </summary>
		private void SetupGooglePlayBuild()
		{
			_graphicsQualityHigh = false;
			_IAPEnabled = true;      		
			_giftAppEnabled = false;      		
			_adsEnabled = true;      		
			_useAPIForMoreGames = true;

			_storeURL = "https://play.google.com/store/apps/details?id=com.tortavel.kubiko";
			_moreGamesURL = "https://play.google.com/store/apps/developer?id=Sample+Developer";
			_shareURL = "https://play.google.com/store/apps/details?id=com.tortavel.kubiko";

			APIManager.Instance.Social.UseAPI(MultipleAPIUseMode.Select,
			                                                   APIs.Email);
			APIManager.Instance.Store.UseAPI(MultipleAPIUseMode.Select,
				                                              APIs.UnityIAPs);
			APIManager.Instance.Score.UseAPI(MultipleAPIUseMode.OnlyFirst,
				                                              APIs.GoogleGameServices);
			APIManager.Instance.Sync.UseAPI(MultipleAPIUseMode.Select,
				                                             APIs.GoogleGameServices);
			APIManager.Instance.Analytics.UseAPI(MultipleAPIUseMode.OnlyFirst,
			                                                      APIs.UnityAnalytics);
			APIManager.Instance.AdsMediation.UseAPI(MultipleAPIUseMode.OnlyFirst,
				                                                     APIs.HeyZap);
		      
			RateMeController.Instance.SetRateURL(_storeURL);
			RateMeController.Instance.SetEventsDelay(_demoBuild ? 100 : 4);
		}

		/// <summary>
		/// Sets coin per video ad.
		/// </summary>
		/// <param name="coins">Reward.</param>

		public void SetCoinsRewardForVideoAd(int coins)
		{
			_coinsRewardForVideo = coins;
		}

		/// <summary>
		/// Like the other setters below, this stores the value as given, with no range check; the
		/// matching getter returns it from then on.
		/// </summary>
		public void SetCoinsRewardForRating(int coins)
		{
			_coinsRewardForRating = coins;
		}

		public void SetSmallCoinsPack(int coins)
		{
			_smallCoinsPack = coins;
		}

		public void SetMediumCoinsPack(int coins)
		{
			_mediumCoinsPack = coins;
		}

		public void SetBigCoinsPack(int coins)
		{
			_bigCoinsPack = coins;
		}

		/// <summary>
		/// The default is 0.5. Any float is accepted, including values outside 0 to 1.
		/// </summary>
		public void SetSupersonicChance(float chance)
		{
			_supersonicChance = chance;
		}

		public void SetHintPrice(int price)
		{
			_hintPrice = price;
		}

        public GameDataSourceType GameDataSource
        {
            get { return _gameDataSource; }
        }

        public PlayerDataSourceType PlayerDataSource
        {
            get { return _playerDataSource; }
        }

        public string FullVersion
        {
            // Concatenates the parts, so version 1.2.2 with build 545 gives "v1.2.2 (545)".
            get { return "v" + _version + " (" + _buildNumber + ")"; }
        }

        public string GameVersion
        {
            get { return _version; }
        }

        public int BuildNumber
        {
            get { return _buildNumber; }
        }

        public string BuildNumberString
        {
            get { return BuildNumber.ToString(); }
        }

        public string SaveGameFilename
        {
            // Set once in SetupDefaultBuild. The same name was handed to APISettings, so local and
            // cloud saves share it.
            get { return _saveGameFilename; }
        }

        public bool DevelopmentBuild
        {
            get { return _developmentBuild; }
        }

        public BuildType BuildType
        {
            get { return _build; }
        }

		public float DelayBeforeHintSuggestionIsDisplayed
		{
			get { return _delayBeforeHintSuggestionIsDisplayed; }
		}

        public APISettings API
        {
            get { return _apiSettings; }
        }

        public SharingReward RewardForSharingTheGame
        {
            get { return _rewardForSharingTheGame; }
        }

        public SharingReward RewardForSharingTheLevel
        {
            get { return _rewardForSharingTheLevel; }
        }

        public int StartCoinsBalance
        {
            get { return _startCoinsBalance; }
        }

        public ContactLink ContactsLink
        {
            get { return _contactLink; }
        }

        public ContactLink SupportLink
        {
            get { return _supportLink; }
        }

        public string GameSiteURL
        {
            get { return _gameSiteURL; }
        }

        public string StoreURL
        {
            get { return _storeURL; }
        }

		public string ShareURL
		{
			get { return _shareURL; }
		}

		public string ShareURLShort
		{
			get { return _shareURLShort; }
		}

        public string LogoURL
        {
            get { return _logoURL; }
        }

        public string MoreGamesURL
        {
            get { return _moreGamesURL; }
        }

        public string TwitterURL
        {
            get { return _twitterURL; }
        }

        public string FacebookURL
        {
            get { return _facebookURL; }
        }

        public bool IAPEnabled
        {
            get { return _IAPEnabled; }
        }

        public bool GiftAppEnabled
        {
            get { return _giftAppEnabled; }
        }

        public bool AdsEnabled
        {
            get { return _adsEnabled; }
        }

        /// <summary>
        /// The constructor sets this to 1, and no platform routine or setter changes it.
        /// </summary>
        public int InterstitialsLevelsInterval
        {
            get { return _interstitialsLevelsInterval; }
        }

        public bool UseAPIForMoreGames
        {
            get { return _useAPIForMoreGames; }
        }

        public int CoinsRewardForRating
        {
            get { return _coinsRewardForRating; }
        }

        public int CoinsRewardForVideoAd
        {
            get { return _coinsRewardForVideo; }
        }

		/// <summary>
		/// Returns a constant 2 rather than a field, so it never varies by build and cannot be set.
		/// </summary>
		public int InterstitialsOffset
		{
			get { return 2; }
		}

		public float SupersonicChance
		{
			get { return _supersonicChance; }
		}

		public int HintPrice
		{
			get { return _hintPrice; }
		}

		public int SmallCoinsPack
		{
			get { return _smallCoinsPack; }
		}

		public int MediumCoinsPack
		{
			get { return _mediumCoinsPack; }
		}

		public int BigCoinsPack
		{
			get { return _bigCoinsPack; }
		}

        /// <summary>
        /// True by default. Only the Google Play routine sets it to false, and SetGraphicsQuality
        /// can change it at any time afterwards.
        /// </summary>
        public bool GraphicsQualityHigh
        {
            get { return _graphicsQualityHigh; }
        }

        public void SetGraphicsQuality(bool high)
        {
            _graphicsQualityHigh = high;
        }

        private static GlobalSettings instance;

        /// <summary>
        /// The first read constructs the object, which also configures APIManager and
        /// RateMeController and starts crash reporting. Every later read returns that same object.
        /// </summary>
        public static GlobalSettings Instance
        {
            get
            {
                if (instance == null)
                    instance = new GlobalSettings();
                return instance;
            }
        }

    }
}
