using Tortavel.ToolKit;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	public class PopupRateMe : Popup
	{
		public void OnRateButtonClick()
		{
			SimpleSingleton<RateMeController>.Instance.Rate();
			Hide();
		}

		public void OnNeverButtonClick()
		{
			SimpleSingleton<RateMeController>.Instance.Never();
			Hide();
		}

		public void OnLaterButtonClick()
		{
			Hide();
		}
	}
}
