/*
 * Cycles through a list of background musics. The selected index lives in PlayerPrefs instead of a
 * field, so it persists between sessions. The index setter clamps, saves and raises the change
 * event. Each change method then asks MainMusicManager to load the resulting track, either
 * normally or immediately.
 */
using UnityEngine;

public class CyclicMusicSelection : MonoBehaviour_CustomBase
{
	public const string playerPrefsMusicIndexLastUsedCode = "LAST_MUSIC_INDEX_USED";

	public delegate void OnMusicSelectionChange(MainMusicManager.BackgroundMusic newMusic);
	public event OnMusicSelectionChange onMusicSelectionChange;

	public MainMusicManager.BackgroundMusic[] musics;

	public bool playCurrentMusicAtStart = true;
	
	public MainMusicManager.BackgroundMusic currentMusic
	{
		get
		{
			return musics[musicIndex];
		}
	}

	public int musicIndex
	{
		get
		{
			return PlayerPrefs.GetInt(playerPrefsMusicIndexLastUsedCode, 0);
		}
		protected set
		{
			PlayerPrefs.SetInt(playerPrefsMusicIndexLastUsedCode, Mathf.Clamp(value, 0, musics.Length - 1));

			if (onMusicSelectionChange != null)
			{
				onMusicSelectionChange(currentMusic);
			}
		}
	}

	public void ChangeMusicToPrevious()
	{
		// Adding Length before subtracting keeps the operand non-negative, so index 0 of 4 gives
		// (0+3) % 4 = 3.
		ChangeMusicToIndex((musicIndex + musics.Length - 1) % musics.Length);
	}

	public void ChangeMusicToNext()
	{
		ChangeMusicToIndex((musicIndex + 1) % musics.Length);
	}

	public void ChangeMusicToIndex(int newIndex)
	{
		musicIndex = newIndex;
		MainMusicManager.manager.LoadNewMusic(currentMusic);
	}

	public void ChangeMusicToIndexInstant(int newIndex)
	{
		musicIndex = newIndex;
		MainMusicManager.manager.LoadNewMusicNow(currentMusic);
	}

	protected void Start()
	{
		if (playCurrentMusicAtStart)
		{
			ChangeMusicToIndexInstant(musicIndex);
		}
	}
}
