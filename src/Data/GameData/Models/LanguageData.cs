/*
 * Holds one selectable language: a display name and a code, plus the ID, enabled flag and position
 * from the ordered base. The constructor takes position before enabled.
 */
namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class LanguageData : OrderedModelData
    {

        private string _name;
        private string _code;

        public LanguageData(int id, int position, bool enabled, string name, string code) : base(id, enabled, position)
        {
            _name = name;
            _code = code;
        }

        // GETTERS

        public string name
        {
            get
            {
                return _name;
            }
        }

        public string code
        {
            get
            {
                return _code;
            }
        }
    }
}
