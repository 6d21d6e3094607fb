/*
 * Loads a resolution-specific texture onto either an NGUI UITexture or a Renderer's material, and
 * destroys whatever texture that target holds when the object is destroyed. Load picks the path
 * from ResolutionSwitch.Resolution and requests a size scaled from the HD width and height. It
 * runs in Awake when autoLoad is set. The ngui flag must stay the same between Load and OnDestroy,
 * since both branch on it to find the texture they handle.
 */
using UnityEngine;
using Tortavel.Kubiko.Helpers;
using Tortavel.Kubiko.Helpers.ScreenAndResolution;

namespace Tortavel.Kubiko.Helpers.Assets
{
	public class LoadTextureFromBytes : MonoBehaviour
	{				
		public ImagePath texturePath;
		public bool autoLoad = true;
		public bool ngui = true;
		public int width = 1280;
		public int height = 800;
		public float alpha = 1f;
				
		private void Awake()
		{			
			if (autoLoad) Load ();			
		}
		
		private void OnDestroy()
		{
			if (ngui) 
			{
				UITexture _texture = GetComponent<UITexture>();				
				if (_texture != null)
				{	
					if (_texture.mainTexture != null)
					{
						Destroy (_texture.mainTexture);
					}
                    _texture.mainTexture = null;
				}
			}
			else
			{
                if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material.mainTexture != null )
				{					
					Destroy (GetComponent<Renderer>().material.mainTexture);
					GetComponent<Renderer>().material.mainTexture = null;
				}
			}
		}
		
		public void Load()
		{
			string _path = string.Empty;
			
			switch (ResolutionSwitch.Resolution)
			{
				case ResolutionType.HD:
					_path = texturePath.HD;
				break;
				case ResolutionType.SD:
					_path = texturePath.SD;
				break;
				case ResolutionType.SHD:
					_path = texturePath.SHD;
				break;
			}

			// With the default 1280x800, an SD screen (scale 0.5) requests 640x400 and an SHD
			// screen (scale 2) requests 2560x1600.
			Texture2D _texture = AssetsLoader.LoadTexture (_path, Mathf.FloorToInt(width * ResolutionSwitch.ResolutionScale), Mathf.FloorToInt(height * ResolutionSwitch.ResolutionScale));
			
			if (ngui)
			{
				if (_texture != null) 
				{
					UITexture _uitexture = GetComponent<UITexture>();
					
					if (_uitexture != null)
					{
						_uitexture.mainTexture = _texture;
						_uitexture.alpha = alpha;
					}
				}
			}
			else
			{
                // Unlike the NGUI branch, this one assigns the result even when it is null.
                if (GetComponent<Renderer>() != null)
				{
                    GetComponent<Renderer>().material.mainTexture = _texture;
				}
			}
		}		
	}
}
