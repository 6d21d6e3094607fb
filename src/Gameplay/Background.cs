namespace Tortavel.Kubiko.Gameplay
{
    using UnityEngine;

    public class Background : MonoBehaviour
    {
        [SerializeField]
        private Material _material;
        [SerializeField]
        private Collider _collider;
        [SerializeField]
        private LayerMask _collisionLayer;
        [SerializeField]
        private bool _stretch;
        [SerializeField]
        private bool _dynamic;
        [SerializeField]
        private bool _doubleSize;

        private Mesh _mesh;

        private Transform _camera;
        private Vector3 _cameraAngles = Vector3.zero;

        private void LateUpdate()
        {
            if (_dynamic && _camera.eulerAngles != _cameraAngles)
            {
                UpdateBackground();
                _cameraAngles = _camera.eulerAngles;
            }
        }

        public void Init(float distance, string textureName)
        {
            _camera = Camera.main.transform;
            _collider.transform.position = -Vector3.up * distance;
            _material.mainTexture = Resources.Load<Texture2D>(System.IO.Path.Combine("Backgrounds", textureName));
            Resources.UnloadUnusedAssets();
            CreateBackground();
        }

        private void UpdateBackground()
        {
            Ray vec = Camera.main.ViewportPointToRay(new Vector2(0, 0));
            Ray vec1 = Camera.main.ViewportPointToRay(new Vector2(1, 0));
            Ray vec2 = Camera.main.ViewportPointToRay(new Vector2(1, 1));
            Ray vec3 = Camera.main.ViewportPointToRay(new Vector2(0, 1));

            RaycastHit hit;
            if (!Physics.Raycast(vec, out hit, Mathf.Infinity, _collisionLayer.value))
            {
                vec.direction *= -1;
                Physics.Raycast(vec, out hit, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit hit1;
            if (!Physics.Raycast(vec1, out hit1, Mathf.Infinity, _collisionLayer.value))
            {
                vec1.direction *= -1;
                Physics.Raycast(vec1, out hit1, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit hit2;
            if (!Physics.Raycast(vec2, out hit2, Mathf.Infinity, _collisionLayer.value))
            {
                vec2.direction *= -1;
                Physics.Raycast(vec2, out hit2, Mathf.Infinity, _collisionLayer.value);
            }

            RaycastHit hit3;
            if (!Physics.Raycast(vec3, out hit3, Mathf.Infinity, _collisionLayer.value))
            {
                vec3.direction *= -1;
                Physics.Raycast(vec3, out hit3, Mathf.Infinity, _collisionLayer.value);
            }
            
            Vector3[] vertices = _mesh.vertices;
            vertices[0] = hit.point;
            vertices[1] = hit1.point;
            vertices[2] = hit2.point;
            vertices[3] = hit3.point;
            _mesh.vertices = vertices;
        }

        private void CreateBackground()
        {
            Ray vec;
            Ray vec1;
            Ray vec2;
            Ray vec3;
            if (_doubleSize)
            {
                vec = Camera.main.ViewportPointToRay(new Vector2(-1, 0));
                vec1 = Camera.main.ViewportPointToRay(new Vector2(2, 0));
                vec2 = Camera.main.ViewportPointToRay(new Vector2(2, 1));
                vec3 = Camera.main.ViewportPointToRay(new Vector2(-1, 1));
            }
            else
            {
                vec = Camera.main.ViewportPointToRay(new Vector2(0, 0));
                vec1 = Camera.main.ViewportPointToRay(new Vector2(1, 0));
                vec2 = Camera.main.ViewportPointToRay(new Vector2(1, 1));
                vec3 = Camera.main.ViewportPointToRay(new Vector2(0, 1));
            }

            RaycastHit hit;
            Physics.Raycast(vec, out hit, Mathf.Infinity, _collisionLayer.value);

            RaycastHit hit1;
            Physics.Raycast(vec1, out hit1, Mathf.Infinity, _collisionLayer.value);

            RaycastHit hit2;
            Physics.Raycast(vec2, out hit2, Mathf.Infinity, _collisionLayer.value);

            RaycastHit hit3;
            Physics.Raycast(vec3, out hit3, Mathf.Infinity, _collisionLayer.value);

            float multiplier;
            if (_stretch)
            {
                multiplier = 1;
            }
            else
            {
                multiplier = (float)Screen.width / (float)Screen.height;
            }
            Vector3[] vertices = new Vector3[] { hit.point, hit1.point, hit2.point, hit3.point };
            Vector2[] uv = new Vector2[] { new Vector2(0.5f - multiplier * 0.5f, 0),
                                           new Vector2(0.5f + multiplier * 0.5f, 0),
                                           new Vector2(0.5f + multiplier * 0.5f, 1),
                                           new Vector2(0.5f - multiplier * 0.5f, 1)
                                         };
            int[] triangles = new int[] { 2, 1, 0, 3, 2, 0 };

            GameObject background = new GameObject("Background");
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
                Destroy(_collider.gameObject);
                Destroy(gameObject);
            }
        }
    }
} // namespace Tortavel.Kubiko.Gameplay
