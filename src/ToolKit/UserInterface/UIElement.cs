using UnityEngine;

namespace Tortavel.ToolKit.UserInterface
{
	/// <summary>
	/// One piece of the interface that can be shown and hidden. Show and Hide return the time the
	/// transition takes, counted from now.
	/// </summary>
	public class UIElement : MonoBehaviour
	{
		public const float TransitionDuration = 0.25f;

		private bool _visible = true;

		public void Init(bool hidden)
		{
			_visible = !hidden;
		}

		public float Show()
		{
			return Show(0.0f);
		}

		public float Show(float delay)
		{
			_visible = true;
			return delay + TransitionDuration;
		}

		public float Hide()
		{
			return Hide(0.0f);
		}

		public float Hide(float delay)
		{
			_visible = false;
			return delay + TransitionDuration;
		}

		public bool Visible
		{
			get { return _visible; }
		}
	}
}
