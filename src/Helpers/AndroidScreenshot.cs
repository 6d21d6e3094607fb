/*
 * Defers a share request with its message to the next OnPostRender, which Unity calls after the
 * camera renders, then clears the flag so each request shares once.
 */
using UnityEngine;

namespace Tortavel.Kubiko.Helpers
{
	public class AndroidScreenshot : MonoBehaviour
	{
        private bool _takeScreenshot;
        private string _message = string.Empty;

        public void TakeAndShareScreenShot(string message)
        {
            _message = message;
            _takeScreenshot = true;
        }

        void OnPostRender()
        {
            if (_takeScreenshot)
            {
                Debug.Log("Share");
                StuckPixel.SPAndroidShare.ShareScreenBytes("Kubiko", _message, true); 
                _takeScreenshot = false;
            }
        }
	}
}
