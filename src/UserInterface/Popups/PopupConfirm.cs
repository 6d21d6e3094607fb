using System;

namespace Tortavel.Kubiko.UserInterface.Popups
{
	/// <summary>
	/// A question with confirm and cancel buttons, or a message; either button closes it and then
	/// calls its handler.
	/// </summary>
	public class PopupConfirm : Popup
	{
		private Action _confirmHandler;
		private Action _cancelHandler;

		public void Setup(Action ConfirmHandler, Action CancelHandler)
		{
			_confirmHandler = ConfirmHandler;
			_cancelHandler = CancelHandler;
		}

		public void OnConfirmButtonClick()
		{
			Close(_confirmHandler);
		}

		public void OnCancelButtonClick()
		{
			Close(_cancelHandler);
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
