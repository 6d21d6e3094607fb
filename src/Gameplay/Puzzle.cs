/*
 * Runs one voxel puzzle level. Init loads the voxel data, builds a mesh with filter, renderer and
 * collider, wires the control events, then scrambles the puzzle, either from a stored step string
 * or with random rotations. Player input, undo, hints and auto-revert each start at most one
 * animated PuzzleRotation at a time, held in _rotation, and each call to Cycle advances it,
 * redraws the mesh, refreshes the collider and checks whether the voxels are assembled. Every
 * rotation, scrambling steps included, is pushed onto _rotationsHistory; undo, hint and revert
 * replay the newest entry in reverse and pop it. State flags are forwarded to PuzzleControls after
 * every change, and completion raises Complete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Tortavel.Kubiko.Data;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Gameplay.Data;
using Tortavel.Kubiko.Data.GameData.Models;

namespace Tortavel.Kubiko.Gameplay
{
    public class Puzzle : MonoBehaviour
    {
        private const float pixelSize = 1f;
        private const bool revertEnabled = true;
        /// <summary>
        /// Since this is false, scrambling runs, completion is handled and the D-key history dump
        /// in Cycle is off.
        /// </summary>
        private const bool puzzleMode = false;
        /// <summary>
        /// Step strings separate steps with '|' and the fields axis,group,direction,steps with ',',
        /// e.g. "Y,2,1,1|X,0,-1,1".
        /// </summary>
        private const char stepInfoSeparator = ',';
        private const char stepSeparator = '|';
        
        [SerializeField] private Material _material;
        [SerializeField] private CameraCrane _cameraCrane;
        [SerializeField] private Background _background;

        private MeshRenderer _renderer;
        private MeshFilter _filter;
        private Mesh _mesh;
        private MeshCollider _collider;
        private Transform _transform;

        protected LevelData _info;
        private VoxelsData _data;
        /// <summary>
        /// The rotation now animating, or null; while it is set, new rotations, undo, hint and
        /// revert requests are all refused, so only one runs at a time.
        /// </summary>
        private PuzzleRotation _rotation;
        private PuzzleControls _controls;

        private bool _completed;
        private bool _started;
        private bool _hintMode;
        private bool _revertMode;
        private bool _paused;
        /// <summary>
        /// Nesting counter for Pause and Resume; Resume clamps it back to zero.
        /// </summary>
        private int _pauseCount;

        /// <summary>
        /// Number of history entries, counted from the oldest, that a hint replay unwinds down to;
        /// starts at the scramble length and each Hint lowers it by one.
        /// </summary>
        private int _hintsOffset;
        /// <summary>
        /// Set when Hint is called during a running hint replay; Cycle starts that Hint once the
        /// replay ends.
        /// </summary>
        private bool _queueHintUse;

        //statistics
        private float _timer;       //time spent solving the puzzle
        private int _rotations;     //number of rotations including randomizer and hints
        private int _randomRotations;//number of random rotations
        private int _undos;         //number of clicks on undo button
        private int _maxRotations;  //maximum player can use
        /// <summary>
        /// All applied rotations in order, scramble steps first; undo, hint and revert pop from the
        /// end.
        /// </summary>
        private List<Rotation> _rotationsHistory;
        /// <summary>
        /// Gets one entry per successful Hint; its Count feeds PlayerRotatons.
        /// </summary>
        private List<int> _hintsUsed;

        #region delegates
        /// <summary>
        /// Raised on every add to or removal from the rotation history, including each scramble
        /// step.
        /// </summary>
        public event Action PuzzleRotate;
        /// <summary>
        /// Arguments are level id, seconds spent, the _rotations count and the hints list.
        /// </summary>
        public event Action<int, float, int, List<int>> Complete;

        #endregion

        public virtual void Init(LevelData info)
        {
            //setup required variables
            _info = info;
            _transform = transform;
            _rotationsHistory = new List<Rotation>();
            _hintsUsed = new List<int>();
            _maxRotations = _info.MaxRotations;

            //setup camera and background
            float backgroundDistance = _info.BackgroundDistance * info.Scale;
            _cameraCrane.SetSize(_info.CameraSize);
            _cameraCrane.SetFocusPoint(_transform.position, _info.DOFOffsetHeight, _info.DOFOffsetDistance, _info.DOFAperture);
            _cameraCrane.SetAngle(_info.CameraAngleX);
            _cameraCrane.SetMinRotationAngle(backgroundDistance);
            _background.Init(backgroundDistance, info.Background);
            
            //load and generate puzzle model
            _data = new VoxelsData(_info.Filename, _info.DataFormat); //Load the puzzle voxel data
            _mesh = new Mesh();
            _mesh.name = "Puzzle";

            _mesh.vertices = _data.Vertices;
            _mesh.triangles = _data.Triangles;
            _mesh.colors = _data.Colors;

            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
            // Vertices are rewritten on every tick of a rotation, so the mesh is flagged for
            // frequent updates.
            _mesh.MarkDynamic();


            //add required components
            _filter = gameObject.AddComponent<MeshFilter>();
            _filter.mesh = _mesh;

            _renderer = gameObject.AddComponent<MeshRenderer>();
            _renderer.material = _material;

            _collider = gameObject.AddComponent<MeshCollider>();
            // Non-convex keeps the collider the exact shape of the mesh rather than a hull.
            _collider.convex = false;
            _collider.sharedMesh = _mesh;

            //setup inputs
            _controls = new PuzzleControls(_data.Offset, _info.Scale, GroupFromTouch);
            // Must come after the mesh and collider exist, because scrambling redraws the mesh and
            // rebuilds the collider.
            ApplyRotations();
            CreateEventListeners();

            // These must follow the creation of _controls, since each setter forwards the whole
            // state to it.
            SetCompleted(false);
            SetStarted(true);
            SetHintMode(false);
            SetPaused(false);

            _transform.localScale = Vector3.one * info.Scale;
        }

        /// <summary>
        /// Stored step strings with at least as many steps as the difficulty asks for are
        /// candidates; if any exist, a coin flip chooses between one of them and a random scramble,
        /// otherwise a random scramble is used. Example: difficulty 6 with stored strings of 4 and
        /// 8 steps leaves only the 8-step one.
        /// </summary>
        protected virtual void ApplyRotations()
        {
            if (!PuzzleMode)
            {
                int steps = DifficultyManager.Instance.GetNumberOfRandomRotations();

                List<string> applicableRotations = new List<string>();
                if(_info.Rotations != null && _info.Rotations.Length > 0)
                {
                    for (int i=0; i<_info.Rotations.Length; i++)
                    {
                        string[] nsteps = _info.Rotations[i].Split(stepSeparator);
                        if (nsteps.Length >= steps)
                        {
                            applicableRotations.Add(_info.Rotations[i]);
                        }
                    }
                }

                if(applicableRotations.Count > 0)
                {
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        InitialRotation(applicableRotations[UnityEngine.Random.Range(0, applicableRotations.Count)]);
                    }
                    else
                    {
                        RandomRotation(DifficultyManager.Instance.GetNumberOfRandomRotations());
                    }
                }
                else
                {
                    RandomRotation(DifficultyManager.Instance.GetNumberOfRandomRotations()); //scramble the puzzle for the player
                }
            }
        }

        /// <summary>
        /// Unhooks the control events before the controls themselves are destroyed.
        /// </summary>
        public void Destroy()
        {
            RemoveEventListeners();
            _controls.Destroy();
        }

        /// <summary>
        /// While paused, nothing advances, the timer included. Otherwise an animating rotation is
        /// advanced and drawn; when none runs, at most one of a hint step, a queued Hint or a
        /// revert step is started. The timer also runs during animations.
        /// </summary>
        public void Cycle(float dt)
        {
            if (Paused)
            {
                return;
            }

            if(PuzzleMode && Input.GetKeyDown(KeyCode.D))
            {
                LogRotationsHistory();
            }

            if (_rotation != null)
            {
                _rotation.Update(dt, _data);
                // The deferred mesh rebuild happens before the redraw, so the final frame shows
                // the rebuilt data.
                if (_rotation.Complete && _rotation.MeshRegenerationPending)
                {
                    _rotation.RegenerateMesh(_data);
                }
                // Normals are left for the recalculation at the end of this branch.
                RedrawMesh(_data, false, false);

                if (_rotation.Complete)
                {
                    // Assembly is only checked once a rotation has fully finished, not
                    // mid-animation.
                    AssembleDirection assembled = _data.Assembled;
                    if (assembled != AssembleDirection.None)
                    {
                        CompletePuzzle(assembled);
                    }
                    else if(!_rotation.Hint)
                    {
                        // Intermediate hint-replay steps skip this refresh. Setting null first
                        // makes reassigning the same mesh rebuild the collider from the new
                        // vertices.
                        _collider.sharedMesh = null;
                        _collider.sharedMesh = _mesh;
                    }

                    _rotation = null;
                }
                _mesh.RecalculateNormals();
            }
            else if (HintMode)
            {
                // Keeps unwinding history while hint mode is on; DisplayHint turns it off on
                // reaching _hintsOffset.
                DisplayHint();
            }
            else if(_queueHintUse)
            {
                _queueHintUse = false;
                Hint();
            }
            else if(RevertEnabled && RevertMode && !Completed)
            {
                Revert();
            }
            else if(RevertEnabled && RotationsLeft <= 0 && !Completed)
            {
                Revert();
            }

            if(Started && !Completed)
            {
                _timer += dt;
            }
        }

        /// <summary>
        /// Undoes only the player's last move, with speed modifier 0.5, and only while nothing
        /// animates; returns false if no undo started. The popped entry no longer counts in
        /// PlayerRotatons, but _rotations is not reduced.
        /// </summary>
        public bool Undo()
        {
            if(PlayerRotatons > 0 && _rotation == null)
            {
                Rotation rotation = _rotationsHistory[_rotationsHistory.Count - 1];
                bool executed = UndoRotation(rotation, 0.5f, false);

                if(executed)
                {
                    _undos++;
                    RemoveRotationFromHistory();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// During a running hint replay, the request is queued for Cycle and false is returned.
        /// Otherwise the offset drops by one, not below zero, so the replay undoes all player moves
        /// plus one scramble step; if no undo can start, the old offset is restored and no hint is
        /// recorded. Example: 5 scramble steps and 3 moves give 8 entries; the offset goes from 5
        /// to 4 and 4 rotations are undone, one per finished animation.
        /// </summary>
        public bool Hint()
        {
            if(HintMode)
            {
                _queueHintUse = true;
                return false;
            }

            int hintsOffset = _hintsOffset;
            _hintsOffset--;
            if(_hintsOffset < 0)
            {
                _hintsOffset = 0;
            }

            bool success = DisplayHint();
            if (success)
            {
                _hintsUsed.Add(1);
            }
            else
            {
                _hintsOffset = hintsOffset;
            }
            return success;
        }

        /// <summary>
        /// Starts one reverse rotation of the newest entry while more than _hintsOffset entries
        /// remain. The speed factor is 1 divided by the history length, floored at 0.2: 4 entries
        /// give 0.25, 10 give 0.2. The hint flag is true except on the last step down to the
        /// offset, so only that step refreshes the collider in Cycle.
        /// </summary>
        private bool DisplayHint()
        {
            if(_rotationsHistory.Count > _hintsOffset)
            {
                float time = 1f / _rotationsHistory.Count;
                if(time < 0.2f)
                {
                    time = 0.2f;
                }
                Rotation rotation = _rotationsHistory[_rotationsHistory.Count - 1];
                bool executed = UndoRotation(rotation, time, _rotationsHistory.Count - 1 > _hintsOffset);

                if(executed)
                {
                    RemoveRotationFromHistory();
                    SetHintMode(true);
                    return true;
                }
                else
                {
                    SetHintMode(false);
                    return false;
                }
            }

            SetHintMode(false);
            return false;
        }

        /// <summary>
        /// Works like DisplayHint, but stops at the scramble length, so every player move is undone
        /// and the scrambled start returns. RevertMode stays on while steps start and is cleared
        /// once none can.
        /// </summary>
        private bool Revert()
        {
            if(!RevertEnabled || Completed)
            {
                return false;
            }

            if (_rotationsHistory.Count > _randomRotations)
            {
                float time = 1f / _rotationsHistory.Count;
                if(time < 0.2f)
                {
                    time = 0.2f;
                }
                Rotation rotation = _rotationsHistory[_rotationsHistory.Count - 1];
                bool executed = UndoRotation(rotation, time, _rotationsHistory.Count - 1 > _randomRotations);

                if(executed)
                {
                    RemoveRotationFromHistory();
                    SetRevertMode(true);
                    return true;
                }
                else
                {
                    SetRevertMode(false);
                    return false;
                }
            }

            SetRevertMode(false);
            return false;
        }

        /// <summary>
        /// Counted, so nested Pause calls need as many Resume calls before Cycle runs again.
        /// </summary>
        public void Pause()
        {
            Debug.Log("Pause");
            _pauseCount++;
            if(_pauseCount > 0)
            {
                SetPaused(true);
            }
        }

        public void Resume()
        {
            _pauseCount--;
            Debug.Log("Resume");
            if(_pauseCount <= 0)
            {
                SetPaused(false);
                _pauseCount = 0;
            }
        }

        /// <summary>
        /// Guarded so completion is handled once per level. Left, Right and Back tween the local
        /// rotation to a fixed angle over 1.25 seconds (Back takes twice as long); other directions
        /// leave the rotation as is. The completion sound plays only when Complete has a listener.
        /// </summary>
        private void CompletePuzzle(AssembleDirection direction)
        {
            if (Completed || !Started || PuzzleMode)
            {
                return;
            }

            float time = 1.25f;

            switch (direction)
            {
                case AssembleDirection.Left:
                    iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 90, 0), "time", time, "islocal", true));
                    break;
                case AssembleDirection.Right:
                    iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, -90, 0), "time", time, "islocal", true));
                    break;
                case AssembleDirection.Back:
                    iTween.RotateTo(gameObject, iTween.Hash("rotation", new Vector3(0, 180, 0), "time", time * 2, "islocal", true));
                    break;
            }


            SetCompleted(true);
            _cameraCrane.StartRotation();
            if (Complete != null)
            {
                Complete(_info.id, _timer, _rotations, _hintsUsed);

                if (DarkTonic.MasterAudio.MasterAudio.Ready)
                {
                    DarkTonic.MasterAudio.MasterAudio.PlaySound(AudioLibrary.Instance.SoundPuzzleComplete);
                }
            }
        }

        /// <summary>
        /// Vertices are always rewritten; triangles and colors only when the data reports a new
        /// mesh or the vertex count changed. Clearing first ensures old triangles never index
        /// vertices the new array lacks.
        /// </summary>
        private void RedrawMesh(VoxelsData data, bool optimize, bool recalculateNormals)
        {
            bool newMesh = data.NewMeshData;
            Vector3[] vertices = data.Vertices;
            if (vertices.Length != _mesh.vertexCount)
            {
                newMesh = true;
            }

            if (newMesh)
            {
                _mesh.Clear();
            }

            _mesh.vertices = data.Vertices;

            if (newMesh)
            {
                _mesh.triangles = data.Triangles;
                _mesh.colors = data.Colors;
            }

            if (optimize)
            {
                _mesh.Optimize();
            }

            if (recalculateNormals)
            {
                _mesh.RecalculateNormals();
            }
        }

        /// <summary>
        /// Returns the axis if the level allows it, otherwise swaps X and Z when the other is
        /// allowed. Y has no substitute, and None tells callers to drop the input.
        /// </summary>
        private RotationAxis ConvertAxisToSupported(RotationAxis axis)
        {
            //check if specified axis is supported
            if(_info.RotationAllowed(axis))
            {
                return axis;
            }

            //convert unsupported x axis rotations to z axis
            if (axis == RotationAxis.X && _info.RotationAllowed(RotationAxis.Z))
            {
                return RotationAxis.Z;
            }
			
			if (axis == RotationAxis.Z && _info.RotationAllowed(RotationAxis.X))
            {
                return RotationAxis.X;
            }

            return RotationAxis.None;
        }

        /// <summary>
        /// Applies a stored scramble at once. Each step with at least four fields is parsed,
        /// recorded in history and advanced by three zero-length Update calls instead of being
        /// animated through Cycle; it does not add to _rotations. Unknown axis letters fall back to
        /// X, and numbers that fail to parse become 0.
        /// </summary>
        protected void InitialRotation(string stepsString)
        {
            string[] stepsArr = stepsString.Split(stepSeparator);
            _randomRotations = stepsArr.Length;
            _hintsOffset = stepsArr.Length;

            PuzzleRotation rotation;
            RotationAxis axis;
            int direction = 0;
            int group = 0;
            int steps = 0;
            for(int i=0; i<stepsArr.Length; i++)
            {
                string step = stepsArr[i];
                string[] stepInfo = step.Split(stepInfoSeparator);
                if(stepInfo.Length >= 4)
                {
                    switch (stepInfo[0])
                    {
                        case "X": axis = RotationAxis.X; break;
                        case "Y": axis = RotationAxis.Y; break;
                        case "Z": axis = RotationAxis.Z; break;
                        default: axis = RotationAxis.X; break;
                    }

                    int.TryParse(stepInfo[1],              out group);
                    int.TryParse(stepInfo[2],              out direction);
                    int.TryParse(stepInfo[3],              out steps);

                    int[][] groups = _info.Groups(axis);

                    rotation = new PuzzleRotation(axis, direction, steps, group, groups, _data, false, 1, false, false, (i == stepsArr.Length - 1));
                    AddRotationToHistory(new Rotation(axis, direction, steps, group));

                    rotation.Update(0, _data);
                    rotation.Update(0, _data);
                    rotation.Update(0, _data);
                }
            }

            // Normals and the collider are refreshed once after all steps, not per step.
            if(stepsArr.Length > 0)
            {
                RedrawMesh(_data, false, true);
                _collider.sharedMesh = null;
                _collider.sharedMesh = _mesh;
            }
        }

        /// <summary>
        /// Builds a random scramble of the given length and applies it like InitialRotation. The
        /// first step is a Y rotation of the last group with direction 1. Later steps pick an
        /// allowed axis unlike the previous one, keeping the last pick after 20 tries, and a
        /// direction unlike the previous one within 10 tries, with a random group and the level's
        /// step count for that axis.
        /// </summary>
        private void RandomRotation(int steps)
        {
            bool first = true;

            _randomRotations = steps;
            _hintsOffset = steps;

            PuzzleRotation rotation;
            RotationAxis axis;
            RotationAxis previousAxis = RotationAxis.Z;
            int dir, loops;
            int prevdir = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
            
            for (int i=0; i<steps; i++)
            {
                if(first)
                {
                    axis = RotationAxis.Y;
                }
                else
                {
                    loops = 0;
                    do
                    {
                        switch (UnityEngine.Random.Range(0, 3))
                        {
                            case 0: axis = RotationAxis.X; break;
                            case 1: axis = RotationAxis.Y; break;
                            case 2: axis = RotationAxis.Z; break;
                            default: axis = RotationAxis.Z; break;
                        }
                        loops++;
                        if(axis != previousAxis && _info.RotationAllowed(axis))
                        {
                            break;
                        }
                    } while (loops < 20);
                }

                if(first)
                {
                    dir = 1;
                }
                else
                {
                    loops = 0;
                    do
                    {
                        dir = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
                        loops++;
                    } while (dir == prevdir && loops < 10);
                }

                int[][] groups = _info.Groups(axis);
                int group = UnityEngine.Random.Range(0, groups.Length);
                int rotationSteps = _info.RotationSteps(axis);

                if(first)
                {
                    group = groups.Length - 1;
                }

                rotation = new PuzzleRotation(axis, dir, rotationSteps, group, groups, _data, false, 1, false, false, (i == steps - 1));
                AddRotationToHistory(new Rotation(axis, dir, rotationSteps, group));

                rotation.Update(0, _data);
                rotation.Update(0, _data);
                rotation.Update(0, _data);


                previousAxis = axis;
                prevdir = dir;
                first = false;
            }

            if(steps > 0)
            {
                RedrawMesh(_data, false, true);
                _collider.sharedMesh = null;
                _collider.sharedMesh = _mesh;
            }
        }

        #region rotation methods
        private int GroupFromTouch(PuzzleControlsTouch touch, RotationAxis axis)
        {
            return _info.GroupFromPosition(touch.X, touch.Y, touch.Z, axis);
        }

        private void RotateFromVoxelClick(PuzzleControlsTouch touch, RotationAxis axis, float direction)
        {
            RotateFromVoxelClick(touch.X, touch.Y, touch.Z, axis, direction);
        }

        /// <summary>
        /// Any positive direction becomes 1, zero or negative becomes -1; the group is the one
        /// holding the clicked voxel on the possibly substituted axis.
        /// </summary>
        private void RotateFromVoxelClick(int x, int y, int z, RotationAxis axis, float direction)
        {
            if (_rotation != null)
            {
                return;
            }
            axis = ConvertAxisToSupported(axis);
            if (axis == RotationAxis.None)
            {
                return;
            }
            int[][] groups = _info.Groups(axis);
            int group = _info.GroupFromPosition(x, y, z, axis);
            int dir = ((direction > 0) ? 1 : -1);
            int steps = _info.RotationSteps(axis);

            Rotate(axis, dir, steps, group, groups);
        }

        /// <summary>
        /// The normalised screen coordinate picks the layer: x for the X and Z axes, y for Y.
        /// Example: 7 groups and x = 0.5 give floor(0.499 × 7) = 3.
        /// </summary>
        private void RotateFromScreenGesture(float x, float y, RotationAxis axis, float direction)
        {
            if (_rotation != null)
            {
                return;
            }
            axis = ConvertAxisToSupported(axis);
            if (axis == RotationAxis.None)
            {
                return;
            }
            float pos = 0;
            switch (axis)
            {
                case RotationAxis.X: pos = x; break;
                case RotationAxis.Y: pos = y; break;
                case RotationAxis.Z: pos = x; break;
                default: pos = x; break;
            }

            pos = pos - 0.001f; //floor max value ends up in seven, 0000001 below 1 ends up in layer 6 instead. i know its ugly, but it works... fore now
            if (pos < 0)
            {
                pos = 0;
            }
            else if (pos > 1)
            {
                pos = 1;
            }

            int[][] groups = _info.Groups(axis);
            int group = Mathf.FloorToInt(pos * groups.Length);
            int dir = ((direction > 0) ? 1 : -1);
            int steps = _info.RotationSteps(axis);

            Rotate(axis, dir, steps, group, groups);
        }

        /// <summary>
        /// Passes group -1. The step count is raised to at least the level's value for the axis, so
        /// a smaller or zero count gets that value.
        /// </summary>
        private void RotateWholeObject(RotationAxis axis, int dir, int steps = 0)
        {
            if (_rotation != null)
            {
                return;
            }
            axis = ConvertAxisToSupported(axis);
            if (axis == RotationAxis.None)
            {
                return;
            }

            if (_info.RotationSteps(axis) > steps)
            {
                steps = _info.RotationSteps(axis);
            }

            Rotate(axis, dir, (steps != 0) ? steps : _info.RotationSteps(axis), -1, _info.Groups(axis));
        }


        /// <summary>
        /// Every input path ends here. The move is recorded in history and counted in _rotations
        /// before the animation starts, so PuzzleRotate listeners see it at once.
        /// </summary>
        protected virtual void Rotate(RotationAxis axis, int dir, int steps, int group, int[][] groups)
        {
            if (_rotation != null)
            {
                return;
            }

            if (DarkTonic.MasterAudio.MasterAudio.Ready)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(AudioLibrary.Instance.SoundGUISwoosh);
            }

            _rotation = new PuzzleRotation(axis, dir, steps, group, groups, _data, true, 1, false, true, true);
            AddRotationToHistory(new Rotation(axis, dir, steps, group));
            _rotations++;
        }

        /// <summary>
        /// Starts the inverse of a recorded rotation via ReverseDirection. It leaves history alone,
        /// so callers pop the entry only when this returns true. Refused while another rotation
        /// runs or when the axis is not allowed.
        /// </summary>
        private bool UndoRotation(Rotation rotation, float speedModifier, bool hint)
        {
            if(_rotation != null)
            {
                return false;
            }
            if (!_info.RotationAllowed(rotation.Axis))
            {
                return false;
            }

            if(DarkTonic.MasterAudio.MasterAudio.Ready)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(AudioLibrary.Instance.SoundGUISwoosh);
            }

            int[][] groups = _info.Groups(rotation.Axis);
            _rotation = new PuzzleRotation(rotation.Axis, rotation.ReverseDirection, rotation.Steps, rotation.Group, groups, _data, true, speedModifier, hint, true, true);
            return true;
        }
        #endregion

        #region rotation history
        private void AddRotationToHistory(Rotation rotation)
        {
            _rotationsHistory.Add(rotation);
            if (PuzzleRotate != null)
            {
                PuzzleRotate();
            }
        }

        /// <summary>
        /// Index -1 means the newest entry; every caller uses that default.
        /// </summary>
        private void RemoveRotationFromHistory(int index = -1)
        {
            if(index < 0)
            {
                index = _rotationsHistory.Count - 1;
            }

            _rotationsHistory.RemoveAt(index);

            if (PuzzleRotate != null)
            {
                PuzzleRotate();
            }
        }
        #endregion

        /// <summary>
        /// Paired with RemoveEventListeners, which Destroy calls.
        /// </summary>
        private void CreateEventListeners()
        {
            _controls.RotateWholeObject += RotateWholeObject;
            _controls.RotateCamera += RotateCamera;
            _controls.RotateFromVoxelClick += RotateFromVoxelClick;
            _controls.RotateFromScreenGesture += RotateFromScreenGesture;
        }

        private void RemoveEventListeners()
        {
            _controls.RotateWholeObject -= RotateWholeObject;
            _controls.RotateCamera -= RotateCamera;
            _controls.RotateFromVoxelClick -= RotateFromVoxelClick;
            _controls.RotateFromScreenGesture -= RotateFromScreenGesture;
        }

        private void RotateCamera(float dx, float dy)
        {
            _cameraCrane.Rotate(dx, dy);
        }

        #region Puzzle stats

        public float Time
        {
            get { return _timer; }
        }

        public int Rotations
        {
            get { return _rotations; }
        }

        public int RandomRotations
        {
            get { return _randomRotations; }
        }

        /// <summary>
        /// History length minus the scramble plus one per used hint, floored at 0. Example: 5
        /// scramble steps and 3 moves give 3; after a hint unwinds to 4 entries it gives 4 - 5 + 1
        /// = 0.
        /// </summary>
        public int PlayerRotatons
        {
            get
            {
                int n = _rotationsHistory.Count - _randomRotations + _hintsUsed.Count;
                if (n < 0)
                {
                    n = 0;
                }
                return n;
            }
        }

        public int UndosCount
        {
            get { return _undos; }
        }

        /// <summary>
        /// Cycle starts reverting when this reaches zero or below.
        /// </summary>
        public int RotationsLeft
        {
            get { return _maxRotations - PlayerRotatons; }
        }
        #endregion

        #region States
        private bool Completed
        {
            get { return _completed; }
        }

        private bool Started
        {
            get { return _started; }
        }

        private bool HintMode
        {
            get { return _hintMode; }
        }

        private bool RevertMode
        {
            get { return _revertMode; }
        }

        private bool Paused
        {
            get { return _paused; }
        }

        private bool PuzzleMode
        {
            get { return puzzleMode; }
        }

        public bool RevertEnabled
        {
            get { return revertEnabled;}
        }

        private void SetCompleted(bool state)
        {
            _completed = state;
            PropagateStatus();
        }

        private void SetStarted(bool state)
        {
            _started = state;
            PropagateStatus();
        }

        private void SetHintMode(bool state)
        {
            _hintMode = state;
            PropagateStatus();
        }

        private void SetRevertMode(bool state)
        {
            _revertMode = state;
            PropagateStatus();
        }

        private void SetPaused(bool state)
        {
            _paused = state;
            PropagateStatus();
        }

        /// <summary>
        /// Sends the full flag set on every change; revert-enabled and puzzle mode are not sent.
        /// </summary>
        private void PropagateStatus()
        {
            _controls.UpdatePuzzleState(_started, _paused, _completed, _hintMode, _revertMode);
        }
        #endregion

        #region puzzle stats
        /// <summary>
        /// Writes the history in the format InitialRotation reads, e.g. "Y,6,1,1|X,2,-1,1", so a
        /// logged session can be stored as a level scramble.
        /// </summary>
        private void LogRotationsHistory()
        {
            string stepsString = string.Empty;
            for (int i = 0; i < _rotationsHistory.Count; i++)
            {
                Rotation step = _rotationsHistory[i];
                stepsString += step.Axis.ToString() + stepInfoSeparator + step.Group + stepInfoSeparator + step.Direction + stepInfoSeparator + step.Steps;
                if (i < _rotationsHistory.Count - 1)
                {
                    stepsString += stepSeparator;
                }
            }
            Debug.Log(stepsString);
        }
        #endregion
    }
}
