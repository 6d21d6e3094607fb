/*
 * Rate and Never report the player's choice to RateMeController before hiding the popup, while
 * Later only hides it.
 */
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	public class PopupRateMe : Popup
	{
		public void OnRateButtonClick()
		{
			RateMeController.Instance.Rate();
			Hide();
		}

		public void OnNeverButtonClick()
		{
			RateMeController.Instance.Never();
			Hide();
		}

		public void OnLaterButtonClick()
		{
			Hide();
		}
	}
}
