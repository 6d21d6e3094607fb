using System;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	/// <summary>
	/// A question with confirm and cancel buttons; without a cancel handler it is a message with
	/// one button.
	/// </summary>
	public class PopupConfirm : Popup
	{
		private Action _confirmHandler;
		private Action _cancelHandler;

		public void Setup(Action ConfirmHandler, Action CancelHandler)
		{
			_confirmHandler = ConfirmHandler;
			_cancelHandler = CancelHandler;
			_skippable = CancelHandler != null;
		}

		public void OnConfirmButtonClick()
		{
			Close(_confirmHandler);
		}

		public void OnCancelButtonClick()
		{
			Close(_cancelHandler);
		}

		public override bool HandleAndroidBackButton()
		{
			OnCancelButtonClick();
			return true;
		}

		protected override void ClearHandlers()
		{
			_confirmHandler = null;
			_cancelHandler = null;
		}

		/// <summary>
		/// The popup closes before the handler runs, so the handler may open another popup.
		/// </summary>
		private void Close(Action handler)
		{
			ClearHandlers();
			Hide();
			if (handler != null)
			{
				handler();
			}
		}
	}
}
