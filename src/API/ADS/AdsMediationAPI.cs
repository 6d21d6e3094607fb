using System;
using Heyzap;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.API.ADS
{
	/// <summary>
	/// The ads of the ad network: bootup and cross-promo ads, banners and the interstitial shown
	/// between levels.
	/// </summary>
	public class AdsMediationAPI : ServiceAPI
	{
		public event Action InterstitialClosed;

		public AdsMediationAPI()
		{
			HZInterstitialAd.DisplayListener = OnInterstitialDisplay;
		}

		public void Init()
		{
			if (Uses(APIs.HeyZap))
			{
				HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID");
			}
		}

		public void ShowBootup()
		{
			if (AdsOn)
			{
				PlayerDataManager.Instance.Data.RegisterBootupAdDate();
				HZInterstitialAd.Show("bootup");
			}
		}

		public void ShowCrossPromo()
		{
			if (AdsOn)
			{
				HZInterstitialAd.Show("cross_promo");
			}
		}

		public void HideBanner()
		{
			if (Uses(APIs.HeyZap))
			{
				HZBannerAd.Hide();
			}
		}

		/// <summary>
		/// Due once the levels completed since the last one reach the interval; the first one
		/// waits for the offset as well.
		/// </summary>
		public bool ShouldDisplayBetweenLevelAd()
		{
			return AdsOn && PlayerDataManager.Instance.Data.InterstitialsEvents >= GlobalSettings.Instance.InterstitialsLevelsInterval;
		}

		public void ShowBetweenLevelAd()
		{
			PlayerData data = PlayerDataManager.Instance.Data;
			data.ResetIntersititalsEvents();
			data.InterstitialsCounter++;
			PlayerDataManager.Instance.Save();
			HZInterstitialAd.Show("between_levels");
		}

		private bool AdsOn
		{
			get { return Uses(APIs.HeyZap) && GlobalSettings.Instance.AdsEnabled && PlayerDataManager.Instance.AdsEnabled; }
		}

		private void OnInterstitialDisplay(string state, string tag)
		{
			if (state == "hide" && InterstitialClosed != null)
			{
				InterstitialClosed();
			}
		}
	}
}
