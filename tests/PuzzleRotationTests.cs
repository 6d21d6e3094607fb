/*
 * Checks that every turn of the crate keeps the voxel array and the generated mesh in step. Turns
 * yields twelve cases: each axis with both directions and groups 1 and -1. Each case turns one way
 * with animation and checks the model is no longer assembled facing front, then turns back without
 * animation and checks that it is. After each turn AssertMeshMatchesArray maps every quad back to
 * a grid cell and compares its colour with the voxel there.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using UnityEngine;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.Gameplay.Data;
using Tortavel.Kubiko.Data.GameData.Models;

namespace Game.Tests
{
    public class PuzzleRotationTests
    {
        /// <summary>
        /// Four one-element arrays holding 0 to 3, passed as the slice list of every turn.
        /// </summary>
        private static readonly int[][] Slices = { new[] { 0 }, new[] { 1 }, new[] { 2 }, new[] { 3 } };

        public static IEnumerable<object[]> Turns()
        {
            foreach (RotationAxis axis in new[] { RotationAxis.X, RotationAxis.Y, RotationAxis.Z })
            {
                foreach (int direction in new[] { 1, -1 })
                {
                    yield return new object[] { axis, direction, 1 };
                    yield return new object[] { axis, direction, -1 };
                }
            }
        }

        [Theory]
        [MemberData(nameof(Turns))]
        public void EachTurnMovesTheArrayAndTheMeshAlike(RotationAxis axis, int direction, int group)
        {
            using (new TestGame())
            {
                VoxelsData data = new VoxelsData("Levels/crate", LevelData.Format.Magica);
                Turn(data, axis, direction, group, true);
                Assert.NotEqual(AssembleDirection.Front, data.Assembled);
                AssertMeshMatchesArray(data);
                Turn(data, axis, -direction, group, false);
                Assert.Equal(AssembleDirection.Front, data.Assembled);
                AssertMeshMatchesArray(data);
            }
        }

        private static void Turn(VoxelsData data, RotationAxis axis, int direction, int group, bool animated)
        {
            PuzzleRotation rotation = new PuzzleRotation(axis, direction, 1, group, Slices, data, animated, 1, false, true, true);
            rotation.Update(1f / 60f, data);
            // On the first animated update of group 1 the mesh carries extra faces. For a size of
            // 4 that gives (6 + 4) * 16 * 4 = 640 vertices instead of 6 * 16 * 4 = 384.
            int uncovered = animated && group == 1 ? 4 : 0;
            Assert.Equal((6 + uncovered) * data.Size * data.Size * 4, data.Vertices.Length);
            int updates = 1;
            while (!rotation.Complete)
            {
                rotation.Update(1f / 60f, data);
                updates++;
            }
            // A turn without animation must complete in exactly three updates; an animated one
            // must take more.
            Assert.True(animated ? updates > 3 : updates == 3);
            // Regenerating after the turn completes brings the mesh back to six faces per side,
            // which AssertMeshMatchesArray then requires.
            rotation.RegenerateMesh(data);
        }

        /// <summary>
        /// Every quad of the mesh lies on the outside of the model, on the cube of the voxel that
        /// now stands there, in that voxel's colour.
        /// </summary>
        private static void AssertMeshMatchesArray(VoxelsData data)
        {
            int size = data.Size;
            Vector3[] vertices = data.Vertices;
            Color[] colors = data.Colors;
            Assert.Equal(6 * size * size * 4, vertices.Length);
            for (int quad = 0; quad < vertices.Length; quad += 4)
            {
                // The mean of a quad's four corners is its centre. Adding Offset moves it into
                // grid coordinates, where voxel centres fall on whole numbers.
                Vector3 centre = (vertices[quad] + vertices[quad + 1] + vertices[quad + 2] + vertices[quad + 3]) / 4f;
                Vector3 cell = centre + Vector3.one * data.Offset;
                Vector3 inside = new Vector3(Inward(cell.x, size), Inward(cell.y, size), Inward(cell.z, size));
                // Layers are indexed by Y, and cells within a layer by z * size + x. Colours are
                // compared to three decimal places, and alpha is left out.
                Voxel voxel = data.Voxels((int)inside.y, RotationAxis.Y)[(int)inside.z * size + (int)inside.x];
                Assert.Equal(voxel.Color.r, colors[quad].r, 3);
                Assert.Equal(voxel.Color.g, colors[quad].g, 3);
                Assert.Equal(voxel.Color.b, colors[quad].b, 3);
            }
        }

        private static float Inward(float value, int size)
        {
            // A coordinate within 0.01 of a whole number is that cell's index. Any other
            // coordinate must lie outside 0 to size - 1 and snaps to the nearest edge cell. For
            // size 4: 2.0 gives 2, -0.5 gives 0 and 3.5 gives 3, while 1.5 fails the assert.
            int rounded = Mathf.RoundToInt(value);
            if (Mathf.Abs(value - rounded) < 0.01f)
            {
                return rounded;
            }
            Assert.True(value < 0f || value > size - 1, "a face inside the model at " + value);
            return value < 0f ? 0 : size - 1;
        }
    }
}
