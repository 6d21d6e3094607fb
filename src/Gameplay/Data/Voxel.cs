/*
 * Keeps one voxel's id and colour, plus which of the six world directions hold a neighbour. It
 * also tracks the voxel's own orientation, so the right neighbour can hide each face of its cube
 * mesh. Rotate turns the voxel's local axes by quarter turns and remaps which world neighbour slot
 * each local face reads. SetNeighbours fills those slots from the grid, and border flags can force
 * a slot to read as empty. GenerateMeshData then hands the remapped flags to MeshDataCube.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data
{
	public class Voxel
	{
		/// <summary>
		/// Slots in _neighbours, indexed by world direction.
		/// </summary>
		private const int top = 0;
		private const int bottom = 1;
		private const int left = 2;
		private const int right = 3;
		private const int front = 4;
		private const int back = 5;

		/// <summary>
		/// The world slot consulted for each local face of the mesh. These start as the identity
		/// and are updated by Rotate through AssignAxis.
		/// </summary>
		private int _topIndex = top;
		private int _bottomIndex = bottom;
		private int _leftIndex = left;
		private int _rightIndex = right;
		private int _frontIndex = front;
		private int _backIndex = back;
		private bool[] _neighbours = new bool[6];

		private int _id;
		private Color _color;
		private int _x, _y, _z;
		/// <summary>
		/// The voxel's local axes expressed in world space, accumulated over every Rotate call.
		/// </summary>
		private Vector3 _axisX = Vector3.right;
		private Vector3 _axisY = Vector3.up;
		private Vector3 _axisZ = Vector3.forward;
		/// <summary>
		/// When a border flag is set, the matching world slot is forced to false in the next
		/// SetNeighbours, so that face is drawn. ResetBorder, SetBorder and Rotate clear all six
		/// flags first.
		/// </summary>
		private bool _borderXFirst = false;
		private bool _borderXLast = false;
		private bool _borderYFirst = false;
		private bool _borderYLast = false;
		private bool _borderZFirst = false;
		private bool _borderZLast = false;
		private MeshDataCube _meshData;
		/// <summary>
		/// Scratch buffer reused by AssignAxis to hold a snapped axis.
		/// </summary>
		private int[] _normalVector = new int[3];

		public Voxel(int id, Color color, float offset, int x, int y, int z)
		{
			_id = id;
			_color = color;
			// Alpha is zeroed on the stored colour, so Color and the vertex colours generated from
			// it carry alpha 0.
			_color.a = 0f;
			// The offset centres the grid on the origin. For example, with size 3 the offset is 1,
			// so indices 0..2 become positions -1..1.
			_meshData = new MeshDataCube(x - offset, y - offset, z - offset, color);
		}

		public int GenerateMeshData(int vertextOffset, BetterList<Vector3> vertices, BetterList<int> triangles, BetterList<Color> colors)
		{
			// Each local face reads the world slot its local direction now points to.
			return _meshData.GenerateMeshData(this, vertextOffset, vertices, triangles, colors, _neighbours[_bottomIndex], _neighbours[_topIndex], _neighbours[_frontIndex], _neighbours[_backIndex], _neighbours[_rightIndex], _neighbours[_leftIndex]);
		}

		public void RotateVertices(Vector3 angles, Vector3 pivot, Vector3[] vertices)
		{
			_meshData.Rotate(angles, pivot, vertices);
		}

		public void ResetBorder()
		{
			_borderXFirst = _borderXLast = _borderYFirst = _borderYLast = _borderZFirst = _borderZLast = false;
		}

		/// <summary>
		/// On X and Z, last sets the First flag and first sets the Last flag; on Y they map
		/// straight across.
		/// </summary>
		public void SetBorder(RotationAxis axis, bool first, bool last)
		{
			ResetBorder();
			switch(axis)
			{
			case RotationAxis.X:
				if(last) _borderXFirst = true;
				if(first) _borderXLast = true;
				break;
			case RotationAxis.Y:
				if(first) _borderYFirst = true;
				if(last) _borderYLast = true;
				break;
			case RotationAxis.Z:
				if(last) _borderZFirst = true;
				if(first) _borderZLast = true;
				break;
			}
		}

		public void Rotate(RotationAxis globalAxis, int direction, bool first, bool last, int steps)
		{
			ResetBorder();
			Vector3 angles = Vector3.zero;
			switch(globalAxis)
			{
			case RotationAxis.X:
				// X uses -direction, while Y and Z use direction. For steps 2 and direction 1 on
				// X, angles.x is -180.
				angles.x = 90 * (float)steps * -direction;
				if(first) _borderXFirst = true;
				if(last) _borderXLast = true;	
				break;
			case RotationAxis.Y:
				angles.y = 90 * (float)steps * direction;
				if(last) _borderYFirst = true;	
				if(first) _borderYLast = true;
				break;
			case RotationAxis.Z:
				angles.z = 90 * (float)steps * direction;
				if(first) _borderZFirst = true;
				if(last) _borderZLast = true;
				break;
			}

			// The turn is applied on top of the current orientation. For example, a 90 degree turn
			// about Y takes _axisX from (1,0,0) to about (0,0,-1).
			_axisX = Quaternion.Euler(angles) * _axisX;
			_axisY = Quaternion.Euler(angles) * _axisY;
			_axisZ = Quaternion.Euler(angles) * _axisZ;

			// Continuing that example, AssignAxis then sets _rightIndex to back and _leftIndex to
			// front.
			AssignAxis(_axisX, ref _rightIndex, ref _leftIndex);
			AssignAxis(_axisY, ref _topIndex, ref _bottomIndex);
			AssignAxis(_axisZ, ref _frontIndex, ref _backIndex);
		}

		/// <summary>
		/// Raw grid results are stored first, then any border flag clears its slot, so a border
		/// side always reads as empty.
		/// </summary>
		public void SetNeighbours(bool topV, bool bottomV, bool leftV, bool rightV, bool backV, bool frontV)
		{
			_neighbours[top] = topV;
			_neighbours[bottom] = bottomV;
			_neighbours[left] = leftV;
			_neighbours[right] = rightV;
			_neighbours[front] = frontV;
			_neighbours[back] = backV;
			if(_borderXFirst)
			{
				_neighbours[left] = false;
			}
			if(_borderXLast)
			{
				_neighbours[right] = false;
			}
			if(_borderYFirst)
			{
				_neighbours[top] = false;
			}
			if(_borderYLast)
			{
				_neighbours[bottom] = false;
			}
			if(_borderZFirst)
			{
				_neighbours[front] = false;
			}
			if(_borderZLast)
			{
				_neighbours[back] = false;
			}
		}

		public bool Top
		{ get{ return _neighbours[top]; } }

		public bool Bottom
		{ get{ return _neighbours[bottom]; } }

		public bool Left
		{ get{ return _neighbours[left]; } }

		public bool Right
		{ get{ return _neighbours[right]; } }

		public bool Front
		{ get{ return _neighbours[front]; } }

		public bool Back
		{ get{ return _neighbours[back]; } }

		public int ID
		{ get{ return _id; } }

		public Color Color
		{ get{ return _color; } }

		/// <summary>
		/// index1 gets the world slot the positive axis points to, and index2 the opposite slot. If
		/// the axis is not snapped to a single world axis, neither index changes.
		/// </summary>
		private void AssignAxis(Vector3 axis, ref int index1, ref int index2)
		{
			NormalizeVector(axis, _normalVector);
			if(_normalVector[0] == 1 && _normalVector[1] == 0 && _normalVector[2] == 0)
			{
				index1 = right;
				index2 = left;
			}
			if(_normalVector[0] == -1 && _normalVector[1] == 0 && _normalVector[2] == 0)
			{
				index1 = left;
				index2 = right;
			}
			if(_normalVector[0] == 0 && _normalVector[1] == 1 && _normalVector[2] == 0)
			{
				index1 = top;
				index2 = bottom;
			}
			if(_normalVector[0] == 0 && _normalVector[1] == -1 && _normalVector[2] == 0)
			{
				index1 = bottom;
				index2 = top;
			}
			if(_normalVector[0] == 0 && _normalVector[1] == 0 && _normalVector[2] == 1)
			{
				index1 = front;
				index2 = back;
			}
			if(_normalVector[0] == 0 && _normalVector[1] == 0 && _normalVector[2] == -1)
			{
				index1 = back;
				index2 = front;
			}
		}

		private void NormalizeVector(Vector3 vector, int[] normalVector)
		{
			normalVector[0] = NormalizeVectorValue(vector.x);
			normalVector[1] = NormalizeVectorValue(vector.y);
			normalVector[2] = NormalizeVectorValue(vector.z);
		}

		/// <summary>
		/// Snaps a component to -1, 0 or 1 with a 0.1 dead zone, which absorbs float error after
		/// quarter turns. For example, 0.99998 gives 1 and -4e-8 gives 0.
		/// </summary>
		private int NormalizeVectorValue(float value)
		{
			if(value > 0.1f) return 1;
			else if(value < -0.1f) return -1;
			return 0;
		}

		/// <summary>
		/// True when the magnitudes are approximately equal and the angle between the vectors is at
		/// most angleError. With the default of 45, the dot product of the normalised vectors must
		/// be at least about 0.707.
		/// </summary>
		private bool CompareVectors(Vector3 a, Vector3 b, float angleError = 45f)
		{
			if(!Mathf.Approximately(a.magnitude, b.magnitude)) return false;
			float cos = Mathf.Cos(angleError * Mathf.Deg2Rad);
	        float dot = Vector3.Dot(a.normalized, b.normalized);
	        if(dot >= cos) return true;
	        return false;
		}
	}
}
