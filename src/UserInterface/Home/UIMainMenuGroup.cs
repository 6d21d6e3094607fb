/*
 * Main menu screen that adapts its icons to the build type and polls the sign-in state. Show logs
 * the screen, turns on the play button, picks the Google or default achievement, leaderboard and
 * sync icons, and lays out the sign-in buttons. Cycle refreshes that layout every two seconds, and
 * Hide turns the play button off. Only a Google Play build can count as signed in.
 */
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.UserInterface.Home
{
	public class UIMainMenuGroup : UIElementsGroup
	{
		#region SERIALIZED VARIABLES

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject _playButton;
	
		[UnityEngine.SerializeField]
		private UISprite _defaultAchievementIcon;
	
		[UnityEngine.SerializeField]
		private UISprite _googleAchievementsIcon;
		
		[UnityEngine.SerializeField]
		private UISprite _defaultLeaderboardIcon;
	
		[UnityEngine.SerializeField]
		private UISprite _googleLeaderboardIcon;
		
		[UnityEngine.SerializeField]
		private UISprite _defaultSyncIcon;
	
		[UnityEngine.SerializeField]
		private UISprite _googleSyncIcon;

		[UnityEngine.SerializeField]
		private UISprite _syncButton;

		[UnityEngine.SerializeField]
		private UnityEngine.Collider2D _syncButtonCollider;

		[UnityEngine.SerializeField]
		private UISprite _googlePlusSprite;

		[UnityEngine.SerializeField]
		private UnityEngine.Collider2D _googlePlusButtonCollider;
		
		#endregion
		
		#region PRIVATE VARIABLES
		
		/// <summary>
		/// Starts above the two-second limit so the first Cycle refreshes the sign-in buttons at
		/// once.
		/// </summary>
		private float _timeSinceGoogleCheck = 10.0f;
		private bool _loggedIn = true;
		
		#endregion
		
		#region PUBLIC METHODS

		public override void Cycle(float deltaTime)
		{
			base.Cycle(deltaTime);

			_timeSinceGoogleCheck += deltaTime;

			// Checked on each Cycle, and after a refresh the timer restarts at zero. With a
			// deltaTime of 0.5, the next refresh comes on the fifth call.
			if (_timeSinceGoogleCheck > 2.0f)
			{
				UpdateLoginButtons(LoggedInToGoogle, true);
				
				_timeSinceGoogleCheck = 0.0f;
			}
		}

		/// <summary>
		/// With visible true, a signed-in player sees the sync button and not the Google+ button; a
		/// signed-out player sees the reverse. With visible false, both are hidden.
		/// </summary>
		private void UpdateLoginButtons(bool loggedIn, bool visible)
		{
			_googlePlusSprite.enabled = !loggedIn && visible;
			_googlePlusButtonCollider.enabled = !loggedIn && visible;
			// The sync button is hidden by alpha rather than by disabling the sprite; its collider
			// is switched off separately.
			_syncButton.alpha = (!loggedIn || !visible) ? 0.0f : 1.0f;
			_syncButtonCollider.enabled = loggedIn && visible;
		}

		public override float Show()
		{
			APIManager.Instance.Analytics.LogScreen(LogScreens.Menu);
			
			NGUITools.SetActive(_playButton, true);
			
			// Each icon pair shows exactly one sprite: the Google one in a Google Play build, the
			// default one otherwise.
			bool googleBuild = GoogleBuild;
			
			_defaultAchievementIcon.enabled = !googleBuild;
			_googleAchievementsIcon.enabled = googleBuild;
			
			_defaultLeaderboardIcon.enabled = !googleBuild;
			_googleLeaderboardIcon.enabled = googleBuild;
			
			_defaultSyncIcon.enabled = !googleBuild;
			_googleSyncIcon.enabled = googleBuild;
			
			_googlePlusSprite.enabled = LoggedInToGoogle;
			_googlePlusButtonCollider.enabled = LoggedInToGoogle;
			
			// This overrides the Google+ state set just above with the layout of the real sign-in
			// state.
			UpdateLoginButtons(LoggedInToGoogle, true);
			
			return base.Show();
		}

		public override float Hide()
		{
			NGUITools.SetActive(_playButton, false);
			
			return base.Hide();
		}

		#endregion
		
		#region PROPERTIES

		private bool GoogleBuild
		{
			get
			{
				return GlobalSettings.Instance.BuildType == BuildType.GooglePlay;
			}
		}
		
		private bool LoggedInToGoogle
		{
			get
			{
				// Short-circuits on other builds, so the score service is asked only in a Google
				// Play build.
				return GoogleBuild && APIManager.Instance.Score.LoggedIn;
			}
		}

		#endregion
	}
}
