/*
 * Exercises the options, background-music and UI-sound components together by building each one on
 * an inactive GameObject, setting its fields, then activating it so its startup code already sees
 * the configured values. The music tests advance time with EngineHost.RunFrames and check
 * cross-fade and ducking volumes at fixed points. The options tests read back PlayerPrefs and the
 * static sounds event. The button tests send engine messages and count one-shot plays in
 * AudioSource.playHistory. Any PlayerPrefs value meant to act as saved state is written before the
 * helper that builds the component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class Job09_OptionsMusicSoundsTests : EngineTest
{
	// Options come from the scene file, not from the constructor (which writes PlayerPrefs).
	static OptionsManager.Option Opt(string name)
	{
		// GetUninitializedObject skips the Option constructor, so a test can seed PlayerPrefs
		// first; only name and defaultValue are filled in, and every other field keeps its type
		// default.
		var o = (OptionsManager.Option)RuntimeHelpers.GetUninitializedObject(typeof(OptionsManager.Option));
		o.name = name;
		o.defaultValue = true;
		return o;
	}

	static OptionsManager Options()
	{
		// Fields are assigned while the object is inactive and it is activated last, so the
		// component's Awake and OnEnable run with both options already in the list.
		GameObject go = Inactive("Options");
		OptionsManager om = go.AddComponent<OptionsManager>();
		om.options = new List<OptionsManager.Option> { Opt(OptionsManager.OPTION_MUSIC), Opt(OptionsManager.OPTION_SOUNDS) };
		go.SetActive(true);
		return om;
	}

	/// <summary>
	/// Each clip is 60 seconds of mono audio (44100 × 60 samples at 44100 Hz), which is long enough
	/// to keep playing through the few seconds of fades the tests simulate.
	/// </summary>
	static MainMusicManager.BackgroundMusic Music(string name, float volume)
		=> new MainMusicManager.BackgroundMusic { musicName = name, audioClip = AudioClip.Create(name, 44100 * 60, 1, 44100, false), volume = volume };

	static MainMusicManager MusicManager()
	{
		GameObject go = Inactive("Music");
		MainMusicManager mm = go.AddComponent<MainMusicManager>();
		mm.currentMusic = new MainMusicManager.BackgroundMusicAudioSource(go.AddComponent<AudioSource>());
		mm.otherMusic = new MainMusicManager.BackgroundMusicAudioSource(go.AddComponent<AudioSource>());
		// Autoplay is turned off, so nothing plays until a test or a CyclicMusicSelection asks for
		// it.
		mm.playBackgroundMusicAtStart = false;
		go.SetActive(true);
		return mm;
	}

	static CyclicMusicSelection Selection(bool playAtStart, params MainMusicManager.BackgroundMusic[] musics)
	{
		GameObject go = Inactive("Selection");
		CyclicMusicSelection cs = go.AddComponent<CyclicMusicSelection>();
		cs.musics = musics;
		cs.playCurrentMusicAtStart = playAtStart;
		go.SetActive(true);
		return cs;
	}

	static UIPlaySoundOnlyWithSoundOptionOn Button(UIPlaySoundOnlyWithSoundOptionOn.Trigger trigger, AudioClip clip)
	{
		GameObject go = Inactive("Button");
		var ps = go.AddComponent<UIPlaySoundOnlyWithSoundOptionOn>();
		ps.audioClip = clip;
		ps.trigger = trigger;
		go.SetActive(true);
		return ps;
	}

	/// <summary>
	/// Counts only PlayOneShot entries for this clip in the shared play history, so music playback
	/// and other clips are ignored.
	/// </summary>
	static int OneShots(AudioClip clip) => AudioSource.playHistory.Count(r => r.oneShot && r.clip == clip);

	[Fact]
	public void MusicIsKeptCrossFadedDuckedAndSwitched_ClickSoundOnlyWithSoundsOn()
	{
		// A saved index of 2 makes the selection start on m2 (volume 0.6) at its first frame.
		PlayerPrefs.SetInt(CyclicMusicSelection.playerPrefsMusicIndexLastUsedCode, 2);
		OptionsManager options = Options();
		MainMusicManager mm = MusicManager();
		AudioSource a = mm.currentMusic.audioSource, b = mm.otherMusic.audioSource;
		var m = new[] { Music("m0", 0.8f), Music("m1", 1f), Music("m2", 0.6f) };
		CyclicMusicSelection selection = Selection(true, m);
		AudioClip click = AudioClip.Create("click", 4410, 1, 44100, false);
		UIPlaySoundOnlyWithSoundOptionOn button = Button(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnClick, click);

		EngineHost.RunFrame();
		Assert.Same(m[2].audioClip, a.clip);
		Assert.True(a.isPlaying);
		Assert.Equal(0.6f, a.volume, 4);

		// Next after index 2 of three musics wraps to 0, and the new index is saved at once,
		// before any frame runs.
		selection.ChangeMusicToNext();
		Assert.Equal(0, PlayerPrefs.GetInt(CyclicMusicSelection.playerPrefsMusicIndexLastUsedCode));
		// After four 0.125 s frames, b holds m0 at 0.8 × √0.75 ≈ 0.693 and a still has m2 at (1 −
		// √0.75) × 0.6 ≈ 0.080. Each source's gain is therefore a factor f or 1 − f of its track's
		// own volume, with f ≈ 0.866 at this point.
		EngineHost.RunFrames(4, 0.125f);
		Assert.Same(m[0].audioClip, b.clip);
		Assert.Equal(0.8f * Mathf.Sqrt(0.75f), b.volume, 3);
		Assert.Equal((1f - Mathf.Sqrt(0.75f)) * 0.6f, a.volume, 3);
		// Five more frames (1.125 s in total) finish the fade: a is stopped and b sits at m0's
		// full 0.8.
		EngineHost.RunFrames(5, 0.125f);
		Assert.False(a.isPlaying);
		Assert.True(b.isPlaying);
		Assert.Equal(0.8f, b.volume, 4);

		// Ducking scales the playing volume to 70 %, so 0.8 × 0.7 = 0.56; RestoreVolume returns it
		// to the track's own 0.8.
		mm.DecreaseTemporarilyVolume();
		Assert.Equal(0.56f, b.volume, 4);
		mm.RestoreVolume();
		Assert.Equal(0.8f, b.volume, 4);

		// Turning music off saves 0 under OPTION_MUSIC and mutes both sources instead of stopping
		// them.
		options.SwitchMusic();
		Assert.False(options.isMusicOn);
		Assert.Equal(0, PlayerPrefs.GetInt("OPTION_MUSIC"));
		Assert.True(a.mute && b.mute);

		// The first click plays because sounds start on. Sounds are then switched off, so the
		// second click must stay silent and exactly one one-shot is expected.
		button.SendMessage("OnClick");
		options.SwitchSounds();
		button.SendMessage("OnClick");
		Assert.Equal(1, OneShots(click));
		AssertNoErrors();
	}

	[Fact]
	public void Options_SavedValueBeatsDefault_SwitchesAreAnnounced_UnknownOnesCreated_OneManager()
	{
		// A saved 0 for sounds must win over the option's default of true. Music has nothing
		// saved, so it takes its default and writes 1 back.
		PlayerPrefs.SetInt("OPTION_SOUNDS", 0);
		OptionsManager om = Options();
		var announced = new List<bool>();
		OptionsManager.OptionsSoundsEvent h = s => announced.Add(s);
		// The event is static, so the handler is removed in finally to keep it from reaching other
		// tests.
		OptionsManager.onSoundsStatusHasChanged += h;
		try
		{
			Assert.True(om.isMusicOn);
			Assert.Equal(1, PlayerPrefs.GetInt("OPTION_MUSIC", -1));
			Assert.False(om.isSoundsOn);
			om.SwitchSounds();
			// Switching sounds from off to on announces the new state once, with true.
			Assert.Equal(new[] { true }, announced);

			// Unknown option names are created on first use with a warning. VIBRATE reads as off
			// and then switches on, HINTS is set off, and exactly two such warnings are expected,
			// one per new name.
			Assert.False(om.IsOptionOn("VIBRATE"));
			om.SwitchOption("VIBRATE");
			Assert.True(om.IsOptionOn("VIBRATE"));
			om.SetOption("HINTS", false);
			Assert.False(om.IsOptionOn("HINTS"));
			Assert.Equal(2, EngineHost.Log.Count(e => e.type == LogType.Warning && e.message.EndsWith("does not exist, creating it.")));
			// Switching or setting other options never raises the sounds event, so the list still
			// holds only the earlier entry.
			Assert.Single(announced);

			// A second OptionsManager activated later removes itself within a frame, leaving the
			// first one as the static manager.
			GameObject extra = Inactive("Options 2");
			extra.AddComponent<OptionsManager>();
			extra.SetActive(true);
			EngineHost.RunFrame();
			Assert.Null(extra.GetComponent<OptionsManager>());
			Assert.Same(om, OptionsManager.manager);
		}
		finally { OptionsManager.onSoundsStatusHasChanged -= h; }
	}

	[Fact]
	public void Music_SameClipNotRestarted_PlayNowCutsAFade_DuckingDuringAFadeEndsLow()
	{
		Options();
		MainMusicManager mm = MusicManager();
		AudioSource a = mm.currentMusic.audioSource, b = mm.otherMusic.audioSource;
		var m0 = Music("m0", 1f);
		mm.LoadNewMusicNow(m0);
		// Loading the same AudioClip again only changes the volume to 0.5. It does not restart the
		// clip, so the play history still holds just the first play.
		mm.LoadNewMusicNow(new MainMusicManager.BackgroundMusic { audioClip = m0.audioClip, volume = 0.5f });
		Assert.Single(AudioSource.playHistory);
		Assert.Equal(0.5f, a.volume, 4);

		// m1 starts a fade, and half a second in, LoadNewMusicNow with m2 cuts it. After eight
		// more 0.25 s frames, m2 plays alone on b at its own 0.9 and a is stopped.
		mm.LoadNewMusic(Music("m1", 1f));
		EngineHost.RunFrames(2, 0.25f);
		var m2 = Music("m2", 0.9f);
		mm.LoadNewMusicNow(m2);
		EngineHost.RunFrames(8, 0.25f);
		Assert.Same(m2.audioClip, b.clip);
		Assert.True(b.isPlaying);
		Assert.False(a.isPlaying);
		Assert.Equal(0.9f, b.volume, 4);

		// A fade to m3 is ducked halfway through. Once the fade completes, b is stopped and a ends
		// at 1 × 0.7 = 0.7 instead of returning to full volume.
		mm.LoadNewMusic(Music("m3", 1f));
		EngineHost.RunFrames(2, 0.25f);
		mm.DecreaseTemporarilyVolume();
		EngineHost.RunFrames(4, 0.25f);
		Assert.False(b.isPlaying);
		Assert.Equal(0.7f, a.volume, 4);
		AssertNoErrors();
	}

	[Fact]
	public void Selection_WrapsAndClamps_AndUsesAnAutoMadeMusicManagerThatFollowsTheMusicOption()
	{
		// Music is saved as off and the selection has no autoplay, so after the first frame no
		// MainMusicManager exists yet.
		PlayerPrefs.SetInt("OPTION_MUSIC", 0);
		Options();
		var m = new[] { Music("m0", 1f), Music("m1", 1f), Music("m2", 1f) };
		CyclicMusicSelection selection = Selection(false, m);
		var changes = new List<MainMusicManager.BackgroundMusic>();
		selection.onMusicSelectionChange += changes.Add;
		EngineHost.RunFrame();
		Assert.Null(Object.FindObjectOfType<MainMusicManager>());

		// Previous from index 0 wraps to 2 and raises onMusicSelectionChange once with m[2]. This
		// first use creates a music manager named "(AutoInstantiated)", and both of its sources
		// are muted because music is off.
		selection.ChangeMusicToPrevious();
		Assert.Equal(2, selection.musicIndex);
		Assert.Same(m[2], changes.Single());
		MainMusicManager auto = MainMusicManager.manager;
		Assert.Equal("MainMusicManager (AutoInstantiated)", auto.gameObject.name);
		Assert.Same(m[2].audioClip, auto.currentMusic.audioSource.clip);
		Assert.True(auto.currentMusic.audioSource.mute && auto.otherMusic.audioSource.mute);

		// An index of −3 is clamped to 0 rather than wrapped, and the instant change loads m0 and
		// plays it even while muted.
		selection.ChangeMusicToIndexInstant(-3);
		Assert.Equal(0, selection.musicIndex);
		Assert.Same(m[0].audioClip, auto.currentMusic.audioSource.clip);
		Assert.True(auto.currentMusic.audioSource.isPlaying);
		AssertNoErrors();
	}

	/// <summary>
	/// Each row gives the trigger, the message sent, its argument, whether the component is
	/// enabled, and the expected plays. OnMouseOver answers OnHover(true), OnMouseOut answers
	/// OnHover(false), and OnRelease answers OnPress(false). A message the trigger does not listen
	/// to plays nothing.
	/// </summary>
	[Theory]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnMouseOver, "OnHover", true, true, 1)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnMouseOut, "OnHover", true, true, 0)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnMouseOut, "OnHover", false, true, 1)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnPress, "OnPress", true, true, 1)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnRelease, "OnPress", false, true, 1)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnRelease, "OnPress", false, false, 0)]
	[InlineData(UIPlaySoundOnlyWithSoundOptionOn.Trigger.OnPress, "OnClick", null, true, 0)]
	public void ButtonSound_PlaysOnlyOnItsOwnTriggerWhileEnabled(UIPlaySoundOnlyWithSoundOptionOn.Trigger trigger, string message, object arg, bool enabled, int plays)
	{
		Options();
		AudioClip clip = AudioClip.Create("ui", 4410, 1, 44100, false);
		UIPlaySoundOnlyWithSoundOptionOn button = Button(trigger, clip);
		// Unity's SendMessage still reaches disabled components, so the row with enabled false and
		// zero plays shows that the handler itself checks this flag.
		button.enabled = enabled;
		button.SendMessage(message, arg);
		Assert.Equal(plays, OneShots(clip));
	}
}
