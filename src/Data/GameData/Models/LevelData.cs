/*
 * Holds one level's static configuration and turns its text fields into usable form at
 * construction. The constructor parses each axis's comma-separated group sizes into arrays of
 * consecutive slice indices. It also splits the space-separated rotation sequences and validates
 * them, logging an error but keeping the parsed array when they fail. Gameplay code then queries
 * per axis: RotationAllowed combines Groups and RotationSteps, and GroupFromPosition maps a
 * coordinate on that axis to the group holding that slice. The name and Wikipedia link are looked
 * up through LocalisationManager with the raw name as key.
 */
using UnityEngine;
using Tortavel.ToolKit;
using Tortavel.Kubiko.Gameplay;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.Data.GameData.Models
{
	public class LevelData : OrderedModelData
	{
		private string _name;
		private string _filename;

		/// <summary>
		/// One entry per group, each holding the slice indices in that group; null when the axis
		/// string was empty, which RotationAllowed reports as no rotation on that axis.
		/// </summary>
		private int[][] _xGroups;
		private int[][] _yGroups;
		private int[][] _zGroups;
		private int _xRotationSteps;
		private int _yRotationSteps;
		private int _zRotationSteps;
		private Format _format;
		private float _backgroundDistance;
		private float _cameraSize;
		private float _scale;
		private int _randomRotations;
        private int _maxRotations;
        private string _rotations;
        public bool _wikipedia;

		private float _dofOffsetHeight;
		private float _dofOffsetDistance;
		private float _dofAperture;

		private string _background;

		/// <summary>
		/// Space-separated rotation sequences taken from _rotations; an empty array, never null,
		/// when no rotations were given.
		/// </summary>
		private string[] _rotationsParsed;

		private float _cameraAngleX;

		public LevelData(
            int id, 
            int position,
            bool enabled,
            string file, 
            string name, 
            string format, 
            string xGroups, 
            string yGroups,
            string zGroups,
            int xRotations,
            int yRotations,
            int zRotations,
            float backgroundDistance, 
            float cameraSize, 
            float scale,
            string rotations,
            int randomRotations,
            int maxRotations,
            bool wikipedia,
            float dofFocusHeight,
            float dofFocusDistance,
            float dofAperture,
            string background,
            float cameraAngleX
            ) : base (id, enabled, position)
		{
			_filename = file;
			_name = name;
			_wikipedia = wikipedia;
			// ParseGroups needs non-null input; an empty string yields null groups for that axis.
			_xGroups = ParseGroups(xGroups);
			_yGroups = ParseGroups(yGroups);
			_zGroups = ParseGroups(zGroups);
			_xRotationSteps = xRotations;
			_yRotationSteps = yRotations;
			_zRotationSteps = zRotations;
			// Any text other than exactly "Magica", including a different letter case, selects
			// Qubicle.
			_format = format.Equals("Magica") ? Format.Magica : Format.Qubicle;
			_backgroundDistance = backgroundDistance;
			_cameraSize = cameraSize;
			_scale = scale;
            _rotations = rotations;
			_randomRotations = randomRotations;
            _maxRotations = maxRotations;
            _dofOffsetHeight = dofFocusHeight;
            _dofOffsetDistance = dofFocusDistance;
            _dofAperture = dofAperture;
			_background = background;
			_cameraAngleX = cameraAngleX;

			if (_rotations != null && _rotations.Length > 0)
			{ 
				_rotationsParsed = _rotations.Split(' ');
				// A bad format is only logged; _rotationsParsed keeps the unvalidated sequences
				// and construction continues.
				if (!CheckRotations(_rotationsParsed))
				{
					Debug.LogError("Incorrect rotatiosn format for level: " + _name);
				}
			}else
			{
				_rotationsParsed = new string[0];
			}
		}

		/// <summary>
		/// Each sequence is steps joined by '|', and each step needs at least four comma-separated
		/// fields: an axis letter X, Y or Z followed by three integers, e.g. "X,0,1,2|Z,1,-1,3".
		/// Fields after the fourth are not checked. Returns false at the first step that breaks
		/// this.
		/// </summary>
		private bool CheckRotations(string[] rotations)
		{
			foreach (string sequence in rotations)
			{
				string[] steps = sequence.Split('|');

				if (steps == null || steps.Length < 1)
				{
					return false;
				}
				foreach (string step in steps)
				{
					int number;
					string[] stepInfo = step.Split(',');
					if (stepInfo != null && stepInfo.Length > 3)
					{
						if (stepInfo[0].Equals("X") || stepInfo[0].Equals("Y") || stepInfo[0].Equals("Z"))
						{
							if (!int.TryParse(stepInfo[1], out number))
							{
								return false;
							}
							if (!int.TryParse(stepInfo[2], out number))
							{
								return false;
							}
							if (!int.TryParse(stepInfo[3], out number))
							{
								return false;
							}
						}else{
							return false;
						}
					}else{
						return false;
					}

				}
			}
			return true;
		}

		/// <summary>
		/// Turns group sizes into consecutive slice indices: "2,1,3" gives [[0,1],[2],[3,4,5]]. An
		/// empty string splits to one empty entry and returns null; a non-numeric entry makes
		/// int.Parse throw.
		/// </summary>
		private int[][] ParseGroups(string data)
		{
			string[] groups = data.Split(','); 
			if (groups.Length == 0 || groups[0].Length < 1)
			{
				return null;
			}

			int[][] sliceGroups = new int[groups.Length][];
			int nextSlice = 0;
			int groupIndex = 0;
			foreach (string s in groups)
			{
				int groupSize = int.Parse(s);
				sliceGroups[groupIndex] = new int[groupSize];
				for (int i=0; i<groupSize; i++)
				{
					sliceGroups[groupIndex][i] = nextSlice++;
				}
				groupIndex++;
			}

			return sliceGroups;
		}

		/// <summary>
		/// Localised with the raw name as key on the Levels page; nameNotLocalised returns the key
		/// itself.
		/// </summary>
		public string name{ get{ return LocalisationManager.Instance.Get(_name, LocalisationPages.Levels); } }

		public string nameNotLocalised{ get{ return _name; } }

		public bool hasWikipediaLink{ get{ return _wikipedia; } }

		public string wikipediaLink
		{
			get
			{
				if (hasWikipediaLink)
				{
					// Same key as the name, read from the Wikipedia page; an empty string when the
					// level has no link.
					return LocalisationManager.Instance.Get(_name, LocalisationPages.Wikipedia);
				}
				return string.Empty;
			}
		}

		public bool RotationAllowed(RotationAxis axis)
		{
			return Groups(axis) != null && RotationSteps(axis) > 0;
		}
		/// <summary>
		/// Prefixes the stored file name with the "Levels/" folder.
		/// </summary>
		public string Filename{get{ return "Levels/" + _filename; }}

		public float BackgroundDistance{get{ return _backgroundDistance; }}

		public Format DataFormat{get{ return _format; }}

		public float CameraSize{get{ return _cameraSize; }}

		public float Scale{get{ return _scale; }}

		public int RandomRotations{ get{ return _randomRotations; } }

		public int[][] Groups(RotationAxis axis)
		{
			switch(axis)
			{
			case RotationAxis.X:
				return _xGroups;
			case RotationAxis.Y:
				return _yGroups;
			case RotationAxis.Z:
				return _zGroups;
			default:
				return null;
			}
		}

		public string[] Rotations{ get{ return _rotationsParsed; } }

		/// <summary>
		/// Unlisted axis values fall to 1, but Groups returns null for them, so RotationAllowed
		/// stays false.
		/// </summary>
		public int RotationSteps(RotationAxis axis)
		{
			switch(axis)
			{
			case RotationAxis.X:
				return _xRotationSteps;
			case RotationAxis.Y:
				return _yRotationSteps;
			case RotationAxis.Z:
				return _zRotationSteps;
			default:
				return 1;
			}
		}

		/// <summary>
		/// Finds which group of the chosen axis holds the coordinate. With groups
		/// [[0,1],[2],[3,4,5]], p=4 returns 2; p=7 is above the largest index 5 and also returns
		/// the last group, 2; p=-1 matches nothing and returns 0. Throws when the axis has null
		/// groups, so check RotationAllowed first.
		/// </summary>
		public int GroupFromPosition(int x, int y, int z, RotationAxis axis)
		{ 	
			int[][] groups = Groups(axis);
			int p = x;

			switch (axis)
			{
			default:
			case RotationAxis.X:
				p = x;
				break;
			case RotationAxis.Y:
				p = y;
				break;
			case RotationAxis.Z:
				p = z;
				break;
			}

			int max = 0;
			for (int i=0; i<groups.Length; i++)
			{
				for (int v=0; v<groups[i].Length; v++)
				{
					if (groups[i][v] == p)
					{
						return i;
					}
					if (groups[i][v] > max)
					{
						max = groups[i][v];
					}
				}
			}
			if (p > max)
			{
				return groups.Length-1;
			}
			return 0;	
		}

		public float DOFOffsetHeight{ get{ return _dofOffsetHeight; } }

		public float DOFOffsetDistance{ get{ return _dofOffsetDistance; } }

		public float DOFAperture{ get{ return _dofAperture; } }

		public string Background{ get{ return _background; } }

		public float CameraAngleX{ get{ return _cameraAngleX; } }

		public int MaxRotations{ get{ return _maxRotations; } }

		public enum Format
		{
			Magica = 1,
			Qubicle = 2
		}
	}
}
