/*
 * Loads an image stored as a raw TextAsset from Resources and decodes it into a new ARGB32 texture
 * without mipmaps; its name gets a random 0–1000 suffix. ImagePath holds per-resolution paths.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Helpers.Assets
{
    [System.Serializable]
    public class ImagePath
    {
        public string SD;
        public string HD;
        public string SHD;
    }

    public class AssetsLoader
    {
        public static Texture2D LoadTexture(string path, int width, int height)
        {
            Debug.Log(path);
            TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
			
			Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
			
			tex.LoadImage(asset.bytes);
			tex.name = path + "_" + Random.Range(0,1001);
			
			return tex;
        }
    }
}
