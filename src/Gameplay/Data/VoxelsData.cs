/*
 * Loads a voxel model into a cubic grid and builds one combined mesh for it. The constructor also
 * keeps the solved layout and copies of it turned 90, 180 and 270 degrees about Y. Layer turns are
 * queued and then applied by PerformRotations. That step permutes voxel references within a slab
 * and updates each voxel's orientation, and FillMeshData can then rebuild vertices, triangles and
 * colours with covered faces left out. Between rebuilds, RotateVoxels turns a slab's existing
 * vertices in place. Assembled compares the live grid by id against the four solved layouts.
 */
using UnityEngine;
using System.Collections.Generic;
using Tortavel.Kubiko.Gameplay.Data.Import;
using Tortavel.Kubiko.Data.GameData.Models;

namespace Tortavel.Kubiko.Gameplay.Data
{
	public class VoxelsData
	{
		/// <summary>
		/// Upper bound of vertices one voxel can emit: six faces of four.
		/// </summary>
		private const int verticesPerVoxel = 6 * 4;
		/// <summary>
		/// The live grid, indexed [x, y, z], where the file's z coordinate becomes the second
		/// (vertical) index.
		/// </summary>
		private Voxel[,,] _voxels;
		/// <summary>
		/// The solved layout. The code shown never changes it after construction.
		/// </summary>
		private Voxel[,,] _targetVoxels;
		/// <summary>
		/// Solved layout turned about Y by one, two and three quarter steps, built in the
		/// constructor.
		/// </summary>
		private Voxel[,,] _targetVoxelsRotated90;
		private Voxel[,,] _targetVoxelsRotated180;
		private Voxel[,,] _targetVoxelsRotated270;
		/// <summary>
		/// Buffer of size*size cells that Voxels reuses, so its contents are overwritten on every
		/// call.
		/// </summary>
		private Voxel[] _voxelsCache;
		private int _size;
		private Vector3[] _vertices;
		private int[] _triangles;
		private Color[] _colors;
		private float _offset;
		/// <summary>
		/// Set by FillMeshData and cleared when NewMeshData is read.
		/// </summary>
		private bool _newMeshData = false;
		private int _voxelsCount = 0;

		private BetterList<Vector3> _verticesList;
		private BetterList<int> _trianglesList;
		private BetterList<Color> _colorsList;

		/// <summary>
		/// Pending layer turns, applied in insertion order.
		/// </summary>
		private List<VoxelsDataRotation> _queuedRotations;

