/*
 * Loads and saves player data through an adapter picked from the data source that global settings
 * held when this reader was built. Each Load or Save call builds its own adapter. A source with no
 * matching case leaves the adapter null, so Load returns null and Save returns false.
 */
using Tortavel.Kubiko.Data.PlayerData.Adapters;
using Tortavel.Kubiko.Settings;

namespace Tortavel.Kubiko.Data.PlayerData
{
	public class PlayerDataReader
	{
		/// <summary>
		/// Read once in the constructor, so a later change to the global setting does not reach an
		/// existing reader.
		/// </summary>
		PlayerDataSourceType _source;

		public PlayerDataReader()
		{
			_source = GlobalSettings.Instance.PlayerDataSource;
		}

		public PlayerData Load()
		{
			IPlayerDataAdapter adapter = null;

			switch (_source)
			{
				case PlayerDataSourceType.SERIALIZED_FILE:
					adapter = new PlayerDataSerializedFileAdapter();
					break;
				default:
					break;
			}

			if(adapter != null)
				return adapter.LoadPlayerData();

			return null;
		}

		public bool Save(PlayerData data)
		{
			IPlayerDataAdapter adapter = null;
			
			switch (_source)
			{
			case PlayerDataSourceType.SERIALIZED_FILE:
				adapter = new PlayerDataSerializedFileAdapter();
				break;
			default:
				break;
			}

			if (adapter != null)
				return adapter.SavePlayerData(data);

			return false;
		}
	}
}
