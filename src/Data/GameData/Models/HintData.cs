/*
 * Holds one hint's name and price, plus the HintType set in the constructor, which
 * GameData.GetHintWithType matches on to find a hint.
 */
namespace Tortavel.Kubiko.Data.GameData.Models
{
    public class HintData : BaseModelData
    {

        private string _name;
        private HintType _type;
        /// <summary>
        /// Price is stored exactly as passed in, with no range check.
        /// </summary>
        private int _price;

        public HintData(int id, bool enabled, string name, int price) : base(id, enabled)
        {
            _name = name;
            _price = price;
            if (_name == "simple")
            {
                _type = HintType.Simple;
            }
            else
            {
                _type = HintType.Simple;
            }
        }

        // GETTERS

        public string name
        {
            get
            {
                return _name;
            }
        }

        public int price
        {
            get
            {
                return _price;
            }
        }

        public HintType type
        {
            get
            {
                return _type;
            }
        }
    }

}
