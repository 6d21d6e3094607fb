/*
 * Builds the mesh for one unit cube and can re-pose that mesh by rotation. The constructor places
 * eight corners around a centre point. GenerateMeshData appends one quad (four vertices, two
 * triangles) for each face whose neighbour flag is false to lists shared by the whole model, and
 * records which corner each appended vertex came from. Rotate turns the corners and rewrites that
 * same vertex range in a flat array. Rotate therefore depends on an earlier GenerateMeshData to
 * have set the offset, count and corner map.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data
{
	public class MeshDataCube
	{
		/// <summary>
		/// Edge length of the cube; each corner sits half of it from the centre on every axis.
		/// </summary>
		private const float pixelSize = 1f;

		/// <summary>
		/// Indices into _points: b1..b4 are the corners at y minus half, t1..t4 the corners at y
		/// plus half, with the same x/z order.
		/// </summary>
		private const int b1 = 0;
		private const int b2 = 1;
		private const int b3 = 2;
		private const int b4 = 3;

		private const int t1 = 4;
		private const int t2 = 5;
		private const int t3 = 6;
		private const int t4 = 7;

		/// <summary>
		/// Current corner positions. Rotate updates them in place, so later calls to
		/// GenerateMeshData emit the rotated corners.
		/// </summary>
		private Vector3[] _points = new Vector3[8];

		/// <summary>
		/// For each vertex this cube emitted, counted from _vertexOffset, the corner it was copied
		/// from. Rotate uses it to rewrite those vertices.
		/// </summary>
		private int[] _vertexToPoint;
		private Color _color;
		private int _vertexOffset;
		private int _vertexCount;

		public MeshDataCube (float x, float y, float z, Color color)
		{
			// For example, with x = 1 the corners lie at x 0.5 and 1.5.
			float halfPixel = pixelSize * 0.5f;
		    _points[b1] = new Vector3(x - halfPixel, y - halfPixel, z - halfPixel);
		    _points[b2] = new Vector3(x + halfPixel, y - halfPixel, z - halfPixel);
		    _points[b3] = new Vector3(x + halfPixel, y - halfPixel, z + halfPixel);
		    _points[b4] = new Vector3(x - halfPixel, y - halfPixel, z + halfPixel);
		    _points[t1] = new Vector3(x - halfPixel, y + halfPixel, z - halfPixel);
		    _points[t2] = new Vector3(x + halfPixel, y + halfPixel, z - halfPixel);
		    _points[t3] = new Vector3(x + halfPixel, y + halfPixel, z + halfPixel);
		    _points[t4] = new Vector3(x - halfPixel, y + halfPixel, z + halfPixel);
			_vertexToPoint = new int[6 * 4 * 2];
		}	

		/// <summary>
		/// Resets the count and returns how many vertices were appended, from 0 to 24 (four per
		/// emitted face). The caller adds this count to its running offset before the next cube.
		/// </summary>
		public int GenerateMeshData(Voxel voxel, int vertextOffset, BetterList<Vector3> vertices, BetterList<int> triangles, BetterList<Color> colors, bool bottom, bool top, bool front, bool back, bool right, bool left)
		{	
			_color = voxel.Color;
			_vertexOffset = vertextOffset;
			_vertexCount = 0;
			// A face is emitted only when its side has no neighbour, so the flags are inverted.
			// Each face lists its corners in the order that gives it its own winding.
			CreatePlane(b1, b2, b3, b4, !bottom, vertices, triangles, colors, _color);
			CreatePlane(t4, t3, t2, t1,	!top, vertices, triangles, colors, _color);
			CreatePlane(t1, t2, b2, b1, !front, vertices, triangles, colors, _color);
			CreatePlane(t3, t4, b4, b3, !back, vertices, triangles, colors, _color);
			CreatePlane(t2, t3, b3, b2, !right, vertices, triangles, colors, _color);
			CreatePlane(b1, b4, t4, t1, !left, vertices, triangles, colors, _color);
			return _vertexCount;
		}	

		/// <summary>
		/// Rotation accumulates, because the corners are overwritten. Only indices _vertexOffset to
		/// _vertexOffset + _vertexCount - 1 of the array change, so the array must have the layout
		/// of the last GenerateMeshData.
		/// </summary>
		public void Rotate(Vector3 angles, Vector3 pivot, Vector3[] vertices)
		{
			for(int i = 0; i < _points.Length; i++)
			{
				_points[i] = RotatePointAroundPivot(_points[i], pivot, angles);
			}
			for(int i = _vertexOffset; i < _vertexOffset + _vertexCount; i ++)
			{
				vertices[i] = _points[_vertexToPoint[i - _vertexOffset]];
			}
		}

		/// <summary>
		/// Each face gets four vertices of its own; no vertex is shared with another face. The quad
		/// is split along the v2–v4 diagonal into (v1,v2,v4) and (v2,v3,v4).
		/// </summary>
		private void CreatePlane(int v1, int v2, int v3, int v4, bool fill, BetterList<Vector3> vertices, BetterList<int> triangles, BetterList<Color> colors, Color color)
		{
			if(fill)
			{
				int i1 = AddVertice(v1, color, vertices, colors);
				int i2 = AddVertice(v2, color, vertices, colors);
				int i3 = AddVertice(v3, color, vertices, colors);
				int i4 = AddVertice(v4, color, vertices, colors);

				CreateTriangle(i1, i2, i4, triangles);
				CreateTriangle(i2, i3, i4, triangles);
			}
		}

		/// <summary>
		/// Returns the absolute vertex index, offset plus local count, so triangle indices point
		/// into the combined vertex list.
		/// </summary>
		private int AddVertice(int index, Color color, BetterList<Vector3> vertices, BetterList<Color> colors)
		{
			vertices.Add(_points[index]);
			colors.Add(color);
			_vertexToPoint[_vertexCount] = index;
			return _vertexOffset + _vertexCount++;
		}
				
		private void CreateTriangle(int i1, int i2, int i3, BetterList<int> triangles)
		{
			triangles.Add(i1);
			triangles.Add(i2);
			triangles.Add(i3);
		}

		/// <summary>
		/// Euler angles in degrees are applied directly to the point, so it turns about the world
		/// origin.
		/// </summary>
		Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
		{
			Quaternion q = Quaternion.Euler(angles);
		    return q*point;
		}
	}
}
