/*
 * Logs every external link to analytics, but opens it in the browser only when inBrowser is set.
 */
using UnityEngine;
using Tortavel.Kubiko.API;

public class ExternalLinksManager
{

	public static void Open(string url, bool inBrowser)
	{
		if (inBrowser)
		{
			Application.OpenURL(url);
		}

		APIManager.Instance.Analytics.LogExternalLink(url, inBrowser);
	}
}
