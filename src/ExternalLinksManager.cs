using UnityEngine;
using Tortavel.Kubiko.API;
using Tortavel.ToolKit;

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
