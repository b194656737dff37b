/*
 * Counts charges that refill in real time, one for each reloadingTimeInSeconds elapsed since a
 * start date kept in PlayerPrefs as a string, so progress carries over between sessions. Every
 * method reads startChargingDate, and consuming charges moves that date forward by whole periods.
 */
using UnityEngine;
using System;

public class RealTimeReloadableCurrency : MonoBehaviour_CustomBase {
	
	public int reloadingTimeInSeconds = 20;

	public const string PLAYER_PREFS_KEY_START_CHARGING_DATE = "START_CHARGING_DATE";
	protected bool _startChargingDateParsed;
	protected DateTime _startChargingDate;
	public DateTime startChargingDate
	{
		get
		{
			// A missing key stores the current time, so the first read starts the clock; a stored
			// value is parsed once and then served from the cache.
			if(PlayerPrefs.HasKey(PLAYER_PREFS_KEY_START_CHARGING_DATE))
			{
				if(!_startChargingDateParsed)
				{
					_startChargingDateParsed = true;
					bool result = DateTime.TryParse(PlayerPrefs.GetString(PLAYER_PREFS_KEY_START_CHARGING_DATE, string.Empty), out _startChargingDate);
					if(!result) // The date stored in PlayerPrefs was incompatible (maybe a manual tampering), we reset to now.
					{
						_startChargingDate = DateTime.Now;
						PlayerPrefs.SetString(PLAYER_PREFS_KEY_START_CHARGING_DATE, _startChargingDate.ToString());
					}
				}
			}
			else
			{
				_startChargingDate = DateTime.Now;
				PlayerPrefs.SetString(PLAYER_PREFS_KEY_START_CHARGING_DATE, _startChargingDate.ToString());
			}
			return _startChargingDate;
		}
		set
		{
			_startChargingDateParsed = true;
			_startChargingDate = value;
			PlayerPrefs.SetString(PLAYER_PREFS_KEY_START_CHARGING_DATE, _startChargingDate.ToString());
		}
	}

	public bool debugMode = true;
	
	public void StartCharging()
	{
		// Moves the start to now, dropping accrued time, unless the stored date lies in the
		// future.
		startChargingDate = DateTime.Compare(DateTime.Now, startChargingDate) > 0 ? DateTime.Now : startChargingDate;
	}
	
	public int GetSecondsToNextCharge()
	{
		// The modulo binds before the subtraction: with 20 s periods and 45 s elapsed, 45 % 20 =
		// 5, so 15 is returned; at exactly 40 s it returns 20.
		return reloadingTimeInSeconds - Mathf.FloorToInt((float)DateTime.Now.Subtract(startChargingDate).TotalSeconds) % reloadingTimeInSeconds;
	}
	
	public string GetTimeStringToNextCharge()
	{
		System.TimeSpan toNextChargeTimeSpan = TimeSpan.FromSeconds((double)(reloadingTimeInSeconds - Mathf.FloorToInt((float)DateTime.Now.Subtract(startChargingDate).TotalSeconds) % reloadingTimeInSeconds));
		return toNextChargeTimeSpan.Minutes.ToString("00") + ":" + toNextChargeTimeSpan.Seconds.ToString("00");
	}
	
	public bool HasSomeCharges()
	{
		// Strictly greater, so at exactly one elapsed period this is false while ConsumeAllCharges
		// already returns 1.
		return DateTime.Now.Subtract(startChargingDate).TotalSeconds > reloadingTimeInSeconds;
	}
	
	public int ConsumeAllCharges()
	{		
		int numberOfChargesToConsume = Mathf.FloorToInt((float)DateTime.Now.Subtract(startChargingDate).TotalSeconds / reloadingTimeInSeconds);
		// Advances by whole periods only: 45 s elapsed at 20 s gives 2 charges and moves the start
		// 40 s later, keeping 5 s toward the next.
		startChargingDate = startChargingDate.AddSeconds(reloadingTimeInSeconds * numberOfChargesToConsume);
		return numberOfChargesToConsume;
	}
}
