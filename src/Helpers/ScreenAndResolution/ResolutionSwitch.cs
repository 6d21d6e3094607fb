using UnityEngine;
using System;
using Tortavel.Kubiko.Helpers.Assets;
using Tortavel.Kubiko.Tools.Loaders;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.Helpers.ScreenAndResolution
{
	[Serializable]
	public class AtlasSettings
	{
		public UIAtlas referenceAtlas;
		public string SDAtlasPath;
		public string HDAtlasPath;
		public string SHDAtlasPath;
 	}
	
	[Serializable]
	public class FontSettings
	{
		public UIFont referenceFont;
		public string SDFontPath;
		public string HDFontPath;
		public string SHDFontPath;
	}
	
	[Serializable]
	public class BackgroundSettings
	{
		public GameObject background;
		public BackgroundAlign align;
		public string filename;
		public string SDTexturePath;
		public string HDTexturePath;
		public string SHDTexturePath;
	}	
}
