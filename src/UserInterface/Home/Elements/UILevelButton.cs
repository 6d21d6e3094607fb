/*
 * Drives one level-selection cell. Init fetches the optional UIElement that animates the cell and
 * hides the cell at once. Show fills in the lock, completion and star state and starts the show
 * animation. OnClick then reports the level index to the handler given to Show. Hide drops that
 * handler, so clicks after Hide do nothing until the next Show.
 */
using Tortavel.ToolKit.UserInterface;
using System;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Data.GameData;
using DarkTonic.MasterAudio;
using Tortavel.ToolKit;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UILevelButton : UnityEngine.MonoBehaviour
	{
		#region SERIALIZED VARIABLES

		[UnityEngine.SerializeField]
		private UILabel _levelNumberLabel;

		[UnityEngine.SerializeField]
		private UISprite _lockIcon;
		
		[UnityEngine.SerializeField]
		private UISprite _completionIcon;
		
		[UnityEngine.SerializeField]
		private UnityEngine.Transform _starsContainer;

		[UnityEngine.SerializeField]
		private UISprite[] _stars;

		#endregion
		
		#region PRIVATE VARIABLES

		private UIElement _element;

		private int _index;
		
		private bool _locked;

		/// <summary>
		/// Set by Show and cleared by Hide; OnClick invokes it only while it is set and the level
		/// is unlocked.
		/// </summary>
		private Action<int> _clickHandler;

		#endregion

		#region PUBLIC METHODS

		public void Init()
		{
			_element = GetComponent<UIElement>();

			if (_element != null)
			{
				_element.Init(true);
			}

			Hide(0.0f);
		}

		public void Show(int index, int stars, bool locked, bool completed, float delay, Action<int> ClickHandler)
		{
			_index = index;
			
			_clickHandler = ClickHandler;

			_locked = locked;

			NGUITools.SetActive(_starsContainer.gameObject, completed);
			NGUITools.SetActive(_levelNumberLabel.gameObject, !locked);
			NGUITools.SetActive(_lockIcon.gameObject, locked);
			NGUITools.SetActive(_completionIcon.gameObject,  completed && !locked);
			
			// Stars are set only when there are at least three sprites and only for completed
			// levels; otherwise the whole container is already hidden above. With stars 2, the
			// first two sprites show and the third is hidden.
			if (_stars.Length > 2)
			{
				if (completed)
				{
					NGUITools.SetActive(_stars[0].gameObject, stars > 0);
					NGUITools.SetActive(_stars[1].gameObject, stars > 1);
					NGUITools.SetActive(_stars[2].gameObject, stars > 2);
				}
			}
			
			_levelNumberLabel.text = (index + 1).ToString();
			
			if (_element != null)
			{
				_element.Show(delay);
			}
		}

		public void Hide(float delay)
		{
			_clickHandler = null;

			if (_element != null)
			{
				_element.Hide(delay);
			}
		}
		
		public void OnClick()
		{
			if (_locked)
			{
				return;
			}
			
			if (_clickHandler != null)
			{
				_clickHandler(_index);
			}
		}

		#endregion
	}
}
