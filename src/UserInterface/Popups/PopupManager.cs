/*
 * Builds every popup at run time from an empty GameObject. Create adds the popup component under
 * this manager, runs Init, subscribes OnPopupClosed and adds a Header label, and each Show method
 * then adds its UILabel children, sets handlers and calls Show. Header and text arguments are
 * localisation keys looked up on the Popups page, except the message of ShowMessagePopup, which is
 * shown as given. Coin amounts are put into the POPUP_COINS text with string.Format. A popup's
 * GameObject is destroyed when it raises Closed, so each call builds a fresh one.
 */
using System;
using UnityEngine;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data.GameData;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	/// <summary>
	/// Builds and shows the popups of a scene; each popup goes when it closes.
	/// </summary>
	public class PopupManager : MonoBehaviour
	{
		public static PopupManager Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Only the registered manager clears Instance, so when an older manager is destroyed
			// after a newer one woke, the newer one stays.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		#region Confirm popups

		public PopupConfirm ShowPopupHintUseConfirm(Action ConfirmHandler, Action CancelHandler, string header, int price, int balance)
		{
			// Passing null text means no Text label is added, so the Price and Balance labels
			// below carry the content.
			PopupConfirm popup = ShowConfirm(ConfirmHandler, CancelHandler, header, null);
			AddLabel(popup, "Price", string.Format(Text("POPUP_COINS"), price));
			AddLabel(popup, "Balance", string.Format(Text("POPUP_COINS"), balance));
			return popup;
		}

		public PopupConfirm ShowNotEnoughCoinsPopup(Action ConfirmHandler, Action CancelHandler)
		{
			return ShowConfirm(ConfirmHandler, CancelHandler, "POPUP_NOT_ENOUGH_COINS_HEADER", "POPUP_NOT_ENOUGH_COINS_TEXT");
		}

		public PopupConfirm ShowResetGameConfirmPopup(Action ConfirmHandler, Action CancelHandler)
		{
			return ShowConfirm(ConfirmHandler, CancelHandler, "POPUP_RESET_GAME_HEADER", "POPUP_RESET_GAME_TEXT");
		}

		public PopupConfirm ShowLevelQuitConfirmPopup(Action ConfirmHandler, Action CancelHandler)
		{
			return ShowConfirm(ConfirmHandler, CancelHandler, "POPUP_LEVEL_QUIT_HEADER", "POPUP_LEVEL_QUIT_TEXT");
		}

		public PopupConfirm ShowRestartConfirmPopup(Action ConfirmHandler, Action CancelHandler)
		{
			return ShowConfirm(ConfirmHandler, CancelHandler, "POPUP_RESTART_HEADER", "POPUP_RESTART_TEXT");
		}

		public PopupConfirm ShowUseICloudPopup(Action ConfirmHandler, Action CancelHandler)
		{
			return ShowConfirm(ConfirmHandler, CancelHandler, "POPUP_USE_ICLOUD_HEADER", "POPUP_USE_ICLOUD_TEXT");
		}

		/// <summary>
		/// A message with a single button, which calls the close handler.
		/// </summary>
		public PopupConfirm ShowMessagePopup(Action CloseHandler, string message)
		{
			PopupConfirm popup = Create<PopupConfirm>(null);
			// No cancel handler is set, so a cancel click only closes the popup, because
			// PopupConfirm.Close skips a null handler.
			popup.Setup(CloseHandler, null);
			AddLabel(popup, "Text", message);
			popup.Show();
			return popup;
		}

		#endregion

		/// <summary>
		/// Stays until the caller hides it.
		/// </summary>
		public Popup ShowProcessingPopup()
		{
			Popup popup = Create<Popup>("POPUP_PROCESSING");
			popup.Show();
			return popup;
		}

		public PopupRateMe ShowRateMePopup(LogScreens screen)
		{
			APIManager.Instance.Analytics.LogScreen(screen);
			PopupRateMe popup = Create<PopupRateMe>("POPUP_RATE_ME_HEADER");
			AddLabel(popup, "Text", Text("POPUP_RATE_ME_TEXT"));
			popup.Show();
			return popup;
		}

		public PopupCoinsShop ShowCoinsShopPopup()
		{
			PopupCoinsShop popup = Create<PopupCoinsShop>("POPUP_COINS_SHOP_HEADER");
			// Adds one label per StoreItemType value, named after that value (CoinsPackSmall, for
			// example), showing the coins GameDataManager gives for buying it.
			foreach (StoreItemType item in Enum.GetValues(typeof(StoreItemType)))
			{
				AddLabel(popup, item.ToString(), string.Format(Text("POPUP_COINS"), GameDataManager.Instance.GetCoinsForPurchase(item)));
			}
			popup.Show();
			return popup;
		}

		private PopupConfirm ShowConfirm(Action ConfirmHandler, Action CancelHandler, string header, string text)
		{
			PopupConfirm popup = Create<PopupConfirm>(header);
			popup.Setup(ConfirmHandler, CancelHandler);
			if (text != null)
			{
				AddLabel(popup, "Text", Text(text));
			}
			popup.Show();
			return popup;
		}

		private T Create<T>(string header) where T : Popup
		{
			GameObject popupObject = new GameObject(typeof(T).Name);
			// Each popup is parented under this manager, so popups are destroyed along with its
			// GameObject.
			popupObject.transform.parent = transform;
			T popup = popupObject.AddComponent<T>();
			popup.Init();
			// OnPopupClosed destroys the popup once it closes, so every Show method builds a new
			// one instead of reusing one.
			popup.Closed += OnPopupClosed;
			if (header != null)
			{
				AddLabel(popup, "Header", Text(header));
			}
			return popup;
		}

		private void AddLabel(Popup popup, string name, string text)
		{
			GameObject labelObject = new GameObject(name);
			labelObject.transform.parent = popup.transform;
			labelObject.AddComponent<UILabel>().text = text;
		}

		private void OnPopupClosed(UIElementsGroup popup)
		{
			// Destroys the whole popup along with its labels, so a reference kept from a Show
			// method ends up pointing to a destroyed object.
			Destroy(popup.gameObject);
		}

		private static string Text(string key)
		{
			return LocalisationManager.Instance.Get(key, LocalisationPages.Popups);
		}
	}
}
