/*
 * Contract for a source that builds the game content in one call.
 */
namespace Tortavel.Kubiko.Data.GameData.Adapters
{
    public interface IGameDataAdapter
    {
        GameData LoadGameData();
    }
}
