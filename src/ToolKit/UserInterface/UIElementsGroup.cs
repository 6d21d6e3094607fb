using System;
using UnityEngine;

namespace Tortavel.ToolKit.UserInterface
{
	/// <summary>
	/// A group of interface elements shown and hidden together, such as a menu or a popup.
	/// </summary>
	public class UIElementsGroup : MonoBehaviour
	{
		public const float TransitionDuration = 0.5f;

		private bool _visible = true;

		public event Action<UIElementsGroup> Closed;

		/// <summary>
		/// Starts hidden.
		/// </summary>
		public virtual void Init()
		{
			_visible = false;
		}

		public virtual float Show()
		{
			_visible = true;
			return TransitionDuration;
		}

		public virtual float Hide()
		{
			_visible = false;
			if (Closed != null)
			{
				Closed(this);
			}
			return TransitionDuration;
		}

		public virtual void Cycle(float deltaTime)
		{
		}

		public bool Visible
		{
			get { return _visible; }
		}
	}
}
