using System;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.UserInterface.Popups;

namespace Tortavel.Kubiko.API
{
	/// <summary>
	/// Asks the player to rate the game: after enough completed levels, no sooner than the display
	/// delay after the last time, and never again once rated or declined.
	/// </summary>
	public class RateMeController : SimpleSingleton<RateMeController>
	{
		private int _eventsDelay;
		private TimeSpan _displayDelay;
		private string _rateURL;

		public void SetEventsDelay(int events)
		{
			_eventsDelay = events;
		}

		public void SetDisplayDelay(TimeSpan delay)
		{
			_displayDelay = delay;
		}

		public void SetRateURL(string url)
		{
			_rateURL = url;
		}

		public bool ShouldDisplayPopup()
		{
			PlayerData data = PlayerDataManager.Instance.Data;
			return data.DisplayRateMePopup
				&& data.RateMeEventsCounter >= _eventsDelay
				&& DateTime.UtcNow - data.RateMeDisplayDate >= _displayDelay;
		}

		public PopupRateMe DisplayPopup(LogScreens screen)
		{
			PlayerData data = PlayerDataManager.Instance.Data;
			data.RegisterRateMeDate();
			data.ResetRateMeEventsCounter();
			PlayerDataManager.Instance.Save();
			return PopupManager.Instance.ShowRateMePopup(screen);
		}

		/// <summary>
		/// Opens the store page; the first rating is rewarded with coins.
		/// </summary>
		public void Rate()
		{
			ExternalLinksManager.Open(_rateURL, true);
			PlayerData data = PlayerDataManager.Instance.Data;
			data.DontDisplayRateMePopup();
			if (!data.RewardedForRating)
			{
				data.RewardForRating();
				data.wallet.AddCoins(GlobalSettings.Instance.CoinsRewardForRating, false);
			}
			PlayerDataManager.Instance.Save();
		}

		public void Never()
		{
			PlayerDataManager.Instance.Data.DontDisplayRateMePopup();
			PlayerDataManager.Instance.Save();
		}
	}
}
