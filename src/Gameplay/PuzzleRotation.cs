using System.Collections.Generic;
using UnityEngine;
using Tortavel.Kubiko.Gameplay.Data;

namespace Tortavel.Kubiko.Gameplay
{
    /// <summary>
    /// One turn of a group of slices (every slice for group -1) by a number of quarter turns.
    /// The first Update uncovers the faces between the turning slices and the rest, the next ones
    /// turn the vertices (all at once when not animated), and the last one turns the voxel array.
    /// Three Update calls finish a turn that is not animated. The speed modifier scales the time a
    /// quarter turn takes: hints and reverts pass 1 / turns to undo (at least 0.2), so long
    /// histories unwind quickly.
    /// </summary>
    public class PuzzleRotation
    {
        private const float quarterTurnDuration = 0.25f;

        private enum State
        {
            Start,
            Turning,
            Finishing,
            Done
        }

        private RotationAxis _axis;
        private int _direction;
        private int _steps;
        private int[] _slices;
        private bool _animated;
        private float _speedModifier;
        private bool _hint;
        private bool _regenerateMeshWhenComplete;
        private bool _fillMeshData;

        private State _state = State.Start;
        private float _angle;
        private bool _meshRegenerationPending;
        private List<Voxel> _borderVoxels = new List<Voxel>();

        public PuzzleRotation(RotationAxis axis, int direction, int steps, int group, int[][] groups, VoxelsData data, bool animated, float speedModifier, bool hint, bool regenerateMeshWhenComplete, bool fillMeshData)
        {
            _axis = axis;
            _direction = direction;
            _steps = steps;
            _animated = animated;
            _speedModifier = speedModifier;
            _hint = hint;
            _regenerateMeshWhenComplete = regenerateMeshWhenComplete;
            _fillMeshData = fillMeshData;

            if (group < 0)
            {
                _slices = new int[data.Size];
                for (int i = 0; i < data.Size; i++)
                {
                    _slices[i] = i;
                }
            }
            else
            {
                _slices = groups[group];
            }
        }

        public void Update(float dt, VoxelsData data)
        {
            switch (_state)
            {
                case State.Start:
                    if (_animated)
                    {
                        UncoverFaces(data);
                    }
                    _state = State.Turning;
                    break;

                case State.Turning:
                    float target = 90f * _steps;
                    float step = _animated ? dt * 90f / (quarterTurnDuration * _speedModifier) : target;
                    step = Mathf.Min(step, target - _angle);
                    foreach (int slice in _slices)
                    {
                        data.RotateVoxels(slice, _axis, Angles(step), Vector3.zero, false);
                    }
                    _angle += step;
                    if (_angle >= target)
                    {
                        _state = State.Finishing;
                    }
                    break;

                case State.Finishing:
                    foreach (int slice in _slices)
                    {
                        data.QueueRotation(_axis, _direction, slice, false, false, _steps);
                    }
                    data.PerformRotations(_fillMeshData);
                    _meshRegenerationPending = _regenerateMeshWhenComplete;
                    _state = State.Done;
                    break;
            }
        }

        /// <summary>
        /// Covers the faces uncovered for the turn again and rebuilds the mesh data.
        /// </summary>
        public void RegenerateMesh(VoxelsData data)
        {
            foreach (Voxel voxel in _borderVoxels)
            {
                voxel.ResetBorder();
            }
            _borderVoxels.Clear();
            data.FillMeshData();
            _meshRegenerationPending = false;
        }

        /// <summary>
        /// The turn of the vertices that matches the turn of the voxel array: the array turns the
        /// way the voxels' own axes turn, whose Z axis points the other way, which flips the
        /// X and Y turns.
        /// </summary>
        private Vector3 Angles(float degrees)
        {
            switch (_axis)
            {
                case RotationAxis.X:
                    return new Vector3(degrees * _direction, 0f, 0f);
                case RotationAxis.Y:
                    return new Vector3(0f, -degrees * _direction, 0f);
                default:
                    return new Vector3(0f, 0f, degrees * _direction);
            }
        }

        /// <summary>
        /// Draws the faces between the turning slices and their neighbours while the turn runs.
        /// </summary>
        private void UncoverFaces(VoxelsData data)
        {
            int first = _slices[0];
            int last = _slices[_slices.Length - 1];
            SetBorders(data, first - 1, true, false);
            SetBorders(data, last + 1, false, true);
            // The turning edge slices show their faces towards the neighbouring slices.
            if (first == last)
            {
                SetBorders(data, first, last < data.Size - 1, first > 0);
            }
            else
            {
                SetBorders(data, first, false, first > 0);
                SetBorders(data, last, last < data.Size - 1, false);
            }
            data.FillMeshData();
        }

        /// <summary>
        /// Marks the voxels of a slice to draw their face on the positive side (towardsPositive) or
        /// the negative side (towardsNegative) of the axis.
        /// </summary>
        private void SetBorders(VoxelsData data, int slice, bool towardsPositive, bool towardsNegative)
        {
            if (slice < 0 || slice >= data.Size || (!towardsPositive && !towardsNegative))
            {
                return;
            }
            foreach (Voxel voxel in data.Voxels(slice, _axis))
            {
                if (voxel != null)
                {
                    voxel.SetBorder(_axis, towardsPositive, towardsNegative);
                    _borderVoxels.Add(voxel);
                }
            }
        }

        public bool Complete
        {
            get { return _state == State.Done; }
        }

        public bool MeshRegenerationPending
        {
            get { return _meshRegenerationPending; }
        }

        public bool Hint
        {
            get { return _hint; }
        }
    }
}
