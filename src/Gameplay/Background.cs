/*
 * Builds a textured quad where the camera's view meets a collider, and can keep its corners
 * following the camera. Init must be called first: it caches the main camera transform, moves the
 * collider, loads the texture and calls CreateBackground. CreateBackground casts rays through the
 * four viewport corners onto the collision layer and uses the hit points as the quad's vertices.
 * When dynamic, LateUpdate recasts the corners through UpdateBackground whenever the camera's
 * Euler angles change. Otherwise the builder and its collider are destroyed once the mesh exists,
 * and the new object stays under this object's parent.
 */
namespace Tortavel.Kubiko.Gameplay
{
    using UnityEngine;

    public class Background : MonoBehaviour
    {
        /// <summary>
        /// Init sets this material's main texture before the created renderer is given it.
        /// </summary>
        [SerializeField]
        private Material _material;
        [SerializeField]
        private Collider _collider;
        /// <summary>
        /// Only colliders on these layers are hit by the corner raycasts.
        /// </summary>
        [SerializeField]
        private LayerMask _collisionLayer;
        /// <summary>
        /// When true, U runs 0 to 1 across the quad; otherwise the U range is scaled by the
        /// screen's aspect ratio.
        /// </summary>
        [SerializeField]
        private bool _stretch;
        /// <summary>
        /// When true, the quad follows camera rotation each frame and this object and its collider
        /// are kept alive.
        /// </summary>
        [SerializeField]
        private bool _dynamic;
        /// <summary>
        /// Casts the initial corner rays through viewport x = -1 and 2 instead of 0 and 1, making
        /// the quad three view widths wide; UpdateBackground always uses the 0..1 corners.
        /// </summary>
        [SerializeField]
        private bool _doubleSize;

        /// <summary>
        /// Created in CreateBackground; UpdateBackground rewrites its four vertices, so it must
        /// exist before a dynamic LateUpdate runs.
        /// </summary>
        private Mesh _mesh;

        private Transform _camera;
        /// <summary>
        /// Starts at zero, so the first LateUpdate with a rotated camera triggers an update.
        /// </summary>
        private Vector3 _cameraAngles = Vector3.zero;

        private void LateUpdate()
        {
            // _camera is assigned only in Init, so a dynamic instance relies on Init having run.
            if (_dynamic && _camera.eulerAngles != _cameraAngles)
            {
                UpdateBackground();
                // Recorded after the update, so the next frame compares against the angles the
                // mesh was fitted to.
                _cameraAngles = _camera.eulerAngles;
            }
        }

        public void Init(float distance, string textureName)
        {
            _camera = Camera.main.transform;
            // Puts the collider at (0, -distance, 0); for example, distance 20 gives (0, -20, 0).
            // This is the surface the corner rays hit.
            _collider.transform.position = -Vector3.up * distance;
            // Loads Backgrounds/<textureName> from Resources; the following call lets Unity
            // release assets that are no longer referenced.
            _material.mainTexture = Resources.Load<Texture2D>(System.IO.Path.Combine("Backgrounds", textureName));
            Resources.UnloadUnusedAssets();
            // Comes after the collider move, because the corner rays must hit the collider at its
            // new place.
            CreateBackground();
        }

