// Stand-in for the engine's rendering, camera and physics types (UnityEngine). Nothing is drawn:
// meshes keep their arrays, cameras work out rays with an orthographic projection, and
// Physics.Raycast tests rays against the triangles of the active mesh colliders.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Color[] _colors = new Color[0];
        private Vector2[] _uv = new Vector2[0];

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        /// <summary>
        /// Indices are not checked against the vertex count, whereas Unity rejects triangles that
        /// refer to vertices beyond the array.
        /// </summary>
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _triangles = new int[0];
            _colors = new Color[0];
            _uv = new Vector2[0];
        }

        /// <summary>
        /// These four have empty bodies, while in Unity they recompute bounds and normals or
        /// reorganise the mesh data.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
        public void Optimize() { }

        internal bool Raycast(Ray ray, Transform transform, out float distance, out Vector3 point)
        {
            distance = float.MaxValue;
            point = Vector3.zero;
            bool hit = false;
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                Vector3 a = transform.TransformPoint(_vertices[_triangles[i]]);
                Vector3 b = transform.TransformPoint(_vertices[_triangles[i + 1]]);
                Vector3 c = transform.TransformPoint(_vertices[_triangles[i + 2]]);
                float t;
                if (Intersect(ray, a, b, c, out t) && t < distance)
                {
                    distance = t;
                    point = ray.GetPoint(t);
                    hit = true;
                }
            }
            return hit;
        }

        // Within this much of an edge a point counts as inside, so that a ray along an edge
        // shared by two triangles does not slip between them through rounding.
        private const float EdgeTolerance = 1e-4f;

        // Moller-Trumbore ray and triangle test, both faces.
        private static bool Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            t = 0;
            Vector3 e1 = b - a;
            Vector3 e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-8f)
            {
                return false;
            }
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < -EdgeTolerance || u > 1 + EdgeTolerance)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(ray.direction, q) * inv;
            if (v < -EdgeTolerance || u + v > 1 + EdgeTolerance)
            {
                return false;
            }
            t = Vector3.Dot(e2, q) * inv;
            return t >= 0;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary>Reads the size of a PNG image; other data leaves the texture as it is.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field shared by whoever assigns it, while Unity's material getter gives back a
        /// copy made for this renderer.
        /// </summary>
        public Material material = new Material();
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// mesh and sharedMesh are the same field here, while Unity's mesh getter duplicates a
        /// shared mesh before returning it.
        /// </summary>
        public Mesh mesh;

        public Mesh sharedMesh
        {
            get { return mesh; }
            set { mesh = value; }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public bool convex;
        public Mesh sharedMesh;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            // Passes -1, which selects every layer, while Unity's default mask leaves out the
            // Ignore Raycast layer.
            return Raycast(ray, out hitInfo, float.PositiveInfinity, -1);
        }

        /// <summary>
        /// The nearest hit among the triangles of every active, enabled mesh collider whose layer
        /// is in the mask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (MeshCollider collider in EngineHost.Find<MeshCollider>())
            {
                float distance;
                Vector3 point;
                if (collider.enabled && collider.sharedMesh != null && ((1 << collider.gameObject.layer) & layerMask) != 0
                    && collider.sharedMesh.Raycast(ray, collider.transform, out distance, out point)
                    && distance <= maxDistance && (!hit || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = point, distance = distance };
                    hit = true;
                }
            }
            return hit;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return EngineHost.Find<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
        }

        /// <summary>
        /// Always projects orthographically from orthographicSize, while a Unity camera can use a
        /// perspective projection, which is its default.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            return transform.position
                + transform.right * ((viewport.x - 0.5f) * 2f * halfWidth)
                + transform.up * ((viewport.y - 0.5f) * 2f * halfHeight)
                + transform.forward * viewport.z;
        }

        public Ray ViewportPointToRay(Vector3 viewport)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f)), transform.forward);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return ViewportPointToRay(new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0f));
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
