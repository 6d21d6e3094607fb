using UnityEngine;

namespace Tortavel.Kubiko.UserInterface.Home.Elements
{
	/// <summary>
	/// The voxel model shown for a page of the puzzle selection.
	/// </summary>
	public class UIVoxelIcon : MonoBehaviour
	{
		public void PlayPressAnimation()
		{
			transform.localScale = Vector3.one * 0.9f;
			iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutElastic));
		}
	}
}
