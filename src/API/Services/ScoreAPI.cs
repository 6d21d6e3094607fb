/*
 * Signs in through Unity's Social API when Google Game Services or Game Center is among the chosen
 * APIs. The achievements and leaderboard lists show only once signed in; otherwise the call starts
 * sign-in and shows nothing.
 */
using UnityEngine;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.API.Services
{
	/// <summary>
	/// Sign-in, achievements and leaderboards of the platform's game service.
	/// </summary>
	public class ScoreAPI : ServiceAPI
	{
		public void RequestAuthorisation()
		{
			Login();
		}

		public void Login()
		{
			if (Uses(APIs.GoogleGameServices) || Uses(APIs.AppleGameCenter))
			{
				Social.localUser.Authenticate(success => Debug.Log("Signed in: " + success));
			}
		}

		public void DisplayAchievementsList()
		{
			if (LoggedIn)
			{
				Social.ShowAchievementsUI();
			}
			else
			{
				Login();
			}
		}

		public void DisplayLeaderboardsList()
		{
			if (LoggedIn)
			{
				Social.ShowLeaderboardUI();
			}
			else
			{
				Login();
			}
		}

		public bool LoggedIn
		{
			get { return Social.localUser.authenticated; }
		}
	}
}
