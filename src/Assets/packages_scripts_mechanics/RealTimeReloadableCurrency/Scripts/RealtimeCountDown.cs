/*
 * Logs the current time and, when a previous run stored one under "TestLastDate", the time elapsed
 * since then, then stores the current time for the next start.
 */
using UnityEngine;
using System;

public class RealtimeCountDown : MonoBehaviour_CustomBase {
	
	protected DateTime lastDate;
	
	private void Start()
	{
		lastDate = DateTime.Now;
		
		Debug.Log("Last Date " + lastDate.ToString());
		
		DateTime storedLastDate = DateTime.Today;
		if(DateTime.TryParse(PlayerPrefs.GetString("TestLastDate", string.Empty), out storedLastDate))
		{
			Debug.Log("Since last date : " + (lastDate - storedLastDate).ToString());
		}
		
		PlayerPrefs.SetString("TestLastDate", lastDate.ToString());
	}
}
