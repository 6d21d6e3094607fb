/*
 * Parses a binary voxel-matrix file from Resources into the same MagicaVoxelData the VOX reader
 * returns. After six 32-bit header fields, only the first matrix is read: its name is skipped, its
 * X extent becomes the size, and GetColor unpacks each cell's 32-bit color. Cells with zero alpha
 * are dropped. Each remaining cell becomes a voxel whose y is the inverted file Z slice and whose
 * z is the file's row. The header's compression field selects between one value per cell and
 * per-slice run-length encoding.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

namespace Tortavel.Kubiko.Gameplay.Data.Import {
    
    public class QubicleReader {

		public QubicleReader() {
		
		}
		
        public static MagicaVoxelData Read(string filename) {
            TextAsset file = Resources.Load<TextAsset>(filename);
            Stream stream = new MemoryStream(file.bytes);
            BinaryReader br = new BinaryReader(stream);
            return FromQubicle(br);
        }

        private static MagicaVoxelData FromQubicle(BinaryReader stream) {
            List<MagicaVoxel> voxels = new List<MagicaVoxel>();
            int size = 0;

            /* uint32_t	version;// v0.1 = 0x00000100
            enum
            {
                COLOR_FORMAT_RGBA = 0,
                COLOR_FORMAT_BGRA = 1,
            };
            uint32_t	colorFormat;
            enum
            {
                ZAXIS_RIGHT_HANDED = 0,
                ZAXIS_LEFT_HANDED = 1
            };
            uint32_t	zAxisOrientation;
            uint32_t	compressed;
            uint32_t	visibilityMaskEncoded;
            uint32_t	numMatrices;*/
            stream.ReadUInt32(); // version
            stream.ReadUInt32(); // color format 
            stream.ReadUInt32(); // z-axis format 
            // Zero means raw cells; any other value selects the run-length path below.
            uint compressed = stream.ReadUInt32(); // compression 
            stream.ReadUInt32(); // visibility format
            uint numMatrices = stream.ReadUInt32(); // number of matrices

            // With no matrices, the result is an empty voxel array with size 0.
            if (numMatrices > 0) {
                byte length = stream.ReadByte();
                // name of the matrix, useless to us 
                stream.ReadBytes(length); // name of the matrix

                /* uint32_t	sizeX;
                uint32_t	sizeY;
                uint32_t	sizeZ;
                int32_t	positionX;
                int32_t	positionY;
                int32_t	positionZ;*/
                uint sizeX = stream.ReadUInt32();
                uint sizeY = stream.ReadUInt32();
                uint sizeZ = stream.ReadUInt32();
                // A non-cubic matrix only logs a warning; the loops below still use each axis's
                // own extent.
                if (sizeX != sizeY || sizeY != sizeZ) {
                    Debug.LogWarning("The imported level matrix size is not a cube");
                }
                size = (int)sizeX;
                stream.ReadInt32(); // positionX
                stream.ReadInt32(); // positionY
                stream.ReadInt32(); // positionZ

                uint i = 0;
                uint j = 0;
                uint k = 0;
                uint data = 0;
                Color32 color;

                // uncompressed data
                if (compressed == 0) {
                    // Raw cells run X fastest, then Y, then Z. Slice k becomes y = sizeZ - 1 - k,
                    // so with sizeZ 16 the first slice lands at y 15.
                    for (k = 0; k < sizeZ; ++k)
                        for (j = 0; j < sizeY; ++j)
                            for (i = 0; i < sizeX; ++i) {
                                data = stream.ReadUInt32();
                                color = GetColor(data);
                                if (color.a > 0)
									// inverted from the original order
                                    voxels.Add(new MagicaVoxel(i, sizeZ - 1 - k, j, color));
                            }
                }

                // compressed data
                else {

                    // one slice at a time, each ended by the next slice flag
                    k = 0;
                    // Each slice is a run of values that ends with 6. A value of 2 is followed by
                    // a count and a color that is repeated count times, and any other value is one
                    // cell. index restarts at 0 for each slice and splits into i = index % sizeX
                    // and j = index / sizeX; for example, sizeX 8 and index 19 give i 3 and j 2.
                    while (k < sizeZ) {
                        uint index = 0;
                        while (true) {
                            data = stream.ReadUInt32();
                            if (data == 6) // NEXTSLICE_FLAG
                                break;
							else if (data == 2) // RLE flag
                            {
                                uint count = stream.ReadUInt32();
                                data = stream.ReadUInt32();
                                for (uint n = 0; n < count; n++) {
                                    i = index % sizeX;
                                    // Inverted from the original colorder
                                    j = index / sizeX;
                                    index++;
                                    color = GetColor(data);
                                    if (color.a > 0)
                                        voxels.Add(new MagicaVoxel(i, sizeZ - 1 - k, j, color));
                                }
                            }
                            else {
                                i = index % sizeX;
                                // Inverted from the original colorder
                                j = index / sizeX;
                                index++;
                                color = GetColor(data);
                                if (color.a > 0)
                                    voxels.Add(new MagicaVoxel(i, sizeZ - 1 - k, j, color));
                            }
                        }
                        k++;
                    }
                }
            }
            // Return voxel data
            return new MagicaVoxelData(voxels.ToArray(), size);
        }

        /// <summary>
        /// The lowest byte is red, followed by green and blue, with alpha in the top byte;
        /// 0xFF0000FF gives opaque red.
        /// </summary>
        private static Color32 GetColor(uint data) {
            uint r = data & 0xFF;
            uint g = (data >> 8) & 0xFF;
            uint b = (data >> 16) & 0xFF;
            uint a = (data >> 24) & 0xFF;
            return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
        }

    }

} // namespace Tortavel.Kubiko.Gameplay.Data.Import
