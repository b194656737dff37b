/*
 * Logs Unity lifecycle callbacks with frame and time stamps and shows GUI buttons that switch
 * logging of the update loops and of OnGUI. On quit it writes a text file named after this object
 * into persistent data. Start reports whether that file exists, so a later run shows whether an
 * earlier quit handler wrote it.
 */
using UnityEngine;
using System.IO;

public class TestMonobehaviourEvents : MonoBehaviour 
{
	public bool UpdatesLogEnable;
	public bool OnGuiLogEnable;

	public Rect guiButtonRect, updateButtonRect;

	private bool savedFileExists;
	
	public bool allowQuitButton;
	
	private void OnGUI()
	{
		if(OnGuiLogEnable)
		{
			DEBUG_LOG("OnGUI");
		}
		
		// Button labels start with the object name so several instances can be told apart on
		// screen.
		if (GUI.Button(updateButtonRect, name+" "+(UpdatesLogEnable ? "Disable updates" : "Enable updates")))
		{
			UpdatesLogEnable = !UpdatesLogEnable;
		}
		
		if (GUI.Button(guiButtonRect, name+" "+(OnGuiLogEnable ? "Disable OnGUI" : "Enable OnGUI")))
		{
			OnGuiLogEnable = !OnGuiLogEnable;
		}

		// A full-width label 50 px high along the bottom edge reports the file check made in
		// Start.
		GUI.Label(new Rect(0f, Screen.height-50, Screen.width, 50), savedFileExists ? "File exists" : "File NOT exists");
		
		// The quit button sits in the bottom-right 150x50 px, over the right end of the label.
		if(allowQuitButton && GUI.Button(new Rect(Screen.width-150, Screen.height-50, 150, 50), "QUIT"))
        {
            Application.Quit();
        }
	}
	
	private void Start()
	{
		DEBUG_LOG("Start");
		// The file path must match the one written in OnApplicationQuit.
		savedFileExists = File.Exists(Application.persistentDataPath+"/"+name+".txt");
	}
	
	private void Awake()
	{
		DEBUG_LOG("Awake");
	}
	
	void DEBUG_LOG(string text)
	{
		// Each line carries frameCount, time, realtimeSinceStartup and deltaTime, so the order and
		// timing of callbacks can be compared.
		Debug.Log(name+"  "+text
				+"  frameCount = "+Time.frameCount
				+"  time = "+Time.time
				+"  realTimeSinceStartup = "+Time.realtimeSinceStartup
				+"  deltaTime = "+Time.deltaTime);
	}
	
	private void FixedUpdate()
	{
		if(UpdatesLogEnable)
		{
			DEBUG_LOG("FixedUpdate");
		}
	}
	
	private void LateUpdate()
	{
		if(UpdatesLogEnable)
		{
			DEBUG_LOG("LateUpdate");
		}
	}
	
	private void Update()
	{
		if(UpdatesLogEnable)
		{
			DEBUG_LOG("Update");
		}
	}
	
	private void OnEnable()
	{
		DEBUG_LOG("OnEnable");
	}
	private void OnDisable()
	{
		DEBUG_LOG("OnDisable");
	}
	private void OnDestroy()
	{
		DEBUG_LOG("OnDestroy");
	}
	private void OnApplicationPause(bool pause)
	{
		DEBUG_LOG("OnApplicationPause "+pause);
	}
	
	private void OnApplicationQuit()
	{
		// Writing happens before the log call, so the file exists even if logging never shows.
		File.WriteAllText(Application.persistentDataPath+"/"+name+".txt", "tagadac");
		DEBUG_LOG("OnApplicationQuit");
	}
}
