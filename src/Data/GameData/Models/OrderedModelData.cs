/*
 * Adds a position value to the id and enabled flag passed on to BaseModelData; the level and pack
 * models derive from it.
 */
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Data.GameData.Models
{
	public class OrderedModelData : BaseModelData
	{
		private int _position;

		public OrderedModelData(int id, bool enabled, int position) : base (id, enabled)
		{
			_position = position;
		}

		public int position{ get{ return _position; } }
	}
}
