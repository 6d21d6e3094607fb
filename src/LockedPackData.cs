/*
 * Tracks one level pack that unlocks on a date or by purchase, while the unlocked state itself
 * lives in PlayerDataManager. The constructor and every read of Locked check the pack: if it is
 * not locked on the server and its date has come, it is unlocked in player data. Purchase unlocks
 * it regardless of the date. Locked then reports the player-data state.
 */
using UnityEngine;
using System;
using Tortavel.Kubiko.Localisation;
using Tortavel.Kubiko.UserInterface.Popups;
using Tortavel.Kubiko.API;
using Tortavel.Kubiko.Data.PlayerData;
using Tortavel.Kubiko.Settings;
using Tortavel.ToolKit;

public class LockedPackData 
{
	private int _id;
	private DateTime _unlockTime;
	private int _unlockPrice;
	private bool _lockedOnServer = true;
	
	public LockedPackData(int id, int year, int month, int day, int unlockPrice, bool lockedOnServer)
	{
		_id = id;
		_unlockTime = new DateTime(year,month,day);		
		_unlockPrice = unlockPrice;
		_lockedOnServer = lockedOnServer;

		CheckUnlockConditions();
	}

	private bool CheckUnlockConditions()
	{
		if (!_lockedOnServer && (GetDaysTillPackUnlock() <= 0))
		{
			Unlock ();

			return true;
		}

		return false;
	}	
	
	
	
	public void Purchase()
	{
		Unlock ();
	}	
	
	private void Unlock()
	{
		PlayerDataManager.Instance.UnlockLevelPack (_id, false, true);
	}
	
	public int GetDaysTillPackUnlock()
	{
		double days = GetExactDaysTillPackUnlock();

		if (days > 0) 
		{
			// Rounds partial days up, so 1.2 days left reports 2, and any time past the date
			// reports 0.
			return Mathf.CeilToInt(Convert.ToSingle(days));
		} 
		else 
		{
			return 0;
		}
	}
	
	private double GetExactDaysTillPackUnlock()
	{
		return (UnlockDate - DateTime.Now).TotalDays;
	}
	
	public int ID { get { return _id; } }
	public DateTime UnlockDate { get { return _unlockTime; } }
	public int UnlockPrice { get { return _unlockPrice; } }
	public bool Locked { get
		{
			CheckUnlockConditions();

			return LockedInPlayerData;
		}
	}
	
	private bool LockedInPlayerData { get {
			return !PlayerDataManager.Instance.IsLevelPackUnlocked(_id);
		}
	}
}
