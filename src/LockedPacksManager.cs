/*
 * Holds the list of date-locked level packs and the remote tuning values, both parsed from JSON
 * text. Init first parses a bundled default from Resources, then the Heyzap remote data is parsed
 * once the Heyzap network reports it is initialised. Each parse pushes every present, correctly
 * typed setting into GlobalSettings and rebuilds the locked-pack list. Unlocking takes two steps:
 * AskPlayerToUnlockPopup stores the pack ID and callback in fields, and the popup's confirm or
 * cancel handler later reads and resets them. A newer request therefore replaces any pending one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Tortavel.Kubiko.Localisation;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Settings;
using Tortavel.ToolKit;
using LitJson;
using Tortavel.Kubiko.Helpers.ScenesManager;

public class LockedPacksManager : SimpleSingleton<LockedPacksManager>   
{	

	/// <summary>
	/// Rebuilt from scratch by each ParseJSON. Lookups scan it in order and return the first entry
	/// with a matching ID, so a duplicate ID in the JSON hides the later entries.
	/// </summary>
	private List<LockedPackData> _lockedPacks = new List<LockedPackData>();
	#region heyzap settings setup
	
	//DO NOT CHANGE!!! GAME SPECIFIC VARIABLE	
	//from Backend	
	private const string jsonGraphics = "graphics_high";
	private const string jsonKeyCoinsReward = "coins_reward";
	private const string jsonKeyRaitingReward = "coins_reward_for_raiting";
	private const string jsonKeyCoinsPackSmall = "coins_pack_small";		
	private const string jsonKeyCoinsPackMedium = "coins_pack_medium";	
	private const string jsonKeyCoinsPackBig = "coins_pack_big";	
	private const string jsonKeySupersonicOfferwallChange = "supersonic_offerfall";
	private const string jsonKeyHintPrice = "hint_price";
	private const string jsonKeyLockedPacks = "locked_packs";
	private const string jsonKeyID = "id";
	private const string jsonKeyYear = "year";
	private const string jsonKeyMonth = "month";
	private const string jsonKeyDay = "day";
	private const string jsonKeyPrice = "price";
	private const string jsonKeyLocked = "locked";

	#endregion
		

	/// <summary>
	/// ID of the pack whose popup is open. It is reset to 0 once the player answers.
	/// </summary>
	private int _packToUnlock;
	/// <summary>
	/// Callback from the latest unlock request. It is invoked with the pack ID only after a
	/// successful purchase and cleared after confirm. Cancel leaves it set until the next request
	/// replaces it.
	/// </summary>
	private Action<int> LevelPackUnlocked;

	public void Init ()
	{
		// The bundled default supplies settings and locked packs before any network data arrives.
		// If the asset is missing, the list stays as it was until Heyzap data is parsed.
		TextAsset _json = Resources.Load<TextAsset>("defaultRemoteJSON");
		
		if (_json != null)
		{    		
			ParseJSON(_json.text);
		}
		// Registering after the default parse means remote data, when it arrives, overwrites the
		// defaults and not the other way round.
		Heyzap.HeyzapAds.SetNetworkCallbackListener (new Heyzap.HeyzapAds.NetworkCallbackListener(NetworkCallbackListener));
	}
	
	/// <summary>
	/// Does nothing for an ID that is not in the locked-pack list. Otherwise it shows a confirm
	/// popup with the pack's price and the player's current coins.
	/// </summary>
	public void AskPlayerToUnlockPopup(int id, Action<int> LevelPackUnlockedCallback)
	{
		LockedPackData data = GetPackWithID(id);

		if (data != null)
		{
			_packToUnlock = id;
			LevelPackUnlocked = LevelPackUnlockedCallback;

			SimpleSingleton<APIManager>.Instance.Analytics.LogLevelPackUnlockRequest(id);
			PopupManager.Instance.ShowPopupHintUseConfirm(UnlockPackConfirmed, UnlockPackCanceled, "POPUP_UNLOCK_PACK_HEADER", data.UnlockPrice, PlayerDataManager.Instance.Wallet.Coins);
		}
	}
	
	public bool IncludesLevelPack(int id)
	{
		return ContainsPackWithID (id);
	}
	
	/// <summary>
	/// IDs not in the list count as unlocked. Reading Locked may itself unlock the pack in player
	/// data if its date has passed.
	/// </summary>
	public bool IsLevelPackLocked(int id)
	{
		LockedPackData data = GetPackWithID (id);

		return (data != null && data.Locked);
	}
	
	/// <summary>
	/// Formats the localised label with the whole days left, so 1.2 days shows as 2. Unknown IDs
	/// give an empty string.
	/// </summary>
	public string GetLockString(int id)
	{
		LockedPackData data = GetPackWithID (id);

		if (data != null)
		{
			string label = SimpleSingleton<LocalisationManager>.Instance.Get("LABEL_UNLOCKS_IN", LocalisationPages.General);
			return string.Format(label, data.GetDaysTillPackUnlock());
		}

		return string.Empty;
	}

	/// <summary>
	/// Looks the stored ID up again, so a pack removed by a parse in the meantime is silently
	/// skipped. Coins are spent first; the pack is unlocked and the callback run only if UseCoins
	/// returns true. Otherwise the failure is logged and a not-enough-coins popup is shown.
	/// </summary>
	private void UnlockPackConfirmed()
	{

		LockedPackData data = GetPackWithID (_packToUnlock);

		if (data != null)
		{
			if (PlayerDataManager.Instance.Wallet.UseCoins(data.UnlockPrice))
			{
				SimpleSingleton<APIManager>.Instance.Analytics.LogLevelPackUnlock(_packToUnlock, data.UnlockPrice, true);

				data.Purchase ();

				if (LevelPackUnlocked != null)
				{
					LevelPackUnlocked(_packToUnlock);
				}
			}
			else
			{
				SimpleSingleton<APIManager>.Instance.Analytics.LogLevelPackUnlock(_packToUnlock, data.UnlockPrice, false);

				PopupManager.Instance.ShowNotEnoughCoinsPopup(null, null);
			}
		}

		// Cleared whether or not the pack was found or bought, so this callback cannot fire on a
		// later confirm.
		LevelPackUnlocked = null;
		_packToUnlock = 0;
	}
	
	private void UnlockPackCanceled()
	{
		_packToUnlock = 0;
	}
	
	
	///////////////////////////////////////////////////////////////////////
	
	#region Heyzap settings

	private void NetworkCallbackListener(string network, string callback) 
	{
		// Only the Heyzap network's INITIALIZED callback triggers a reparse; every other network
		// and event is ignored.
		if (network.Equals(Heyzap.HeyzapAds.Network.HEYZAP) && callback.Equals(Heyzap.HeyzapAds.NetworkCallback.INITIALIZED)) 
		{
			Debug.Log ("Remote data: " + Heyzap.HeyzapAds.GetRemoteData());		
			//get data and parse it
			ParseJSON (Heyzap.HeyzapAds.GetRemoteData());

		}
	}
	#endregion
	
	///////////////////////////////////////////////////////////////////////
	
	private LockedPackData GetPackWithID(int id)
	{
		foreach (LockedPackData _data in _lockedPacks)
		{
			if (_data.ID == id) return _data;
		}
		
		return null;
	}
	
	private bool ContainsPackWithID(int id)
	{
		if (GetPackWithID (id) == null) 
			return false;
		
		return true;
	}	
	
	private void ParseJSON(string jsonText)
	{
		// Each setting is applied only if its key exists and its value has the expected JSON type.
		// Otherwise this method leaves that GlobalSettings value alone. Values are read by turning
		// the JsonData into text and parsing it back.
		JsonData _jsonData = JsonMapper.ToObject(jsonText);
		
		//graphics
		if (_jsonData.ContainsKey(jsonGraphics) && (_jsonData[jsonGraphics] != null) && (_jsonData[jsonGraphics].IsBoolean))
		{
			bool _highGraphicsQuality;
			_highGraphicsQuality = bool.Parse(_jsonData[jsonGraphics].ToString());
			
			GlobalSettings.Instance.SetGraphicsQuality(_highGraphicsQuality);
		} 
		
		//coins reward for video
		if (_jsonData.ContainsKey(jsonKeyCoinsReward) && (_jsonData[jsonKeyCoinsReward] != null) && (_jsonData[jsonKeyCoinsReward].IsInt))
		{
			int _reward;
			_reward = int.Parse(_jsonData[jsonKeyCoinsReward].ToString());

			Debug.Log("New coins reward amount for video ads: " + _reward);
			
			GlobalSettings.Instance.SetCoinsRewardForVideoAd(_reward);
		}
		
		//coins reward for rating
		if (_jsonData.ContainsKey(jsonKeyRaitingReward) && (_jsonData[jsonKeyRaitingReward] != null) && (_jsonData[jsonKeyRaitingReward].IsInt))
		{
			int _reward;
			_reward = int.Parse(_jsonData[jsonKeyRaitingReward].ToString());


			Debug.Log("New coins reward amount for rating the app: " + _reward);
			
			GlobalSettings.Instance.SetCoinsRewardForRating(_reward);
		}
		
		// Shared by the three coin packs. Each pack's setter runs only when its own key is valid,
		// so a value left over from another pack is never applied to it.
		int _coins = 0;
		
		//small pack
		if (_jsonData.ContainsKey(jsonKeyCoinsPackSmall) && (_jsonData[jsonKeyCoinsPackSmall] != null) && (_jsonData[jsonKeyCoinsPackSmall].IsInt))
		{
			_coins = int.Parse(_jsonData[jsonKeyCoinsPackSmall].ToString());
			
			GlobalSettings.Instance.SetSmallCoinsPack(_coins);
		}
		
		//medium pack
		if (_jsonData.ContainsKey(jsonKeyCoinsPackMedium) && (_jsonData[jsonKeyCoinsPackMedium] != null) && (_jsonData[jsonKeyCoinsPackMedium].IsInt))
		{
			_coins = int.Parse(_jsonData[jsonKeyCoinsPackMedium].ToString());
			
			GlobalSettings.Instance.SetMediumCoinsPack(_coins);
		}
		
		//big pack
		if (_jsonData.ContainsKey(jsonKeyCoinsPackBig) && (_jsonData[jsonKeyCoinsPackBig] != null) && (_jsonData[jsonKeyCoinsPackBig].IsInt))
		{
			_coins = int.Parse(_jsonData[jsonKeyCoinsPackBig].ToString());
			
			GlobalSettings.Instance.SetBigCoinsPack(_coins);
		}
		
		// Accepts only a JSON double, so a whole number written without a decimal point is read as
		// an int and skipped.
		if (_jsonData.ContainsKey(jsonKeySupersonicOfferwallChange) && (_jsonData[jsonKeySupersonicOfferwallChange] != null) && (_jsonData[jsonKeySupersonicOfferwallChange].IsDouble))
		{
			float _chance;
			_chance = float.Parse(_jsonData[jsonKeySupersonicOfferwallChange].ToString());

			Debug.Log("Supersonic chance: " + _chance);
			
			GlobalSettings.Instance.SetSupersonicChance(_chance);
		} 
		
		//hint price
		if (_jsonData.ContainsKey(jsonKeyHintPrice) && (_jsonData[jsonKeyHintPrice] != null) && (_jsonData[jsonKeyHintPrice].IsInt))
		{
			int _price;
			_price = int.Parse(_jsonData[jsonKeyHintPrice].ToString());

			Debug.Log("New price for hints: " + _price);
			
			GlobalSettings.Instance.SetHintPrice(_price);
		}
		
		// Cleared even when the JSON has no locked_packs array, so a parse without that key leaves
		// no locked packs.
		_lockedPacks.Clear ();
		
		if (_jsonData.ContainsKey(jsonKeyLockedPacks) && (_jsonData[jsonKeyLockedPacks] != null) && (_jsonData[jsonKeyLockedPacks].IsArray))
		{
			// Each entry falls back to defaults for missing or wrongly typed fields: id 0, the
			// fixed year, month and day below, price 10, and not locked on the server.
			int _id = 0;
			int _year;
			int _month;
			int _day;
			int _unlockPrice;
			bool _lockedOnServer = false;

			for (int i = 0; i < _jsonData[jsonKeyLockedPacks].Count; i++) 
			{

				if (_jsonData[jsonKeyLockedPacks][i].ContainsKey(jsonKeyID) && _jsonData[jsonKeyLockedPacks][i] [jsonKeyID].IsInt) {
					_id = int.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyID].ToString ());
				} else {
					_id = 0;
				}

				if (_jsonData [jsonKeyLockedPacks] [i].ContainsKey(jsonKeyYear) && _jsonData [jsonKeyLockedPacks] [i] [jsonKeyYear].IsInt) {
					_year = int.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyYear].ToString ());
				} else {
					_year = 2000;
				}

				if (_jsonData [jsonKeyLockedPacks] [i].ContainsKey(jsonKeyMonth) && _jsonData [jsonKeyLockedPacks] [i] [jsonKeyMonth].IsInt) {
					_month = int.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyMonth].ToString ());
				} else {
					_month = 1;
				}
				
				if (_jsonData [jsonKeyLockedPacks] [i].ContainsKey(jsonKeyDay) && _jsonData [jsonKeyLockedPacks] [i] [jsonKeyDay].IsInt) {
					_day = int.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyDay].ToString ());
				} else {
					_day = 1;
				}

				if (_jsonData [jsonKeyLockedPacks] [i].ContainsKey(jsonKeyPrice) && _jsonData [jsonKeyLockedPacks] [i] [jsonKeyPrice].IsInt) {
					_unlockPrice = int.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyPrice].ToString ());
				} else {
					_unlockPrice = 10;
				}

				if (_jsonData [jsonKeyLockedPacks] [i].ContainsKey(jsonKeyLocked) && _jsonData [jsonKeyLockedPacks] [i] [jsonKeyLocked].IsBoolean) {
					_lockedOnServer = bool.Parse (_jsonData [jsonKeyLockedPacks] [i] [jsonKeyLocked].ToString ());
				} else {
					_lockedOnServer = false;
				}

				// Constructing the entry checks its unlock conditions at once, so a pack past its
				// date and not locked on the server is unlocked in player data during parsing. An
				// out-of-range month or day makes the DateTime constructor throw, which stops the
				// rest of the parse.
				_lockedPacks.Add (new LockedPackData (_id, _year, _month, _day, _unlockPrice, _lockedOnServer));
			}
		}
	
	}

	
}
