/*
 * Parses a VOX binary loaded from Resources into MagicaVoxelData. Read wraps the asset's bytes in
 * a reader, and FromMagica walks the chunks in sequence. SIZE sets the reported size and decides
 * whether coordinates are halved, XYZI creates the voxels, RGBA supplies a palette, and other
 * chunks are skipped by their declared size. Afterwards each voxel's color comes from the file's
 * palette or from a 256-entry default palette, which is loaded once from the default_palette
 * resource and kept in a static field.
 */
using System.IO;
using UnityEngine;

namespace Tortavel.Kubiko.Gameplay.Data.Import {

    public class MagicaVoxelReader {

        /// <summary>
        /// Built on first parse and shared by every later call; each entry takes three bytes, with
        /// alpha set to 255.
        /// </summary>
        private static Color32[] defaultPalette;

        public static MagicaVoxelData Read(string filename) {
            TextAsset file = Resources.Load<TextAsset>(filename);
            Stream stream = new MemoryStream(file.bytes);
            BinaryReader br = new BinaryReader(stream);
            return FromMagica(br);
        }

        private static MagicaVoxelData FromMagica(BinaryReader stream) {
            if (defaultPalette == null) {
                TextAsset file = Resources.Load<TextAsset>("default_palette");
                Stream paletteStream = new MemoryStream(file.bytes);
                BinaryReader paletteReader = new BinaryReader(paletteStream);
                defaultPalette = new Color32[256];
                for (int i = 0; i < 256; i++) {
                    byte r = paletteReader.ReadByte();
                    byte g = paletteReader.ReadByte();
                    byte b = paletteReader.ReadByte();
                    defaultPalette[i] = new Color32(r, g, b, 255);
                }
            }

            Color32[] palette = null;

            MagicaVoxel[] voxels = null;
            int size = 1;
            // Any header other than "VOX " skips parsing and returns a null voxel array with size
            // 1.
            string header = new string(stream.ReadChars(4));
            stream.ReadInt32(); // version

            if (header == "VOX ") {

                int sizeX = 0;
                int sizeY = 0;
                bool subsample = false;

                // Each chunk header holds an id, a content size and a children size. Only the
                // content is read or skipped, so child chunks are reached as following chunks in
                // this same loop.
                while (stream.BaseStream.Position < stream.BaseStream.Length) {
                    char[] chunkName = stream.ReadChars(4);
                    int chunkSize = stream.ReadInt32();
                    stream.ReadInt32(); // child chunk size
                    string chunkId = new string(chunkName);
                    // Get the size of the model
                    if (chunkId == "SIZE") {
                        sizeX = stream.ReadInt32();
                        sizeY = stream.ReadInt32();
                        stream.ReadInt32(); // sizeZ
                        size = sizeX;
                        // X or Y above 32 halves all coordinates; SIZE has to come before XYZI for
                        // this to apply.
                        if (sizeX > 32 || sizeY > 32) {
                            subsample = true;
                        }

                        // Skips any content after the three 4-byte extents.
                        stream.ReadBytes(chunkSize - 12);
                        // Get voxel data and build our model
                    } else if (chunkId == "XYZI") {
                        int numVoxels = stream.ReadInt32();
                        voxels = new MagicaVoxel[numVoxels];
                        for (int i = 0; i < voxels.Length; i++) {
                            voxels[i] = new MagicaVoxel(stream, subsample);
                        }
                        // Load the color palette
                    } else if (chunkId == "RGBA") {
                        // Reads exactly 256 RGBA entries, whatever chunkSize says.
                        palette = new Color32[256];
                        for (int i = 0; i < 256; i++) {
                            byte r = stream.ReadByte();
                            byte g = stream.ReadByte();
                            byte b = stream.ReadByte();
                            byte a = stream.ReadByte();
                            palette[i] = new Color32(r, g, b, a);
                        }
                    } else {
                        stream.ReadBytes(chunkSize);
                    }
                }

                // Stop if no voxel data 
                if (voxels.Length == 0) {
                    return new MagicaVoxelData(voxels, size);
                }

                for (int i = 0; i < voxels.Length; i++) {
                    // Voxel palette indices start at 1: index 1 maps to entry 0.
                    voxels[i].color = palette != null ? palette[voxels[i].colorIndex - 1] : defaultPalette[voxels[i].colorIndex - 1];
                }
            }

            // Return voxel data
            return new MagicaVoxelData(voxels, size);
        }

    }

} // namespace Tortavel.Kubiko.Gameplay.Data.Import
