using System;
using UnityEngine.Purchasing;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.UserInterface.Popups;

namespace Tortavel.Kubiko.API.Services
{
	/// <summary>
	/// The coins shop and its purchases through the store's billing.
	/// </summary>
	public class StoreAPI : ServiceAPI
	{
		public event Action OnDisableAds;

		public void ShowCoinsShop(LogScreens screen, LogButtons button)
		{
			APIManager.Instance.Analytics.LogScreen(screen);
			PopupManager.Instance.ShowCoinsShopPopup();
		}

		public void ShowNotEnoughCoinsPopup()
		{
			PopupManager.Instance.ShowNotEnoughCoinsPopup(() => ShowCoinsShop(LogScreens.Game, LogButtons.NotEnoughCoins), null);
		}

		/// <summary>
		/// Asks the store's billing for the pack; only a paid purchase adds its coins.
		/// </summary>
		public bool Purchase(StoreItemType item)
		{
			bool paid = (Uses(APIs.UnityIAPs) || Uses(APIs.AppleStoreKit)) && Billing.Purchase(item.ToString());
			if (paid)
			{
				PlayerDataManager.Instance.Wallet.AddCoins(GameDataManager.Instance.GetCoinsForPurchase(item), true);
			}
			return paid;
		}

		public void SimulateRemoveAdsPurchase()
		{
			PlayerDataManager.Instance.Data.DisableAds();
			PlayerDataManager.Instance.Save();
			if (OnDisableAds != null)
			{
				OnDisableAds();
			}
		}
	}
}
