/*
 * Handlers for the coins shop popup's buttons. Each pack button starts a store purchase of its
 * item through APIManager and leaves the popup open, and the close button just calls Hide.
 */
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	/// <summary>
	/// The three coin packs for sale.
	/// </summary>
	public class PopupCoinsShop : Popup
	{
		public void OnSmallPackButtonClick()
		{
			APIManager.Instance.Store.Purchase(StoreItemType.CoinsPackSmall);
		}

		public void OnMediumPackButtonClick()
		{
			APIManager.Instance.Store.Purchase(StoreItemType.CoinsPackMedium);
		}

		public void OnBigPackButtonClick()
		{
			APIManager.Instance.Store.Purchase(StoreItemType.CoinsPackBig);
		}

		public void OnCloseButtonClick()
		{
			Hide();
		}
	}
}
