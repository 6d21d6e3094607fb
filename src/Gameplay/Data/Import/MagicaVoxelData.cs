/*
 * Holds voxels decoded by the import readers: MagicaVoxel is one cell with integer coordinates, a
 * palette index and a color, and MagicaVoxelData pairs an array of them with the model's edge
 * size.
 */
using System.IO;
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data.Import {

    public class MagicaVoxel {

        private int _x;
        private int _y;
        private int _z;
        private byte _colorIndex;
        private Color32 _color;

        /// <summary>
        /// Reads four bytes in order: x, y, z and a palette index. With subsample, each coordinate
        /// is halved by integer division, so 63 becomes 31. The color stays default until the
        /// reader fills it from a palette.
        /// </summary>
        public MagicaVoxel(BinaryReader stream, bool subsample) {
            _x = subsample ? stream.ReadByte() / 2 : stream.ReadByte();
            _y = subsample ? stream.ReadByte() / 2 : stream.ReadByte();
            _z = subsample ? stream.ReadByte() / 2 : stream.ReadByte();
            _colorIndex = stream.ReadByte();
        }

        /// <summary>
        /// Used when the color is known directly; colorIndex stays 0.
        /// </summary>
        public MagicaVoxel(uint x, uint y, uint z, Color32 color) {
            _x = (int)x;
            _y = (int)y;
            _z = (int)z;
            _color = color;
        }

        public int x {
            get {
                return _x;
            }
        }

        public int y {
            get {
                return _y;
            }
        }

        public int z {
            get {
                return _z;
            }
        }

        public byte colorIndex {
            get {
                return _colorIndex;
            }
        }

        public Color32 color {
            get {
                return _color;
            }
            set {
                _color = value;
            }
        }

    }

    public class MagicaVoxelData {

        /// <summary>
        /// Stores the array passed in; it is not copied.
        /// </summary>
        private MagicaVoxel[] _voxels;
        private int _size;

        public MagicaVoxelData(MagicaVoxel[] voxels, int size) {
            _voxels = voxels;
            _size = size;
        }

        public MagicaVoxel[] Voxels {
            get {
                return _voxels;
            }
        }

        public int Size {
            get {
                return _size;
            }
        }

    }

} // namespace Tortavel.Kubiko.Gameplay.Data.Import
