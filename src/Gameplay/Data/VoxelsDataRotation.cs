/*
 * Immutable record of one queued layer turn, consumed by VoxelsData.PerformRotations in queue
 * order. It holds the axis, the direction sign, the slab index along that axis, the first and last
 * border flags and the number of quarter steps.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data
{
	public class VoxelsDataRotation
	{
		private RotationAxis _axis;
		private int _direction;
		private int _index;
		private bool _first;
		private bool _last;
		private int _steps;

		public VoxelsDataRotation (RotationAxis axis, int direction, int index, bool first, bool last, int steps)
		{
			_axis = axis;
			_direction = direction;
			_index = index;
			_first = first;
			_last = last;
			_steps = steps;
		}

		public RotationAxis Axis
		{
			get{ return _axis; }
		}

		public int Direction
		{
			get{ return _direction; }
		}

		public int Index
		{
			get{ return _index; }
		}

		public bool First
		{
			get{ return _first; }
		}

		public bool Last
		{
			get{ return _last; }
		}

		public int Steps
		{
			get{ return _steps; }
		}
	}
}