		public VoxelsData(string filename, LevelData.Format format)
		{
			_verticesList = new BetterList<Vector3>();
			_trianglesList = new BetterList<int>();
			_colorsList = new BetterList<Color>();
			MagicaVoxelData data = null;
			if(format == LevelData.Format.Magica)
			{
				// Any other format leaves data null, so reading data.Size throws.
				data = MagicaVoxelReader.Read(filename);
			}
			else if(format == LevelData.Format.Qubicle)
			{
				data = QubicleReader.Read(filename);
			}
			_size = data.Size;
			_voxels = new Voxel[_size, _size, _size];
			_targetVoxels = new Voxel[_size, _size, _size];
			_targetVoxelsRotated90 = new Voxel[_size, _size, _size];
			_targetVoxelsRotated180 = new Voxel[_size, _size, _size];
			_targetVoxelsRotated270 = new Voxel[_size, _size, _size];
			_voxelsCache = new Voxel[_size * _size];
			// For example, size 4 gives an offset of 1.5, which centres indices 0..3 at -1.5..1.5.
			_offset = (_size - 1) * 0.5f;
			// Ids start at 1 and rise per voxel. Each cell gets five separate Voxel objects that
			// share one id, which is what Compare matches on.
			int id = 1;
			_voxelsCount = 0;
			foreach(var v in data.Voxels)
			{
				_voxels[v.x, v.z, v.y] = new Voxel(id, v.color, _offset, v.x, v.z, v.y);
				_targetVoxels[v.x, v.z, v.y] = new Voxel(id, v.color, _offset, v.x, v.z, v.y);
				_targetVoxelsRotated90[v.x, v.z, v.y] = new Voxel(id, v.color, _offset, v.x, v.z, v.y);
				_targetVoxelsRotated180[v.x, v.z, v.y] = new Voxel(id, v.color, _offset, v.x, v.z, v.y);
				_targetVoxelsRotated270[v.x, v.z, v.y] = new Voxel(id, v.color, _offset, v.x, v.z, v.y);
				id++;
				_voxelsCount++;
			}
			// Turning every Y layer once, twice or three times turns the whole model by 90, 180 or
			// 270 degrees. No border flags are set.
			for(int i = 0; i < _size; i++)
			{
				Rotate(_targetVoxelsRotated90, RotationAxis.Y, 1, i, false, false, 1);
				Rotate(_targetVoxelsRotated180, RotationAxis.Y, 1, i, false, false, 1);
				Rotate(_targetVoxelsRotated180, RotationAxis.Y, 1, i, false, false, 1);
				Rotate(_targetVoxelsRotated270, RotationAxis.Y, 1, i, false, false, 1);
				Rotate(_targetVoxelsRotated270, RotationAxis.Y, 1, i, false, false, 1);
				Rotate(_targetVoxelsRotated270, RotationAxis.Y, 1, i, false, false, 1);
			}
			_queuedRotations = new List<VoxelsDataRotation>();
			// Preallocated here; FillMeshData replaces both arrays right after.
			_vertices = new Vector3[_voxelsCount * verticesPerVoxel];
			_colors = new Color[_voxelsCount * verticesPerVoxel];
			FillMeshData();
		}

		/// <summary>
		/// Walks cells in x, y, z order. For each voxel it refreshes the neighbour flags from the
		/// live grid, then appends its faces. vertexOffset grows by each voxel's returned count, so
		/// triangle indices are absolute. A voxel with all six sides covered adds nothing.
		/// </summary>
		public void FillMeshData()
		{
			_verticesList.Clear();
			_trianglesList.Clear();
			_colorsList.Clear();
			int vertexOffset = 0;
			for(int x = 0; x < _size; x++)
			{
				for(int y = 0; y < _size; y++)
				{
					for(int z = 0; z < _size; z++)
					{
						if(_voxels[x, y, z] != null)
						{
							FindNeighboursForVoxel(x, y, z, _voxels[x, y, z]);
							vertexOffset += _voxels[x, y, z].GenerateMeshData(vertexOffset, _verticesList, _trianglesList, _colorsList);
						}
					}
				}
			}
			// New arrays are assigned, so any array taken earlier from Vertices, Colors or
			// Triangles no longer matches.
			_vertices = _verticesList.ToArray();
			_colors = _colorsList.ToArray();
			_triangles = _trianglesList.ToArray();
			_newMeshData = true;
		}

		/// <summary>
		/// Only records the turn; the grid is unchanged until PerformRotations.
		/// </summary>
		public void QueueRotation(RotationAxis axis, int direction, int index, bool first, bool last, int steps)
		{
			_queuedRotations.Add(new VoxelsDataRotation(axis, direction, index, first, last, steps));
		}

		/// <summary>
		/// Applies every queued turn in order, then empties the queue. With fillMeshData false the
		/// mesh arrays stay as they were, and the border flags set by the turns wait for the next
		/// FillMeshData.
		/// </summary>
		public void PerformRotations(bool fillMeshData)
		{
			for(int i = 0; i < _queuedRotations.Count; i++)
			{
				VoxelsDataRotation rotation = _queuedRotations[i];
				Rotate(_voxels, rotation.Axis, rotation.Direction, rotation.Index, rotation.First, rotation.Last, rotation.Steps);
			}
			_queuedRotations.Clear();
			if(fillMeshData)
			{
				FillMeshData();
			}
		}

