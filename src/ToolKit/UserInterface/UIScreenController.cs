/*
 * Base behaviour for a scene's interface. Init runs at most once, either on Start unless a
 * subclass turns InitOnStart off, or on the first Show; it installs the subclass's event
 * listeners, which Destroy removes when the object is destroyed. Once initialised, each frame
 * advances every registered group and passes the Escape key to OnAndroidBackButton, quitting the
 * application when that returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tortavel.ToolKit.UserInterface
{
	/// <summary>
	/// Drives the interface of one scene: its groups, the overlay events and the Android back key.
	/// </summary>
	public class UIScreenController : MonoBehaviour
	{
		private List<UIElementsGroup> _groups = new List<UIElementsGroup>();
		private bool _initialized;

		public event Action OverlayDisplayed;
		public event Action OverlayHidden;

		private void Start()
		{
			if (InitOnStart)
			{
				Init();
			}
		}

		private void Update()
		{
			if (!_initialized)
			{
				return;
			}

			Cycle(Time.deltaTime);

			// Escape is the Android back key; a subclass has to return true wherever it handles
			// the key, or the application quits.
			if (Input.GetKeyDown(KeyCode.Escape) && !OnAndroidBackButton())
			{
				Application.Quit();
			}
		}

		private void OnDestroy()
		{
			Destroy();
		}

		protected virtual void Init()
		{
			if (!_initialized)
			{
				CreateEventListeners();
				_initialized = true;
			}
		}

		protected virtual void Destroy()
		{
			if (_initialized)
			{
				RemoveEventListeners();
			}
		}

		protected virtual void CreateEventListeners()
		{
		}

		protected virtual void RemoveEventListeners()
		{
		}

		protected virtual void Cycle(float deltaTime)
		{
			foreach (UIElementsGroup group in _groups)
			{
				group.Cycle(deltaTime);
			}
		}

		/// <summary>
		/// Return true when the key was handled; otherwise the application quits.
		/// </summary>
		protected virtual bool OnAndroidBackButton()
		{
			return false;
		}

		protected void AddGroup(UIElementsGroup group)
		{
			// Groups are initialised as they are added, so a base group starts hidden.
			group.Init();
			_groups.Add(group);
		}

		public float Show()
		{
			if (!_initialized)
			{
				Init();
			}

			float duration = 0.0f;
			foreach (UIElementsGroup group in _groups)
			{
				// The longest transition wins: with durations 0.5 and 0.25 Show returns 0.5, and
				// with no groups it returns 0.
				duration = Mathf.Max(duration, group.Show());
			}
			return duration;
		}

		public float Hide()
		{
			float duration = 0.0f;
			foreach (UIElementsGroup group in _groups)
			{
				duration = Mathf.Max(duration, group.Hide());
			}
			return duration;
		}

		protected void ShowOverlay()
		{
			if (OverlayDisplayed != null)
			{
				OverlayDisplayed();
			}
		}

		protected void HideOverlay()
		{
			if (OverlayHidden != null)
			{
				OverlayHidden();
			}
		}

		protected bool Initialized
		{
			get { return _initialized; }
		}

		protected virtual bool InitOnStart
		{
			get { return true; }
		}
	}
}
