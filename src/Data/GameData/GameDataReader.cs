/*
 * Reads the game-data source from GlobalSettings once, when the reader is constructed. Each Load
 * call then builds the matching adapter and returns the GameData it loads. SQLite is the only
 * source handled, so any other setting makes Load return null.
 */
using Tortavel.Kubiko.Data.GameData.Adapters;
using Tortavel.Kubiko.Settings;

namespace Tortavel.Kubiko.Data.GameData
{
    public class GameDataReader
    {

        private GameDataSourceType _source;


        public GameDataReader()
        {
            _source = GlobalSettings.Instance.GameDataSource;
        }


        public GameData Load()
        {
            IGameDataAdapter adapter = null;
            switch (_source)
            {
                case GameDataSourceType.SQLite:
                    adapter = new GameDataSQLiteAdapter();
                    break;
            }
            if (adapter != null)
            {
                return adapter.LoadGameData();
            }
            return null;
        }
    }

}
