/*
 * Language-picker screen. Show stores a close callback and a language callback, and each language
 * button passes its code to SelectLanguage. Hide runs the close callback and then clears both
 * callbacks. After Hide, a language tap is still logged to analytics but no longer reaches the
 * callback.
 */
using Tortavel.ToolKit.UserInterface;
using System;
using Tortavel.ToolKit;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Home.Groups
{
	public class UILocalisationGroup : UIElementsGroup
	{
		#region PRIVATE VARIABLES

		private Action _closeHandler;

		private Action<LanguageCode> _changeLanguageHandler;
		
		#endregion

		#region PUBLIC METHDOS

		public float Show(Action CloseHandler, Action<LanguageCode> ChangeLanguageHandler)
		{
			_closeHandler = CloseHandler;

			_changeLanguageHandler = ChangeLanguageHandler;

			return Show();
		}
		
		/// <summary>
		/// The close callback runs before the base hide and is then cleared, so it fires at most
		/// once per Show.
		/// </summary>
		public override float Hide()
		{
			if (_closeHandler != null)
			{
				_closeHandler();
			}

			_closeHandler = null;

			_changeLanguageHandler = null;
			
			return base.Hide();
		}
		
		public void OnBackButtonClick()
		{
			Hide();
		}
		
		public void OnENButtonClick()
		{
			SelectLanguage(LanguageCode.EN);
		}
		
		public void OnDEButtonClick()
		{
			SelectLanguage(LanguageCode.DE);
		}
		
		public void OnFRButtonClick()
		{
			SelectLanguage(LanguageCode.FR);
		}
		
		public void OnESButtonClick()
		{
			SelectLanguage(LanguageCode.ES);
		}
		
		public void OnPTButtonClick()
		{
			SelectLanguage(LanguageCode.PT);
		}
		
		public void OnITButtonClick()
		{
			SelectLanguage(LanguageCode.IT);
		}
		
		public void OnRUButtonClick()
		{
			SelectLanguage(LanguageCode.RU);
		}
		
		public void OnZHButtonClick()
		{
			SelectLanguage(LanguageCode.ZH);
		}
		
		public void OnKOButtonClick()
		{
			SelectLanguage(LanguageCode.KO);
		}
		
		public void OnJAButtonClick()
		{
			SelectLanguage(LanguageCode.JA);
		}
		
		public void OnUKButtonClick()
		{
			SelectLanguage(LanguageCode.UK);
		}
		
		public void OnCSButtonClick()
		{
			SelectLanguage(LanguageCode.CS);
		}
		
		public void OnTRButtonClick()
		{
			SelectLanguage(LanguageCode.TR);
		}
		
		#endregion
	
		#region PRIVATE METHODS
		
		/// <summary>
		/// The callback runs first, then analytics receives the code's name in lower case, so
		/// LanguageCode.DE is logged as de.
		/// </summary>
		private void SelectLanguage(LanguageCode code)
		{
			if (_changeLanguageHandler != null)
			{
				_changeLanguageHandler(code);
			}
			
			APIManager.Instance.Analytics.LogLanguageChange(code.ToString().ToLower());
		}
		
		#endregion
	}
}
