/*
 * Credits screen. Show stores a close callback and writes the full version into its label, and
 * Hide runs that callback before the base hide. The buttons open contact, social and external
 * links, and five taps on the name button open the ad mediation test suite.
 */
using Tortavel.ToolKit.UserInterface;
using System;
using Tortavel.Kubiko.Settings;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.UserInterface.Home.Groups
{
	public class UICreditsGroup : UIElementsGroup
	{
		#region SERIALIZED VARIABLES

		[UnityEngine.SerializeField]
		private UILabel _versionLabel;
	
		#endregion
		
		#region PRIVATE VARIABLES

		private Action _closeHandler;

		private int _myNameClicksCounter;

		#endregion

		#region PUBLIC METHDOS

		public float Show(Action CloseHandler)
		{
			_closeHandler = CloseHandler;

			_versionLabel.text = GlobalSettings.Instance.FullVersion;
			
			return Show();
		}
		
		public override float Hide()
		{
			if (_closeHandler != null)
			{
				_closeHandler();
			}

			// Cleared so that a second Hide without a new Show does not run the callback again.
			_closeHandler = null;
			
			return base.Hide();
		}
		
		public void OnBackButtonClick()
		{
			Hide();
		}
		
		public void OnContactButtonClick()
		{
			OpenLink(GlobalSettings.Instance.ContactsLink);
		}

		public void OnFacebookButtonClick()
		{
			ExternalLinksManager.Open(GlobalSettings.Instance.FacebookURL, true);
		}
		
		public void OnTwitterButtonClick()
		{
			ExternalLinksManager.Open(GlobalSettings.Instance.TwitterURL, true);
		}

		public void OnMyNameButtonClick()
		{
			_myNameClicksCounter++;

			// The counter resets after each trigger, so the suite opens on every fifth tap.
			if (_myNameClicksCounter >= 5)
			{
				UnityEngine.Debug.Log("Show HeyZap mediation test suite");
				
				Heyzap.HeyzapAds.ShowMediationTestSuite();
				
				_myNameClicksCounter = 0;
			}
		}
		
		#endregion
		
		#region PRIVATE METHODS

		private void OpenLink(ContactLink link)
		{
			// Email links open the Android email composer and web links go to the external link
			// opener; other link types do nothing.
			switch (link.type)
			{
				case ContactLinkType.Email:
					
					if (GlobalSettings.Instance.DevelopmentBuild)
					{
						ZedLogger.Log("Opening email composer for address: " + link.link, LoggerContext.General);
					}
				
					EtceteraAndroid.showEmailComposer(link.link, "Kubiko", "", true);
					
					break;
				
				case ContactLinkType.Web:
				
					if (GlobalSettings.Instance.DevelopmentBuild)
					{
						ZedLogger.Log("Opening web page: " + link.link, LoggerContext.General);
					}
					
					ExternalLinksManager.Open(link.link, true);
					break;
			}
		}

		#endregion
	}
}
