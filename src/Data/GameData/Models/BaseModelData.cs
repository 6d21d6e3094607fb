/*
 * Holds the ID and enabled flag that the model types inherit. Both are set once in the constructor
 * and are read-only afterwards, and GameData's lookups match on id.
 */
namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class BaseModelData
    {
        private int _id;
        private bool _enabled;

        public BaseModelData(int id, bool enabled)
        {
            _id = id;
            _enabled = enabled;
        }

        // GETTER

        public int id
        {
            get
            {
                return _id;
            }
        }

        public bool enabled
        {
            get
            {
                return _enabled;
            }
        }

    }

}
