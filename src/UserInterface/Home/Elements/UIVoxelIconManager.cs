/*
 * Shows voxel icons as horizontal pages that swipe in one screen width at a time, and can push the
 * current icon forward to open it. Init stores the screen width, collects the icons already under
 * the container and spaces them out; CreateIcon adds more icons from prefabs. ShowIcon slides the
 * container so the chosen icon sits at its origin, and OpenIcon moves the vertical anchor along z.
 * While an icon is open, the page methods do nothing until CloseIcon is called.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UIVoxelIconManager : UnityEngine.MonoBehaviour
	{
		#region SERIALIZED VARIABLES

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _container;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform _verticalAnchor;

		[UnityEngine.SerializeField]
		private iTween.EaseType _pageSwipeEasing = iTween.EaseType.easeOutExpo;

		[UnityEngine.SerializeField]
		private float _pageSwipeDuration = 1.0f;
		
		#endregion
		
		#region PRIVATE VARIABLES

		private float _screenWidth;

		private List<UIVoxelIcon> _icons;

		/// <summary>
		/// Index of the icon in view; set by ShowIcon and read through IconIndex.
		/// </summary>
		private int _currentIndex;

		private bool _open;
		
		#endregion
		
		#region PUBLIC METHODS

		public void Init(float screenWidth)
		{
			_screenWidth = screenWidth;

			_icons = new List<UIVoxelIcon>();

			FindExistingIcons();
			
			PositionIcons();
		}
		
		private void FindExistingIcons()
		{
			foreach (UnityEngine.Transform child in _container)
			{
				UIVoxelIcon icon = child.GetComponent<UIVoxelIcon>();

				if (icon != null)
				{
					_icons.Add(icon);
				}
			}
		}
		
		public void ShowIcon(int index, bool instant = false)
		{
			if (_open)
			{
				return;
			}

			if (instant)
			{
				// Icon i sits at screenWidth * i, so moving the container to -screenWidth * index
				// brings that icon to x 0. With a width of 800, index 2 means a container position
				// of -1600.
				_container.localPosition = new UnityEngine.Vector3(-_screenWidth * index, 0.0f, 0.0f);
			}
			else
			{
				iTween.MoveTo(_container.gameObject, iTween.Hash("position", new UnityEngine.Vector3(-_screenWidth * index, 0.0f, 0.0f), "time", _pageSwipeDuration, "easetype", _pageSwipeEasing, "islocal", true));
			}
			
			_currentIndex = index;
		}

		public void ShowNextIcon()
		{
			if (_open)
			{
				return;
			}

			if (_currentIndex < _icons.Count - 1)
			{
				ShowIcon(_currentIndex + 1);
			}
		}
		
		public void ShowPreviousIcon()
		{
			if (_open)
			{
				return;
			}

			if (_currentIndex > 1)
			{
				ShowIcon(_currentIndex - 1);
			}
		}
		
		public void OpenIcon(bool instant = false)
		{
			_open = true;
			
			if (instant)
			{
				// The open icon comes forward by three quarters of the screen width, which is 600
				// for a width of 800.
				_verticalAnchor.localPosition = new UnityEngine.Vector3(0.0f, 0.0f, _screenWidth * 0.75f);
			}
			else
			{
				iTween.MoveTo(_verticalAnchor.gameObject, iTween.Hash("position", new UnityEngine.Vector3(0.0f, 0.0f, _screenWidth * 0.75f), "time", _pageSwipeDuration, "easetype", _pageSwipeEasing, "islocal", true));
			}
		}

		public void CloseIcon()
		{
			_open = false;
			
			iTween.MoveTo(_verticalAnchor.gameObject, iTween.Hash("position", new UnityEngine.Vector3(0.0f, 0.0f, 0.0f), "time", _pageSwipeDuration, "easetype", _pageSwipeEasing, "islocal", true));	
		}

		public int CreateIcon(string iconName)
		{
			string prefabPath = Path.Combine(Path.Combine("Prefabs", "Icons"), iconName);
			
			// Loads Prefabs/Icons/<iconName> from Resources, joined with the platform's path
			// separator, and instantiates it.
			UnityEngine.GameObject icon = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(prefabPath, typeof(UnityEngine.GameObject))) as UnityEngine.GameObject;
			
			// Setting the parent changes the local values to keep the world pose. The prefab's own
			// local scale, rotation and position are therefore saved first and put back
			// afterwards.
			UnityEngine.Vector3 scale = icon.transform.localScale;
			UnityEngine.Vector3 rotation = icon.transform.localEulerAngles;
			UnityEngine.Vector3 position = icon.transform.localPosition;
			
			icon.transform.parent = _container;
			icon.transform.localScale = scale;
			icon.transform.localEulerAngles = rotation;
			icon.transform.localPosition = position;
			
			UIVoxelIcon uiIcon = icon.GetComponent<UIVoxelIcon>();
			
			if (uiIcon != null)
			{
				_icons.Add(uiIcon);
			}
			
			PositionIcons();
			
			// This is the index of the new icon when it has a UIVoxelIcon. Otherwise nothing was
			// added, and this is the index of the last existing icon.
			return _icons.Count - 1;
		}

		public void PlayPressAnimation()
		{
			_icons[IconIndex].PlayPressAnimation();
		}

		#endregion

		#region PRIVATE METHODS
		
		private void PositionIcons()
		{
			for (int i = 0; i < _icons.Count; i++)
			{
				_icons[i].transform.localPosition = new UnityEngine.Vector3(_screenWidth * i, 0.0f, 0.0f);
			}
		}
		
		#endregion

		#region PROPERTIES

		public int IconIndex
		{
			get
			{
				return _currentIndex;
			}
		}

		#endregion
	}
}
