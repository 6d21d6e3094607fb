/*
 * Immutable description of one rotation: the axis, a direction sign that ReverseDirection negates,
 * a step count and a group number.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data
{
	public class Rotation
	{
		private RotationAxis _axis;
		private int _direction;
		private int _steps;
		private int _group;

		public Rotation (RotationAxis axis, int direction, int steps, int group)
		{
			_axis = axis;
			_direction = direction;
			_steps = steps;
			_group = group;
		}

		public RotationAxis Axis
		{
			get{ return _axis; }
		}

		public int Direction
		{
			get{ return _direction; }
		}

		public int ReverseDirection
		{
			get{ return Direction * -1; }
		}

		public int Steps
		{
			get{ return _steps; }
		}

		public int Group
		{
			get{ return _group; }
		}
	}
}
