using Tortavel.ToolKit;

namespace Tortavel.Kubiko
{
	/// <summary>
	/// The names of the sounds the game plays.
	/// </summary>
	public class AudioLibrary : SimpleSingleton<AudioLibrary>
	{
		public string SoundGUISwoosh
		{
			get { return "GUISwoosh"; }
		}

		public string SoundPuzzleComplete
		{
			get { return "PuzzleComplete"; }
		}
	}
}
