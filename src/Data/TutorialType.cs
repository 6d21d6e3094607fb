namespace PriroDex.Kubiko
{
	/// <summary>
	/// The tutorials whose completion the save records; the values are TutorialManager's numbers.
	/// </summary>
	public enum TutorialType
	{
		TutorialGeneral = 90,
		TutorialControls01 = 1,
		TutorialHint = 2,
		TutorialSharing = 3,
		TutorialUndo = 4,
		TutorialControls02 = 5
	}
}