        private void UpdateBackground()
        {
            Ray bottomLeftRay = Camera.main.ViewportPointToRay(new Vector2(0, 0));
            Ray bottomRightRay = Camera.main.ViewportPointToRay(new Vector2(1, 0));
            Ray topRightRay = Camera.main.ViewportPointToRay(new Vector2(1, 1));
            Ray topLeftRay = Camera.main.ViewportPointToRay(new Vector2(0, 1));

            RaycastHit bottomLeftHit;
            // If the forward ray misses, the ray is reversed and cast from the same origin, so a
            // corner pointing away from the collider can still meet it on the other side.
            if (!Physics.Raycast(bottomLeftRay, out bottomLeftHit, Mathf.Infinity, _collisionLayer.value))
            {
                bottomLeftRay.direction *= -1;
                Physics.Raycast(bottomLeftRay, out bottomLeftHit, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit bottomRightHit;
            if (!Physics.Raycast(bottomRightRay, out bottomRightHit, Mathf.Infinity, _collisionLayer.value))
            {
                bottomRightRay.direction *= -1;
                Physics.Raycast(bottomRightRay, out bottomRightHit, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit topRightHit;
            if (!Physics.Raycast(topRightRay, out topRightHit, Mathf.Infinity, _collisionLayer.value))
            {
                topRightRay.direction *= -1;
                Physics.Raycast(topRightRay, out topRightHit, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit topLeftHit;
            if (!Physics.Raycast(topLeftRay, out topLeftHit, Mathf.Infinity, _collisionLayer.value))
            {
                topLeftRay.direction *= -1;
                Physics.Raycast(topLeftRay, out topLeftHit, Mathf.Infinity, _collisionLayer.value);
            }
            
            // mesh.vertices returns a copy, so the array is edited and assigned back; the indices
            // follow the corner order set in CreateBackground.
            Vector3[] vertices = _mesh.vertices;
            vertices[0] = bottomLeftHit.point;
            vertices[1] = bottomRightHit.point;
            vertices[2] = topRightHit.point;
            vertices[3] = topLeftHit.point;
            _mesh.vertices = vertices;
        }

        private void CreateBackground()
        {
            Ray bottomLeftRay;
            Ray bottomRightRay;
            Ray topRightRay;
            Ray topLeftRay;
            if (_doubleSize)
            {
                bottomLeftRay = Camera.main.ViewportPointToRay(new Vector2(-1, 0));
                bottomRightRay = Camera.main.ViewportPointToRay(new Vector2(2, 0));
                topRightRay = Camera.main.ViewportPointToRay(new Vector2(2, 1));
                topLeftRay = Camera.main.ViewportPointToRay(new Vector2(-1, 1));
            }
            else
            {
                bottomLeftRay = Camera.main.ViewportPointToRay(new Vector2(0, 0));
                bottomRightRay = Camera.main.ViewportPointToRay(new Vector2(1, 0));
                topRightRay = Camera.main.ViewportPointToRay(new Vector2(1, 1));
                topLeftRay = Camera.main.ViewportPointToRay(new Vector2(0, 1));
            }

            RaycastHit bottomLeftHit;
            // No reversed retry is made here, unlike UpdateBackground.
            Physics.Raycast(bottomLeftRay, out bottomLeftHit, Mathf.Infinity, _collisionLayer.value);

            RaycastHit bottomRightHit;
            Physics.Raycast(bottomRightRay, out bottomRightHit, Mathf.Infinity, _collisionLayer.value);

            RaycastHit topRightHit;
            Physics.Raycast(topRightRay, out topRightHit, Mathf.Infinity, _collisionLayer.value);

            RaycastHit topLeftHit;
            Physics.Raycast(topLeftRay, out topLeftHit, Mathf.Infinity, _collisionLayer.value);

            // Example: on a 1080x1920 screen the multiplier is 0.5625, so U runs from 0.21875 to
            // 0.78125 and the texture keeps the screen's proportions instead of being stretched.
            float multiplier;
            if (_stretch)
            {
                multiplier = 1;
            }
            else
            {
                multiplier = (float)Screen.width / Screen.height;
            }
            // Vertex order is bottom-left, bottom-right, top-right, top-left, matching the UVs
            // below and UpdateBackground's indices.
            Vector3[] vertices = new Vector3[] { bottomLeftHit.point, bottomRightHit.point, topRightHit.point, topLeftHit.point };
            Vector2[] uv = new Vector2[] { new Vector2(0.5f - multiplier * 0.5f, 0),
                                           new Vector2(0.5f + multiplier * 0.5f, 0),
                                           new Vector2(0.5f + multiplier * 0.5f, 1),
                                           new Vector2(0.5f - multiplier * 0.5f, 1)
                                         };
            // Two triangles, 2-1-0 and 3-2-0, split the quad along the 0-2 diagonal; their winding
            // decides which side is front-facing.
            int[] triangles = new int[] { 2, 1, 0, 3, 2, 0 };

            GameObject background = new GameObject("Background");
            // Takes this object's layer, so camera culling treats the quad like its builder.
            background.layer = gameObject.layer;
            if (!_dynamic)
            {
                background.transform.parent = transform.parent;
            }

            _mesh = new Mesh();
            _mesh.name = "Background";
            _mesh.vertices = vertices;
            _mesh.triangles = triangles;
            _mesh.uv = uv;
            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
            MeshFilter mf = background.AddComponent<MeshFilter>();
            mf.mesh = _mesh;
            MeshRenderer mr = background.AddComponent<MeshRenderer>();
            mr.material = _material;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            if (!_dynamic)
            {
                // A static quad never changes, so the raycast target and this builder are no
                // longer needed.
                Destroy(_collider.gameObject);
                Destroy(gameObject);
            }
        }
    }
} // namespace Tortavel.Kubiko.Gameplay