		/// <summary>
		/// Turns slab index on the given axis by quarter steps. Ring i runs from the outer edge
		/// inward, and j walks along one side of that ring, so four cells form one cycle. For
		/// example, with size 3, i 0 and j 0 cycles the four corners, and j 1 cycles the four edge
		/// centres. Each voxel's orientation is turned once by all the steps, then the references
		/// are cycled once per step. For an odd size the centre cell is never visited, so its voxel
		/// keeps its orientation.
		/// </summary>
		private void Rotate(Voxel[,,] voxels, RotationAxis axis, int direction, int index, bool first, bool last, int steps)
		{
			if(axis == RotationAxis.Y)
			{
				int size = _size;
				for(int i = 0; i < (size / 2); i++)
				{
					for(int j = i; j < size - i - 1; j++)
					{
						if(voxels[i, index, j] != null) voxels[i, index, j].Rotate(axis, direction, first, last, steps);
						if(voxels[j, index, size - i - 1] != null) voxels[j, index, size - i - 1].Rotate(axis, direction, first, last, steps);
						if(voxels[size - i - 1, index, size - j - 1] != null) voxels[size - i - 1, index, size - j - 1].Rotate(axis, direction, first, last, steps);
						if(voxels[size - j - 1, index, i] != null) voxels[size - j - 1, index, i].Rotate(axis, direction, first, last, steps);
						for(int k = 0; k < steps; k++)
						{
							Voxel temp;
							// A positive direction pulls each cell from the next one in the cycle;
							// zero or negative runs the cycle backwards. Steps of 0 or less leave
							// the references unchanged.
							if(direction > 0)
							{
								temp = voxels[i, index, j];
								voxels[i, index, j] = voxels[j, index, size - i - 1];
								voxels[j, index, size - i - 1] = voxels[size - i - 1, index, size - j - 1];
								voxels[size - i - 1, index, size - j - 1] = voxels[size - j - 1, index, i];
								voxels[size - j - 1, index, i] = temp;
							}
							else
							{
								temp = voxels[size - j - 1, index, i];
								voxels[size - j - 1, index, i] = voxels[size - i - 1, index, size - j - 1];
								voxels[size - i - 1, index, size - j - 1] = voxels[j, index, size - i - 1];
								voxels[j, index, size - i - 1] = voxels[i, index, j];
								voxels[i, index, j] = temp;
							}
						}
					}
				}
			}
			else if(axis == RotationAxis.X)
			{
				// Same ring scheme as Y, applied in the (y, z) plane of slab x = index.
				int size = _size;
				for(int i = 0; i < (size / 2); i++)
				{
					for(int j = i; j < size - i - 1; j++)
					{
						if(voxels[index, i, j] != null) voxels[index, i, j].Rotate(axis, direction, first, last, steps);
						if(voxels[index, j, size - i - 1] != null) voxels[index, j, size - i - 1].Rotate(axis, direction, first, last, steps);
						if(voxels[index, size - i - 1, size - j - 1] != null) voxels[index, size - i - 1, size - j - 1].Rotate(axis, direction, first, last, steps);
						if(voxels[index, size - j - 1, i] != null) voxels[index, size - j - 1, i].Rotate(axis, direction, first, last, steps);
						for(int k = 0; k < steps; k++)
						{
							Voxel temp;
							if(direction > 0)
							{	
								temp = voxels[index, i, j];
								voxels[index, i, j] = voxels[index, j, size - i - 1];
								voxels[index, j, size - i - 1] = voxels[index, size - i - 1, size - j - 1];
								voxels[index, size - i - 1, size - j - 1] = voxels[index, size - j - 1, i];
								voxels[index, size - j - 1, i] = temp;
							}
							else
							{
								temp = voxels[index, size - j - 1, i];
								voxels[index, size - j - 1, i] = voxels[index, size - i - 1, size - j - 1];
								voxels[index, size - i - 1, size - j - 1] = voxels[index, j, size - i - 1];
								voxels[index, j, size - i - 1] = voxels[index, i, j];
								voxels[index, i, j] = temp;
							}
						}
					}
				}
			}
			else if(axis == RotationAxis.Z)
			{
				// Same ring scheme, applied in the (x, y) plane of slab z = index.
				int size = _size;
				for(int i = 0; i < (size / 2); i++)
				{
					for(int j = i; j < size - i - 1; j++)
					{
						if(voxels[i, j, index] != null) voxels[i, j, index].Rotate(axis, direction, first, last, steps);
						if(voxels[j, size - i - 1, index] != null) voxels[j, size - i - 1, index].Rotate(axis, direction, first, last, steps);
						if(voxels[size - i - 1, size - j - 1, index] != null) voxels[size - i - 1, size - j - 1, index].Rotate(axis, direction, first, last, steps);
						if(voxels[size - j - 1, i, index] != null) voxels[size - j - 1, i, index].Rotate(axis, direction, first, last, steps);
						for(int k = 0; k < steps; k++)
						{
							Voxel temp;
							if(direction > 0)
							{	
								temp = voxels[i, j, index];
								voxels[i, j, index] = voxels[j, size - i - 1, index];
								voxels[j, size - i - 1, index] = voxels[size - i - 1, size - j - 1, index];
								voxels[size - i - 1, size - j - 1, index] = voxels[size - j - 1, i, index];
								voxels[size - j - 1, i, index] = temp;
							}
							else
							{
								temp = voxels[size - j - 1, i, index];
								voxels[size - j - 1, i, index] = voxels[size - i - 1, size - j - 1, index];
								voxels[size - i - 1, size - j - 1, index] = voxels[j, size - i - 1, index];
								voxels[j, size - i - 1, index] = voxels[i, j, index];
								voxels[i, j, index] = temp;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies deltaRotation to every voxel in the slab and rewrites each voxel's own range of
		/// _vertices. The pivot is the origin, and because of the offset the origin is the grid
		/// centre. With complete set, border flags are cleared as well.
		/// </summary>
		public void RotateVoxels(int index, RotationAxis axis, Vector3 deltaRotation, Vector3 origin, bool complete)
		{
			if(axis == RotationAxis.Y)
			{
				for(int z = 0; z < _size; z++)
				{
					for(int x = 0; x < _size; x++)
					{
						if(_voxels[x, index, z] != null) 
						{
							if(complete) _voxels[x, index, z].ResetBorder();
							_voxels[x, index, z].RotateVertices(deltaRotation, Vector3.zero, _vertices);
						}
					}
				}
			}
			else if(axis == RotationAxis.X)
			{
				for(int z = 0; z < _size; z++)
				{
					for(int y = 0; y < _size; y++)
					{
						if(_voxels[index, y, z] != null) 
						{
							if(complete) _voxels[index, y, z].ResetBorder();
							_voxels[index, y, z].RotateVertices(deltaRotation, Vector3.zero, _vertices);
						}
					}
				}
			}
			else if(axis == RotationAxis.Z)
			{
				for(int x = 0; x < _size; x++)
				{
					for(int y = 0; y < _size; y++)
					{
						if(_voxels[x, y, index] != null)
						{
							if(complete) _voxels[x, y, index].ResetBorder();
							_voxels[x, y, index].RotateVertices(deltaRotation, Vector3.zero, _vertices);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the slab's cells in a fixed order, with null for empty cells. The shared buffer
		/// is reused, so the caller must read it before the next call.
		/// </summary>
		public Voxel[] Voxels(int index, RotationAxis axis)
		{
			int i = 0;
			if(axis == RotationAxis.Y)
			{
				for(int z = 0; z < _size; z++)
				{
					for(int x = 0; x < _size; x++)
					{
						_voxelsCache[i++] = _voxels[x, index, z];
					}
				}
			}
			else if(axis == RotationAxis.X)
			{
				for(int z = 0; z < _size; z++)
				{
					for(int y = 0; y < _size; y++)
					{
						_voxelsCache[i++] = _voxels[index, y, z];
					}
				}
			}
			else if(axis == RotationAxis.Z)
			{
				for(int x = 0; x < _size; x++)
				{
					for(int y = 0; y < _size; y++)
					{
						_voxelsCache[i++] = _voxels[x, y, index];
					}
				}
			}
			return _voxelsCache;
		}

		public int Size
		{ get{ return _size; } }

		/// <summary>
		/// Checks the layouts in the order Front, Left (90), Back (180), Right (270); the first
		/// match wins.
		/// </summary>
		public AssembleDirection Assembled
		{ 
			get
			{ 
				if(Compare(_targetVoxels, _voxels)) return AssembleDirection.Front;
				else if(Compare(_targetVoxelsRotated90, _voxels)) return AssembleDirection.Left;
				else if(Compare(_targetVoxelsRotated180, _voxels)) return AssembleDirection.Back;
				else if(Compare(_targetVoxelsRotated270, _voxels)) return AssembleDirection.Right;
				return AssembleDirection.None;
			}
		}

		public Vector3[] Vertices
		{ get{ return _vertices; } }

		public int[] Triangles
		{ get{ return _triangles; } }

		public Color[] Colors
		{ get{ return _colors; } }

		public float Offset
		{ get{ return _offset; } }

		/// <summary>
		/// Read-and-clear: a true value is returned only once per FillMeshData.
		/// </summary>
		public bool NewMeshData
		{ 
			get
			{ 
				bool newMeshData = _newMeshData;
				_newMeshData = false;
				return newMeshData;
			}
		}

		/// <summary>
		/// Matches cell by cell on voxel id only, so a voxel in the right place with any
		/// orientation counts.
		/// </summary>
		bool Compare(Voxel[,,] arr, Voxel[,,] other)
		{
			if(arr.GetLength(0) != other.GetLength(0)) return false;
			if(arr.GetLength(1) != other.GetLength(1)) return false;
			if(arr.GetLength(2) != other.GetLength(2)) return false;
			for(int x = 0; x < arr.GetLength(0); x++)
			{
				for(int y = 0; y < arr.GetLength(1); y++)
				{
					for(int z = 0; z < arr.GetLength(2); z++)
					{
						if(!CompareVoxels(arr[x, y, z], other[x, y, z]))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Two empty cells match; an empty and a filled cell do not.
		/// </summary>
		bool CompareVoxels(Voxel v1, Voxel v2)
		{
			if(v1 == null && v2 == null) return true;
			if(v1 == null && v2 != null) return false;
			if(v1 != null && v2 == null) return false;
			if(v1.ID != v2.ID) return false;
			return true;
		}

		/// <summary>
		/// Returns true when at least one side stays open once the border overrides are applied.
		/// </summary>
		private bool FindNeighboursForVoxel(int x, int y, int z, Voxel voxel)
		{
			bool top = HasNeightbourAt(x, y, z, 0, 1, 0);
			bool bottom = HasNeightbourAt(x, y, z, 0, -1, 0);
			bool left = HasNeightbourAt(x, y, z, -1, 0, 0);
			bool right = HasNeightbourAt(x, y, z, 1, 0, 0);
			bool front = HasNeightbourAt(x, y, z, 0, 0, 1);
			bool back = HasNeightbourAt(x, y, z, 0, 0, -1);
			voxel.SetNeighbours(top, bottom, left, right, front, back);
			bool notVisible = voxel.Top && voxel.Bottom && voxel.Left && voxel.Right && voxel.Front && voxel.Back;
			return !notVisible;
		}

		/// <summary>
		/// Cells outside the grid count as empty, so the outer faces are drawn.
		/// </summary>
		private bool HasNeightbourAt(int x, int y, int z, int offsetX, int offsetY, int offsetZ)
		{
			if(x + offsetX < 0) return false;
			if(y + offsetY < 0) return false;
			if(z + offsetZ < 0) return false;
			if(x + offsetX >= _size) return false;
			if(y + offsetY >= _size) return false;
			if(z + offsetZ >= _size) return false;
			return _voxels[x + offsetX, y + offsetY, z + offsetZ] != null;
		}
	}
}
