/*
 * Styles a level-pack button for its locked and unlocked states and keeps a second, circular hit
 * area lined up with the main box collider. SetPackName must come before ChangeLockState(false),
 * which copies the stored name into the label. SetProgress only sets the progress text, and the
 * locked state hides that text.
 */
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UILevelPackButton : UnityEngine.MonoBehaviour
	{
		#region SERIALIZED VARIABLES
		
		[UnityEngine.SerializeField]
		private UnityEngine.BoxCollider2D _mainCollider;
			
		[UnityEngine.SerializeField]
		private UnityEngine.CircleCollider2D _secondCollider;

		[UnityEngine.SerializeField]
		private UILabel _label;

		[UnityEngine.SerializeField]
		private UILabel _progressLabel;
		
		[UnityEngine.SerializeField]
		private UISprite _bodySprite;

		[UnityEngine.SerializeField]
		private UIButton _button;
		
		[UnityEngine.SerializeField]
		private UnityEngine.Color _lockedColor = UnityEngine.Color.white;
		
		[UnityEngine.SerializeField]
		private UnityEngine.Color _unlockedColor = UnityEngine.Color.black;
		
		#endregion

		#region PRIVATE VARIABLES

		private float _lastColliderOffsetX;

		private float _lastColliderWidth;

		private string _packName;

		#endregion

		#region PUBLIC METHODS

		/// <summary>
		/// The label always takes the opposite colour to the body. A locked pack gets the locked
		/// body colour with unlocked-coloured text, and an unlocked pack gets the reverse.
		/// </summary>
		public void ChangeLockState(bool locked)
		{
			if (locked) {
				_button.defaultColor = _button.hover = _button.pressed = _lockedColor;
   				_bodySprite.color = _lockedColor;
   				_label.color = _unlockedColor;
   				_label.text = LocalisationManager.Instance.Get("BUTTON_UNLOCK_NOW", LocalisationPages.General);
				_progressLabel.enabled = false;
			}
			else {
				_button.defaultColor = _button.hover = _button.pressed = _unlockedColor;
   				_bodySprite.color = _unlockedColor;
   				_label.color = _lockedColor;
   				_label.text = _packName;
   				_progressLabel.enabled = true;
			}
		}
		
		public void SetPackName(string name)
		{
			_packName = name;
		}
		
		public void SetProgress(string progress)
		{
			_progressLabel.text = progress;
		}
		
		/// <summary>
		/// Acts only when the main collider's x offset or width has changed since the last copy. It
		/// then moves the circle's x offset to the box's and keeps the circle's own y.
		/// </summary>
		private void Update()
		{
			if (_mainCollider.offset.x != _lastColliderOffsetX || _mainCollider.size.x != _lastColliderWidth)
			{
				_secondCollider.offset = new UnityEngine.Vector2(_mainCollider.offset.x, _secondCollider.offset.y);
				
				_lastColliderOffsetX = _mainCollider.offset.x;
				_lastColliderWidth = _mainCollider.size.x;
			}
		}

		#endregion
	}
}
