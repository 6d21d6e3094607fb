/*
 * Opens the platform's saved-games picker and writes the cloud save, each only when Google game
 * services or Apple iCloud is in use; Sync also needs the player's data-sync switch on.
 */
using UnityEngine.SocialPlatforms;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.API.Services
{
	/// <summary>
	/// Cloud saves of the player's progress.
	/// </summary>
	public class SyncAPI : ServiceAPI
	{
		public void DisplayUI()
		{
			if (Uses(APIs.GoogleGameServices) || Uses(APIs.AppleICloud))
			{
				SavedGames.ShowSelectUI();
			}
		}

		public void Sync()
		{
			if (PlayerDataManager.Instance.Data.UseDataSync && (Uses(APIs.GoogleGameServices) || Uses(APIs.AppleICloud)))
			{
				SavedGames.Save(GlobalSettings.Instance.API.ICloudFilename);
			}
		}
	}
}
