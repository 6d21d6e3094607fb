using UnityEngine;
using Tortavel.ToolKit.UserInterface;
using Tortavel.Kubiko.Helpers.ScenesManager;
using Tortavel.Kubiko.Localisation;

namespace Tortavel.Kubiko.UserInterface.Tutorial
{
	/// <summary>
	/// The Tutorial scene: shows the general tutorial, and going on leads to the scene that
	/// waits for it.
	/// </summary>
	public class UITutorialScreenController : UIScreenController
	{
		[SerializeField] private UIElementsGroup _tutorialGroup;
		[SerializeField] private UILabel _text;

		protected override void Init()
		{
			if (!Initialized)
			{
				AddGroup(_tutorialGroup);
				_text.text = LocalisationManager.Instance.Get("TUTORIAL_GENERAL", LocalisationPages.Tutorial);
			}
			base.Init();
			Show();
		}

		public void OnContinueButtonClick()
		{
			Hide();
			ScenesManager.Instance.ShowNextSceneAfterTutorial();
		}

		protected override bool OnAndroidBackButton()
		{
			OnContinueButtonClick();
			return true;
		}
	}
}
