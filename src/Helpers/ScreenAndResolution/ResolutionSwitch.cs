/*
 * Declares serializable per-resolution asset paths for atlases, fonts and backgrounds, and the
 * ResolutionSwitch helper that classifies the current screen. Both ResolutionSwitch properties are
 * recomputed from Screen.width and Screen.height on every read, so they follow screen size and
 * orientation changes.
 */
using UnityEngine;
using System;
using Tortavel.Kubiko.Helpers.Assets;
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

	public enum ResolutionType
	{
		SD,
		HD,
		SHD
	}

	public enum BackgroundAlign
	{
		Center,
		Top,
		Bottom
	}

	/// <summary>
	/// Picks the asset resolution from the screen's longer side: SD below 960 pixels, SHD from
	/// 1920, HD between. The scale is relative to HD.
	/// </summary>
	public static class ResolutionSwitch
	{
		public static ResolutionType Resolution
		{
			get
			{
				// Uses the longer side so portrait and landscape give the same tier. For example,
				// 800x1280 gives 1280, which is HD.
				int size = Mathf.Max(Screen.width, Screen.height);
				if (size < 960)
				{
					return ResolutionType.SD;
				}
				return size < 1920 ? ResolutionType.HD : ResolutionType.SHD;
			}
		}

		public static float ResolutionScale
		{
			get
			{
				// Reads Resolution again, so a screen change between two reads can return a scale
				// for a different tier than an earlier Resolution value.
				switch (Resolution)
				{
					case ResolutionType.SD:
						return 0.5f;
					case ResolutionType.SHD:
						return 2.0f;
					default:
						return 1.0f;
				}
			}
		}
	}
}
