/*
 * One page dot. Init records its index and the sprite's full size plus a smaller size,
 * MarkAsCurrent tweens between the two sizes, and OnClick raises Click with the index. A dot
 * without a UISprite skips the size setup and never animates.
 */
using System;
using DarkTonic.MasterAudio;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UIPagesNavigationButton : UnityEngine.MonoBehaviour
	{
		#region PRIVATE VARIABLES
		
		private int _id;

		private UISprite _sprite;

		private int _width;
		private int _height;

		private int _widthSmall;
		private int _heightSmall;
		
		private float _animationDuration;

		#endregion

		#region EVENTS

		public event Action<int> Click;

		#endregion
		
		#region PUBLIC METHODS

		public void Init(int id, float animationDuration)
		{
			_animationDuration = animationDuration;

			_id = id;
			
			_sprite = GetComponent<UISprite>();
			
			if (_sprite != null)
			{
				_width = _sprite.width;
				_height = _sprite.height;

				// The small size is 60% rounded up, so a 25 by 25 sprite shrinks to 15 by 15, and
				// a 16-wide one shrinks to 10.
				_widthSmall = UnityEngine.Mathf.CeilToInt(_width * 0.6f);
				_heightSmall = UnityEngine.Mathf.CeilToInt(_height * 0.6f);
			}
		}
		
		public void MarkAsCurrent(bool current)
		{
			if (_sprite != null)
			{
				TweenWidth.Begin(_sprite, _animationDuration, current ? _width : _widthSmall);
				TweenHeight.Begin(_sprite, _animationDuration, current ? _height : _heightSmall);
				TweenAlpha.Begin(gameObject, _animationDuration, current ? 1.0f : 0.5f);
			}
		}
		
		public void OnClick()
		{
			if (Click != null)
			{
				Click(_id);
			}
		}

		#endregion
	}
}
