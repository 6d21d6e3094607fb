/*
 * Turns each game event into a named analytics event whose parameters come from name and value
 * pairs. The event goes out through Unity Analytics' CustomEvent only when UnityAnalytics is among
 * the APIs chosen with UseAPI. Every Log method passes its values to Send in that pair order.
 */
using System.Collections.Generic;
using Tortavel.Kubiko.API;

namespace Tortavel.Kubiko.API.Services
{
	/// <summary>
	/// Sends the game's events with their arguments to the analytics service.
	/// </summary>
	public class AnalyticsAPI : ServiceAPI
	{
		public void LogScreen(LogScreens screen)
		{
			Send("screen", "name", screen);
		}

		public void LogExternalLink(string url, bool inBrowser)
		{
			Send("external_link", "url", url, "in_browser", inBrowser);
		}

		public void LogLanguageChange(string language)
		{
			Send("language_change", "language", language);
		}

		public void LogLevelPackUnlockRequest(int levelPackID)
		{
			Send("level_pack_unlock_request", "level_pack", levelPackID);
		}

		public void LogLevelPackUnlock(int levelPackID, int price, bool success)
		{
			Send("level_pack_unlock", "level_pack", levelPackID, "price", price, "success", success);
		}

		public void LogLevelShare(string media)
		{
			Send("level_share", "media", media);
		}

		public void LogDataSyncStatusChange(bool use)
		{
			Send("data_sync", "use", use);
		}

		public void LogHintUse(int levelID, float time, int randomRotations, int playerRotations)
		{
			Send("hint_use", "level", levelID, "time", time, "random_rotations", randomRotations, "player_rotations", playerRotations);
		}

		public void LogLevelCompletion(int levelID, int gameModeID, int difficulty, float time, int score, int stars, int coins, int rotations, int randomRotations, int hints, int undos)
		{
			Send("level_completion", "level", levelID, "game_mode", gameModeID, "difficulty", difficulty, "time", time, "score", score,
				"stars", stars, "coins", coins, "rotations", rotations, "random_rotations", randomRotations, "hints", hints, "undos", undos);
		}

		public void LogLevelPackCompletion(int levelPackID, int gameModeID)
		{
			Send("level_pack_completion", "level_pack", levelPackID, "game_mode", gameModeID);
		}

		public void LogGameCompletion(int gameModeID)
		{
			Send("game_completion", "game_mode", gameModeID);
		}

		public void LogPromo(string reference)
		{
			Send("promo", "reference", reference);
		}

		private void Send(string eventName, params object[] arguments)
		{
			// Before any UseAPI call the API list is empty, so nothing is sent.
			if (!Uses(APIs.UnityAnalytics))
			{
				return;
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			// Arguments alternate key and value: ("level_pack", 3, "price", 100) gives
			// {level_pack: 3, price: 100}. An odd last argument is dropped, and a repeated key
			// keeps its last value. A key that is not a string throws InvalidCastException.
			for (int i = 0; i + 1 < arguments.Length; i += 2)
			{
				data[(string)arguments[i]] = arguments[i + 1];
			}
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
		}
	}
}
