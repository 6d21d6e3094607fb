/*
 * Builds a row of page dots with previous and next arrows and forwards dot clicks through
 * OnShowPage. Init picks as many child buttons as there are pages, deactivates the extra ones and
 * centres the row. ShowPage highlights one dot and updates the arrows. Show subscribes to every
 * dot's Click and Hide unsubscribes, so the two must alternate, or one click raises OnShowPage
 * more than once.
 */
using System;
using System.Collections.Generic;
using Tortavel.ToolKit.UserInterface;
using DarkTonic.MasterAudio;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	public class UIPagesNavigation : UnityEngine.MonoBehaviour
	{
		#region SERIALIZED VARIABLES

		[UnityEngine.SerializeField]
		private UIElement _previousPageButton;

		[UnityEngine.SerializeField]
		private UIElement _nextPageButton;

		#endregion
		
		#region PRIVATE VARIABLES

		private UIElement _element;

		private List<UIPagesNavigationButton> _pages;

		private int _currentIndex;

		#endregion

		#region EVENTS

		public event Action<int> OnShowPage;

		#endregion
		
		#region PUBLIC METHODS

		public void Init(int pages, float animationDuration)
		{
			_element = GetComponent<UIElement>();

			_pages = new List<UIPagesNavigationButton>();
			
			foreach (UnityEngine.Transform child in transform)
			{
				UIPagesNavigationButton button = child.GetComponent<UIPagesNavigationButton>();
				
				if (button != null)
				{
					if (_pages.Count < pages)
					{
						button.Init(_pages.Count, animationDuration);
						
						_pages.Add(button);
					}
					else
					{
						NGUITools.SetActive(child.gameObject, false);
					}
				}
			}
			
			int index = 0;
			
			// Dots are 32 apart and centred on zero: with three pages x starts at -32, giving
			// positions -32, 0 and 32.
			float x = (_pages.Count - 1) * -32.0f * 0.5f;
			
			foreach (UIPagesNavigationButton page in _pages)
			{
				page.transform.localPosition = new UnityEngine.Vector3(x + index * 32.0f, 0.0f, 0.0f);
			
				index++;
			}
		}
		
		public void ShowPage(int index)
		{
			// The swoosh plays only on a real change of page. _currentIndex starts at 0, so the
			// first ShowPage(0) is silent.
			if (_currentIndex != index)
			{
				MasterAudio.PlaySound(AudioLibrary.Instance.SoundGUISwoosh);
			}
			
			for (int i = 0; i < _pages.Count; i++)
			{
				_pages[i].MarkAsCurrent(i == index);
			}
			
			_currentIndex = index;
			
			UpdateButtons();
		}

		public void Show()
		{
			foreach (UIPagesNavigationButton page in _pages)
			{
				page.Click += HandleClick;
			}
		
			UpdateButtons();
			
			if (_element != null)
			{
				_element.Show();
			}
		}

		public void Hide()
		{
			foreach (UIPagesNavigationButton page in _pages)
			{
				page.Click -= HandleClick;
			}

			_previousPageButton.Hide();
			_nextPageButton.Hide();
			
			if (_element != null)
			{
				_element.Hide();
			}
		}

		#endregion
		
		#region PRIVATE METHODS

		/// <summary>
		/// The previous arrow hides on the first page and the next arrow hides on the last; with
		/// one page both are hidden.
		/// </summary>
		private void UpdateButtons()
		{
			if (_currentIndex == 0)
			{
				_previousPageButton.Hide();
			}
			else
			{
				_previousPageButton.Show();
			}
			
			if (_currentIndex == _pages.Count - 1)
			{
				_nextPageButton.Hide();
			}
			else
			{
				_nextPageButton.Show();
			}
		}

		private void HandleClick(int index)
		{
			if (OnShowPage != null)
			{
				OnShowPage(index);
			}
		}

		#endregion
	}
}
