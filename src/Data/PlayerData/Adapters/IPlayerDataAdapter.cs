/*
 * Loads and saves player progress; SavePlayerData returns a success flag.
 */
namespace Tortavel.Kubiko.Data.PlayerData.Adapters
{
	public interface IPlayerDataAdapter
	{
		PlayerData LoadPlayerData();

		bool SavePlayerData(PlayerData data);
	}
}
