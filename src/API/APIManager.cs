using System.Collections.Generic;
using Tortavel.ToolKit;
using Tortavel.Kubiko.API.ADS;
using Tortavel.Kubiko.API.Services;

namespace Tortavel.Kubiko.API
{
	public enum APIs
	{
		Generic,
		Email,
		Facebook,
		Twitter,
		AppleStoreKit,
		AppleGameCenter,
		AppleICloud,
		UnityAnalytics,
		UnityIAPs,
		GoogleGameServices,
		HeyZap
	}

	public enum MultipleAPIUseMode
	{
		/// <summary>Every API listed is used.</summary>
		Select,
		/// <summary>Only the first API listed is used.</summary>
		OnlyFirst
	}

	public enum LogScreens
	{
		Menu,
		Options,
		Credits,
		LevelSelection,
		Game
	}

	public enum LogButtons
	{
		CoinsShop,
		RemoveAds,
		NotEnoughCoins
	}

	public enum StoreItemType
	{
		CoinsPackSmall,
		CoinsPackMedium,
		CoinsPackBig
	}

	/// <summary>
	/// A service of the game that can be served by one or more platform APIs.
	/// </summary>
	public class ServiceAPI
	{
		private List<APIs> _apis = new List<APIs>();

		public void UseAPI(MultipleAPIUseMode mode, params APIs[] apis)
		{
			_apis.Clear();
			foreach (APIs api in apis)
			{
				_apis.Add(api);
				if (mode == MultipleAPIUseMode.OnlyFirst)
				{
					break;
				}
			}
		}

		protected bool Uses(APIs api)
		{
			return _apis.Contains(api);
		}
	}

	/// <summary>
	/// The game's services. Nothing here may read GlobalSettings while it is built: the settings
	/// build this object.
	/// </summary>
	public class APIManager : SimpleSingleton<APIManager>
	{
		public AnalyticsAPI Analytics = new AnalyticsAPI();
		public StoreAPI Store = new StoreAPI();
		public ScoreAPI Score = new ScoreAPI();
		public SyncAPI Sync = new SyncAPI();
		public AdsMediationAPI AdsMediation = new AdsMediationAPI();
		public ServiceAPI Social = new ServiceAPI();

		private bool _secondTierStarted;

		/// <summary>
		/// Starts the services that wait for the menu: the ad network.
		/// </summary>
		public void InitSecondTier()
		{
			if (!_secondTierStarted)
			{
				_secondTierStarted = true;
				AdsMediation.Init();
			}
		}
	}
}
