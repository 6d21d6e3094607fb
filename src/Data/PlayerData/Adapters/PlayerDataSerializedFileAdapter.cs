/*
 * Reads and writes the whole PlayerData object as one file, named by GlobalSettings, under Unity's
 * persistentDataPath, using UnitySerializer in both directions. Both methods build the same path,
 * so load and save target the same file.
 */
using UnityEngine;
using System.IO;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;

namespace Tortavel.Kubiko.Data.PlayerData.Adapters
{
	public class PlayerDataSerializedFileAdapter : IPlayerDataAdapter
	{
		public PlayerDataSerializedFileAdapter(){}

		public PlayerData LoadPlayerData()
		{
			string filepath = Path.Combine(Application.persistentDataPath, GlobalSettings.Instance.SaveGameFilename);
			ZedLogger.Log("Loading player data from: " + filepath, LoggerContext.General);
			return Serialization.UnitySerializer.DeserializeFromFile<PlayerData>(filepath, true);
		}

		public bool SavePlayerData(PlayerData data)
		{
			string filepath = Path.Combine(Application.persistentDataPath, GlobalSettings.Instance.SaveGameFilename);
			ZedLogger.Log("Saving player data to: " + filepath, LoggerContext.General);
			Serialization.UnitySerializer.SerializeToFile(data, filepath, true);
			// Reports true whenever SerializeToFile returns without throwing.
			return true;
		}
	}
}
