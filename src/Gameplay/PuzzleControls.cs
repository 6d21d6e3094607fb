/*
 * Turns touch gestures into puzzle rotation requests, raised as events. The constructor subscribes
 * to EasyTouch's touch-start, touch-down, touch-up and two-finger swipe-end events, and Destroy
 * must be called to unsubscribe. A touch start raycasts into the scene and records the touched
 * grid cell in a shared PuzzleControlsTouch, and a later one-finger swipe turns it into
 * RotateFromVoxelClick. If the touch began on empty space, a line of viewport rays is swept first.
 * If any ray hits, PuzzleControlsGroupManager picks a cell from the largest run of hits in one
 * group; if none hit, RotateFromScreenGesture is raised instead. UpdatePuzzleState decides which
 * handlers are blocked, and after completion drags only rotate the camera.
 */
namespace Tortavel.Kubiko.Gameplay
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class PuzzleControls
    {
        /// <summary>
        /// Number of rays per sweep, and the capacity of the group manager's touch buffer, so
        /// RegisterHit runs at most this often between Clear calls.
        /// </summary>
        private const int raycastSteps = 36;

        public event Action<RotationAxis, int, int> RotateWholeObject;

        public event Action<float, float> RotateCamera;

        public event Action<PuzzleControlsTouch, RotationAxis, float> RotateFromVoxelClick;

        public event Action<float, float, RotationAxis, float> RotateFromScreenGesture;

        private PuzzleControlsTouch _touch;

        /// <summary>
        /// A world hit point becomes a grid index by dividing by _scale, adding _offset and
        /// rounding; for example, scale 2, offset 3.5 and hit x 1.2 give round(4.1) = 4.
        /// </summary>
        private float _offset;
        private float _scale;

        private PuzzleControlsGroupManager _groupsDetector;

        private bool _swipeBlocked;
        private bool _touchStartBlocked;
        private bool _touchUpBlocked;
        private bool _touchDownBlocked;
        private bool _cameraRotationAllowed;

        /// <summary>
        /// The callback maps a cell and an axis to a group id and is handed to the group manager.
        /// </summary>
        public PuzzleControls(float offset, float scale, Func<PuzzleControlsTouch, RotationAxis, int> groupFromTouchCallback)
        {
            _offset = offset;
            _scale = scale;
            _touch = new PuzzleControlsTouch();
            _groupsDetector = new PuzzleControlsGroupManager(raycastSteps, groupFromTouchCallback);
            CreateEventListeners();
        }

        public void Destroy()
        {
            _groupsDetector.Destroy();
            RemoveEventListeners();
        }

        /// <summary>
        /// Pausing leaves only touch-up open, so a touch held when the game pauses can still be
        /// cleared; completion leaves only touch-down open, which then drives RotateCamera.
        /// </summary>
        public void UpdatePuzzleState(bool started, bool paused, bool completed, bool hintMode, bool revertMode)
        {
            _swipeBlocked = paused || !started || completed || hintMode || revertMode;
            _touchStartBlocked = paused || !started || completed || hintMode || revertMode;
            _touchUpBlocked = !started || completed || hintMode || revertMode;
            _touchDownBlocked = paused || !started || hintMode || revertMode;
            _cameraRotationAllowed = completed;
        }

        private void CreateEventListeners()
        {
            EasyTouch.On_TouchDown += OnTouchDown;
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;
            EasyTouch.On_SwipeEnd2Fingers += OnSwipe;
        }

        private void RemoveEventListeners()
        {
            EasyTouch.On_TouchDown -= OnTouchDown;
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;
            EasyTouch.On_SwipeEnd2Fingers -= OnSwipe;
        }

        private void OnSwipe(Gesture gesture)
        {
            if (_swipeBlocked)
            {
                return;
            }
            
            // A two-finger swipe rotates the whole object one step: left and right turn around Y,
            // down and up around X, with signs -1 and +1. Other swipe types do nothing.
            switch (gesture.swipe)
            {
                case EasyTouch.SwipeType.Left:
                    RotateWholeObject(RotationAxis.Y, -1, 1);
                    break;

                case EasyTouch.SwipeType.Right:
                    RotateWholeObject(RotationAxis.Y, 1, 1);
                    break;

                case EasyTouch.SwipeType.Down:
                    RotateWholeObject(RotationAxis.X, -1, 1);
                    break;

                case EasyTouch.SwipeType.Up:
                    RotateWholeObject(RotationAxis.X, 1, 1);
                    break;
            }
        }

        private void OnTouchStart(Gesture gesture)
        {
            if (_touchStartBlocked)
            {
                return;
            }
            
            // Only single-finger starts record a touch: a hit stores the cell indices, and a miss
            // flags the touch for the alternative controls.
            if (gesture.touchCount == 1)
            {
                Ray ray = Camera.main.ScreenPointToRay(gesture.position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    _touch.Active = true;
                    _touch.AltControls = false;
                    hit.point = hit.point / _scale;
                    _touch.X = Mathf.RoundToInt(hit.point.x + _offset);
                    _touch.Y = Mathf.RoundToInt(hit.point.y + _offset);
                    _touch.Z = Mathf.RoundToInt(hit.point.z + _offset);
                }
                else
                {
                    _touch.Active = true;
                    _touch.AltControls = true;
                }
            }
        }

        private void OnTouchUp(Gesture gesture)
        {
            if (_touchUpBlocked)
            {
                return;
            }
            
            _touch.Active = false;
            _touch.AltControls = false;
        }

        private void OnTouchDown(Gesture gesture)
        {
            if (_touchDownBlocked)
            {
                return;
            }

            // After completion, a one-finger drag passes its Y then X pixel delta to RotateCamera,
            // and nothing else runs.
            if (_cameraRotationAllowed)
            {
                if (gesture.touchCount == 1)
                {
                    RotateCamera(gesture.deltaPosition.y, gesture.deltaPosition.x);
                }
                return;
            }

            if (gesture.touchCount == 1 && _touch.Active)
            {
                Vector2 delta = gesture.startPosition - gesture.position;
                // Acts once per touch: the first frame reporting a directional swipe deactivates
                // the touch, so the rest of the drag is ignored until a new touch start.
                if (gesture.swipe != EasyTouch.SwipeType.None && gesture.swipe != EasyTouch.SwipeType.Other)
                {
                    _touch.Active = false;

                    if (_touch.AltControls)
                    {
                        _touch.AltControls = false;
                        if (TryAlternativeControls(gesture))
                        {
                            return;
                        }
                    }

                    // Mostly horizontal drags (ties included) rotate about Y. Vertical drags
                    // rotate about X when the cell's X index is at least its Z index, otherwise
                    // about Z; for example, an upward drag on cell (5, 0, 2) gives X.
                    RotationAxis axis;
                    if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                    {
                        axis = RotationAxis.Y;
                    }
                    else if (_touch.X >= _touch.Z)
                    {
                        axis = RotationAxis.X;
                    }
                    else
                    {
                        axis = RotationAxis.Z;
                    }

                    // Y rotations take this frame's horizontal delta; the other axes take the
                    // vertical delta.
                    RotateFromVoxelClick(_touch, axis, axis != RotationAxis.Y ? gesture.deltaPosition.y : gesture.deltaPosition.x);
                }
            }
        }

        private bool TryAlternativeControls(Gesture gesture)
        {
            RotationAxis axis;
            float position;
            // Horizontal motion picks Y and fixes the sweep row at the finger's screen y; vertical
            // motion picks X and fixes the column at screen x.
            if (Mathf.Abs(gesture.deltaPosition.x) >= Mathf.Abs(gesture.deltaPosition.y))
            {
                axis = RotationAxis.Y;
                position = gesture.position.y;
            }
            else
            {
                axis = RotationAxis.X;
                position = gesture.position.x;
            }

            // Returns true only when the sweep found no cell. In that case
            // RotateFromScreenGesture, if anyone listens, receives the start position as 0..1
            // screen fractions.
            if (RaycastForAlternativeControls(axis, position))
            {
                Debug.Log("Use alt controls");
                if (RotateFromScreenGesture != null)
                {
                    RotateFromScreenGesture(gesture.startPosition.x / Screen.width, gesture.startPosition.y / Screen.height, axis, axis != RotationAxis.Y ? gesture.deltaPosition.y : gesture.deltaPosition.x);
                }
                return true;
            }

            return false;
        }

        private bool RaycastForAlternativeControls(RotationAxis axis, float position)
        {
            _groupsDetector.Clear();

            // Pixels become a viewport fraction; for example, x 540 on a 1080-wide screen gives
            // 0.5.
            float fixedPosition = 0;

            if (axis == RotationAxis.X)
            {
                fixedPosition = position / Screen.width;
            }
            else
            {
                fixedPosition = position / Screen.height;
            }

            // Rays step from 0 to 35/36 along the other viewport axis, so the far edge at 1 is not
            // sampled.
            for (int i = 0; i < raycastSteps; i++)
            {
                Vector2 pos;
                if (axis == RotationAxis.X)
                {
                    pos.x = fixedPosition;
                    pos.y = i * (1f / raycastSteps);
                }
                else
                {
                    pos.x = i * (1f / raycastSteps);
                    pos.y = fixedPosition;
                }

                Ray ray = Camera.main.ViewportPointToRay(pos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    hit.point = hit.point / _scale;
                    _groupsDetector.RegisterHit(Mathf.RoundToInt(hit.point.x + _offset),
                                                Mathf.RoundToInt(hit.point.y + _offset),
                                                Mathf.RoundToInt(hit.point.z + _offset),
                                                axis);                    
                }
            }

            // With any hit the screen gesture is skipped: the best cell becomes _touch, which then
            // refers to an entry of the manager's reused buffer, and false sends OnTouchDown on to
            // the voxel rotation.
            if (_groupsDetector.Valid)
            {
                _touch = _groupsDetector.Touch;
                return false;
            }
            return true;
        }
    }    

    /// <summary>
    /// Collects the cells hit in one sweep in ray order and groups consecutive hits to which the
    /// callback gives the same id.
    /// </summary>
    class PuzzleControlsGroupManager
    {
        /// <summary>
        /// Set to null by Destroy; after that, hits are still stored but no longer grouped.
        /// </summary>
        public Func<PuzzleControlsTouch, RotationAxis, int> GroupFromTouch;

        private int _count;
        private PuzzleControlsTouch[] _touches;
        private List<PuzzleControlsGroup> _groups;

        public PuzzleControlsGroupManager(int size, Func<PuzzleControlsTouch, RotationAxis, int> groupFromTouchCallback)
        {
            _groups = new List<PuzzleControlsGroup>();
            _touches = new PuzzleControlsTouch[size];
            _count = 0;
            for (int i = 0; i < size; i++)
            {
                _touches[i] = new PuzzleControlsTouch();
            }
            GroupFromTouch = groupFromTouchCallback;
        }

        public void Destroy()
        {
            Clear();
            GroupFromTouch = null;
        }

        public void Clear()
        {
            _count = 0;
            _groups.Clear();
        }

        /// <summary>
        /// _count indexes the buffer directly, so no more hits than its size may be registered
        /// between Clear calls.
        /// </summary>
        public void RegisterHit(int x, int y, int z, RotationAxis axis)
        {
            _touches[_count].X = x;
            _touches[_count].Y = y;
            _touches[_count].Z = z;

            if (GroupFromTouch != null)
            {
                CountGroup(GroupFromTouch(_touches[_count], axis), _count);
            }

            _count++;
        }

        /// <summary>
        /// Only consecutive equal ids merge: ids A, A, B, A make three groups holding 2, 1 and 1
        /// hits.
        /// </summary>
        private void CountGroup(int group, int touchIndex)
        {
            if (_groups.Count == 0)
            {
                _groups.Add(new PuzzleControlsGroup(group));
            }
            else if (_groups[_groups.Count - 1].Group != group)
            {
                _groups.Add(new PuzzleControlsGroup(group));
            }

            _groups[_groups.Count - 1].Count(touchIndex);
        }

        /// <summary>
        /// Returns the cell counted last in the group with the most hits. On ties the earlier group
        /// wins, and with no groups buffer entry 0 is returned.
        /// </summary>
        public PuzzleControlsTouch Touch
        {
            get
            {
                int maxCount = 0;
                int maxIndex = 0;
                for (int i = 0; i < _groups.Count; i++)
                {
                    if (_groups[i].CountValue > maxCount)
                    {
                        maxCount = _groups[i].CountValue;
                        maxIndex = _groups[i].TouchIndex;
                    }
                }
                return _touches[maxIndex];
            }
        }

        /// <summary>
        /// True after any RegisterHit since the last Clear, even when no group callback ran.
        /// </summary>
        public bool Valid
        {
            get
            {
                return _count > 0;
            }
        }

    }

    /// <summary>
    /// One run of consecutive hits sharing a group id; it counts the hits and keeps the buffer
    /// index of the latest.
    /// </summary>
    class PuzzleControlsGroup
    {
        private int _group;
        private int _count;
        private int _touchIndex;

        public PuzzleControlsGroup(int group)
        {
            _group = group;
            _count = 0;
        }

        public void Count(int touchIndex)
        {
            _count++;
            _touchIndex = touchIndex;
        }

        public int Group
        {
            get
            {
                return _group;
            }
        }

        public int CountValue
        {
            get
            {
                return _count;
            }
        }

        public int TouchIndex
        {
            get
            {
                return _touchIndex;
            }
        }
    }

    /// <summary>
    /// Mutable cell record passed to RotateFromVoxelClick. Active is set by a single-finger touch
    /// start and cleared on touch-up or when a swipe is consumed, and AltControls marks a start
    /// that hit nothing.
    /// </summary>
    public class PuzzleControlsTouch
    {
        public bool Active;
        public bool AltControls;
        public int X;
        public int Y;
        public int Z;
    }
} // namespace Tortavel.Kubiko.Gameplay
