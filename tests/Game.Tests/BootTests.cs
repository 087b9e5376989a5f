/*
 * Boots the game through the FreshEngine host and checks what one launch leaves for the next.
 * Restart keeps the data folder and PlayerPrefs, so each second Boot sees what the first one
 * saved. The tests cover three things: the first-launch flow, how remote config is merged, and
 * which settings carry over to the next launch.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : FreshEngine
{
	[Fact]
	public void FirstLaunchPlaysTheFirstOpenSongThenTheNextLaunchGoesHome()
	{
		// home: false leaves the intro pref unset, so the first-launch path runs. It gets 15
		// seconds instead of the default 10.
		Boot(home: false, seconds: 15);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		Assert.Equal("Morning Run", CoreData.instance.GetCurrentSong().name);
		// The first song is written into the data folder under its path name.
		Assert.True(File.Exists(Path.Combine(dataPath, "Morning_Run.mp3")));

		// The second Boot is a second launch on the same folder and prefs, so it lands on Home
		// instead of Theme1.
		Restart();
		Boot(home: false);
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.Equal("Morning Run", Find("Canvas/Home/SongName").GetComponent<Text>().text);
		// This is the price text of the first locked song row in the Home list.
		Assert.Equal("50", Find("Canvas/Home/SongList/Scroll View/Viewport/Content/LockedItem(Clone)/Price/Text").GetComponent<Text>().text);
	}

	[Fact]
	public void RemoteConfigMergesPlainAndSettingsKeysAndSkipsNewUserParamsUnlessAdmin()
	{
		// DiamondSettings holds JSON whose keys are read with a Diamond prefix, so "_Video_1st"
		// becomes Key.Diamond_Video_1st. NewUserParams names keys that only an admin takes from
		// the remote config.
		SetRemoteConfig(new Dictionary<string, object> {
			{ "Price_Ball", 300 }, { "UpSpeedMax", 1.5 }, { "DiamondSettings", "{\"_Video_1st\": 33}" },
			{ "NewUserParams", "Price_Upload_Song" }, { "Price_Upload_Song", 5 } });
		Boot();
		Assert.Equal(300, RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball));
		Assert.Equal(1.5f, RemoteCfg.GetFloat(RemoteCfg.Key.UpSpeedMax));
		Assert.Equal(33, RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st));
		// Price_Upload_Song stays 100 instead of the remote 5, because it is listed in
		// NewUserParams and the player is not an admin.
		Assert.Equal(100, RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song));
		// Fetched values are also cached in PlayerPrefs under an "rc_" prefix.
		Assert.Equal(300, PlayerPrefs.GetInt("rc_Price_Ball"));

		// This is set before Restart so that the next launch reads it.
		PlayerPrefs.SetInt("IsAdmin", 1);
		Restart();
		Boot();
		Assert.Equal(5, RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song));
	}

	[Fact]
	public void ConfigurationStartsWithIntroSoundAndMusicOnAndKeepsWhatIsSet()
	{
		Boot(home: false, seconds: 15);
		Assert.True(Configuration.instance.isTutorial);
		Assert.False(Configuration.IntroIsOn());
		Assert.True(Configuration.instance.SoundIsOn());
		Assert.True(Configuration.instance.MusicIsOn());
		Assert.True(Configuration.FreeAddSongIsOn());
		// These changes must come back after Restart.
		Configuration.instance.SetSoundOff();
		PlayerPrefs.SetInt("isAutoPlay", 1);

		Restart();
		Boot(home: false);
		// The tutorial flag is only on for the first launch.
		Assert.False(Configuration.instance.isTutorial);
		Assert.False(Configuration.instance.SoundIsOn());
		Assert.True(Configuration.instance.isAutoPlay);
	}
}
