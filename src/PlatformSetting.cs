/*
 * Hides or removes the attached game object depending on the platform and ad settings, and
 * rechecks when the store raises OnDisableAds. Start subscribes to that event and runs the check
 * once, and OnDisable unsubscribes. Because Start runs only once, an object disabled and then
 * re-enabled no longer listens.
 */
using UnityEngine;
using Tortavel.Kubiko.Settings;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Helpers.Assets;
using Tortavel.Kubiko.API;
using Tortavel.ToolKit;
using Tortavel.Kubiko.API.Services;


public class PlatformSetting : MonoBehaviour 
{

	private const string animationName = "offset";

	public bool destroyWhenAdsDisabled = false;
	public bool destroyOnAndroid = false;

	public bool shiftDown = true;

	private void Awake()
	{

		ShiftPosition ();
	}

	#region Unity Methods
	
	// Use this for initialization
	void Start () 
	{
		CreateEventListeners ();

		CheckDestroy ();
	}

	private void OnDisable()
	{
		RemoveEventListeners ();
	}

	// Update is called once per frame
	void Update () 
	{
	}

	#endregion

	#region Methods

	/// <summary>
	/// Removal on Android takes priority and returns at once. Otherwise, when ads are off in either
	/// the global settings or the player data, the object is only deactivated through NGUITools,
	/// not destroyed, and only if destroyWhenAdsDisabled is set. Both removal and deactivation fire
	/// OnDisable, which unsubscribes from the store.
	/// </summary>
	private void CheckDestroy()
	{
		if (destroyOnAndroid && Application.platform == RuntimePlatform.Android)
		{
			Destroy (gameObject);
			return;
		}

		if (!GlobalSettings.Instance.AdsEnabled || !PlayerDataManager.Instance.AdsEnabled)
		{
			if (destroyWhenAdsDisabled)
			{
				NGUITools.SetActive(gameObject, false);
			}
		}
	}

	private void ShiftPosition()
	{

	}

	private void RestorePosition()
	{

	}

	private void ShiftDown()
	{
	}

	private void CreateEventListeners()
	{		
		SimpleSingleton<APIManager>.Instance.Store.OnDisableAds += OnDisableAds;
	}

	private void RemoveEventListeners()
	{		
		SimpleSingleton<APIManager>.Instance.Store.OnDisableAds -= OnDisableAds;	
	}

	private void OnDisableAds()
	{
		CheckDestroy ();
		RestorePosition ();
	}

	private void OnBannerDisplayed()
	{

		ShiftDown ();
	}

	private void OnBannerRemoved()
	{

		RestorePosition ();
	}


	private void OnUpdateOffset(float offset)
	{


	}

	#endregion
}
