/*
 * Turns a camera rig around its pivot from drag input, and tunes the camera's orthographic size,
 * pitch limits and depth-of-field focus. Rotate adds input deltas to pending movement. Once
 * StartRotation has been called, Update applies a frame-time share of that movement each frame,
 * clamps it, keeps pitch between _rotationXMin and _rotationXMax, and switches to a slow automatic
 * yaw once pending yaw fades. SetMinRotationAngle raises the lower pitch limit so the bottom of
 * the view stays above the background plane. SetFocusPoint moves the focus target and scales the
 * aperture by screen height and resolution tier.
 */
namespace Tortavel.Kubiko.Gameplay
{
    using UnityEngine;

    using Tortavel.Kubiko.Helpers.ScreenAndResolution;

    public class CameraCrane : MonoBehaviour
    {
        /// <summary>
        /// Applied to both axes, so positive pending movement turns the rig toward lower angles.
        /// </summary>
        private const float direction = -1f;
        /// <summary>
        /// Per-frame cap in degrees: pitch changes by at most 1 and yaw by at most 2 each frame.
        /// </summary>
        private const float maxSpeed = 1f;
        [SerializeField]
        private bool _autoRotateOnCompletion = true;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private DepthOfField _dof;
        [SerializeField]
        private Transform _focusPoint;
        [SerializeField]
        [Range(12, 80)]
        private float _rotationXMin = 12;
        [Range(12, 80)]
        [SerializeField]
        private float _rotationXMax = 80;

        private bool _rotate;
        private float _manualMovementX;
        private float _manualMovementY;
        private float _autoMovement;
        /// <summary>
        /// Cached on the first Update.
        /// </summary>
        private Transform _transform;

        private void Update()
        {
            if (_transform == null)
            {
                _transform = transform;
            }

            if (_rotate)
            {
                // Applying a delta-time share and subtracting it makes pending movement decay
                // exponentially: with 30 pending and a 0.02 s frame, 0.6 is applied and 29.4
                // remains.
                float x = _manualMovementX * Time.deltaTime;
                float y = _manualMovementY * Time.deltaTime;
                _manualMovementX -= x;
                _manualMovementY -= y;

                // Once pending yaw drops below 0.1, _autoMovement eases 10% of the way toward 12
                // each frame (0, 1.2, 2.28, and so on) and is used as a yaw speed in degrees per
                // second; larger pending yaw resets it to 0.
                if (Mathf.Abs(_manualMovementY) < 0.1f && _autoRotateOnCompletion)
                {
                    _manualMovementY = 0;
                    _autoMovement += (12 - _autoMovement) * 0.1f;
                    y = _autoMovement * Time.deltaTime;
                }
                else
                {
                    _autoMovement = 0;
                }

                if (y > maxSpeed * 2)
                {
                    y = maxSpeed * 2;
                }

                if (y < -maxSpeed * 2)
                {
                    y = -maxSpeed * 2;
                }

                if (x > maxSpeed)
                {
                    x = maxSpeed;
                }

                if (x < -maxSpeed)
                {
                    x = -maxSpeed;
                }

                Vector3 angles = _transform.eulerAngles;
                angles.x += x * direction;
                if (angles.x < _rotationXMin)
                {
                    angles.x = _rotationXMin;
                }
                else if (angles.x > _rotationXMax)
                {
                    angles.x = _rotationXMax;
                }

                // Yaw has no limit.
                angles.y += y * direction;

                _transform.eulerAngles = angles;
            }
        }

        public void Rotate(float dx, float dy)
        {
            dy *= -1;

            // A delta of 0.1 or less counts as no input and damps the pending movement by 1% per
            // call instead of adding to it.
            if (Mathf.Abs(dy) <= 0.1f)
            {
                _manualMovementY *= 0.99f;
            }
            else
            {
                _manualMovementY += dy;
            }

            if (Mathf.Abs(dx) <= 0.1f)
            {
                _manualMovementX *= 0.99f;
            }
            else
            {
                _manualMovementX += dx;
            }
        }

        public void StartRotation()
        {
            _rotate = true;
        }

        public void SetSize(float size)
        {
            _camera.orthographicSize = size;
        }

        public void SetAngle(float angleX)
        {
            Vector3 angles = transform.eulerAngles;
            angles.x = angleX;
            transform.eulerAngles = angles;
        }

        public void SetMinRotationAngle(float backgroundDistance)
        {
            // Negated to match the background collider, which Background.Init places at y =
            // -distance.
            backgroundDistance *= -1;
            Vector3 angles = transform.eulerAngles;
            float originalAngleX = angles.x;
            float angleX = 0;
            // Tries pitch 0, 2, 4 and so on up to 18 and keeps the first angle at which the
            // viewport's bottom-left world point lies above that height. If none qualifies, the
            // earlier minimum stays. The result is then raised to at least 18, and the original
            // pitch is restored.
            for (int i = 0; i < 10; i++)
            {
                angles = transform.eulerAngles;
                angles.x = angleX;
                transform.eulerAngles = angles;
                if (Camera.main.ViewportToWorldPoint(new Vector2(0, 0)).y > backgroundDistance)
                {
                    _rotationXMin = angleX;
                    break;
                }
                angleX += 2;
            }

            if (_rotationXMin < 18)
            {
                _rotationXMin = 18;
            }

            angles.x = originalAngleX;
            transform.eulerAngles = angles;
        }

        public void SetFocusPoint()
        {
            // Refocuses on the current point with no offsets and aperture 16.
            SetFocusPoint(_focusPoint.position, 0, 0, 16);
        }

        public void SetFocusPoint(Vector3 position, float offsetHeight, float offsetDistance, float aperture)
        {
            _focusPoint.position = position + Vector3.up * offsetHeight;
            // Moves the focus along the line to the camera after the height offset, so a positive
            // offsetDistance brings the focus closer to the camera.
            Vector3 toCamera = (_camera.transform.position - _focusPoint.position).normalized;
            _focusPoint.position += toCamera * offsetDistance;

            // Scales with screen height against 1136: a 1136 px screen gives 0.5 and a 2272 px
            // screen gives 1.0. SD then doubles the scale, SHD takes 65% of it, and HD or any
            // other tier leaves it unchanged.
            float multiplier = Screen.height / 1136f;
            float apertureScale = 0.5f * multiplier;
            switch (ResolutionSwitch.Resolution)
            {
                case ResolutionType.SD:
                    apertureScale *= 2;
                    break;
                case ResolutionType.HD:
                    apertureScale *= 1;
                    break;
                case ResolutionType.SHD:
                    apertureScale *= 0.65f;
                    break;
            }
            _dof.aperture = aperture * apertureScale;
        }

        /// <summary>
        /// Distance between the world points of the viewport's bottom-left and bottom-right
        /// corners, taken at viewport z = 0.
        /// </summary>
        public float ScreenWidthInWorldUnits
        {
            get
            {
                Vector3 worldLeft = _camera.ViewportToWorldPoint(Vector3.zero);
                Vector3 worldRight = _camera.ViewportToWorldPoint(new Vector3(1, 0));
                return Vector3.Distance(worldLeft, worldRight);
            }
        }
    }
} // namespace Tortavel.Kubiko.Gameplay
