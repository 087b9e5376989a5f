/*
 * These tests drive the Home scene by clicking paths and running frames, then check prefs, the
 * active scene, files in dataPath and logged analytics events to pin down how the song list buys,
 * unlocks, fetches, caches and previews songs. Most tests seed diamonds, level, remote config or
 * cached files before Boot. Row and Shown read a song's list row and whether its play or pause
 * mark is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Home's song list: buying, playing, fetching and caching songs, unlock by level, previews.
public class SongListTests : FreshEngine
{
	/// <summary>
	/// Content holds the row clones; tests append a row prefab's clone name and a child path to
	/// reach a price, button or preview control.
	/// </summary>
	const string List = "Canvas/Home/SongList/Scroll View/Viewport/Content/";

	/// <summary>
	/// Rows are keyed by the song's file name, the same key that CoreData and the cache use.
	/// </summary>
	static SongItem Row(string song)
	{
		return SongList.instance.items[song].GetComponent<SongItem>();
	}

	/// <summary>
	/// Checks activeSelf, not activeInHierarchy, so a mark counts as shown even while a parent of
	/// it is hidden.
	/// </summary>
	static bool Shown(SongItem row, string mark)
	{
		return row.transform.Find(mark).gameObject.activeSelf;
	}

	[Fact]
	public void ALockedSongBoughtWithDiamondsIsOpenAndPlaysInTheme1()
	{
		PlayerPrefs.SetInt("diamonds", 60);
		Boot();
		// Neon Lights costs 50, and 60 diamonds cover it, so the click buys it: 60 - 50 leaves the
		// 10 checked below.
		Assert.Equal("50", Find(List + "LockedItem(Clone)/Price/Text").GetComponent<Text>().text);

		Host("click " + List + "LockedItem(Clone)/Price/Button");
		Assert.Equal(10, CoreData.instance.GetDiamonds());
		Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("Neon_Lights.mp3", "LOCK"));
		EngineHost.Run(5);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		Assert.Equal("Neon_Lights.mp3", CoreData.instance.GetCurrentSong().path);
		Assert.True(File.Exists(Path.Combine(dataPath, "Neon_Lights.mp3")));
		// The song's version is recorded once the downloaded file lands in dataPath.
		Assert.Equal(1, CoreData.GetSongVersion("Neon_Lights.mp3"));
	}

	[Fact]
	public void WithTooFewDiamondsTheShopOpensAndTheSongStaysLocked()
	{
		Boot();
		Host("click " + List + "LockedItem(Clone)/Price/Button");
		EngineHost.Run(1);
		// Without seeded diamonds the player has 15, so a 50-diamond song is 35 short, and 35
		// fills the {0} slot of the shop title.
		Assert.Equal(LocalizationManager.instance.GetLocalizedValue("NEED_MORE_DIAMONDS").Replace("{0}", "35"), Shop.instance.title.text);
		Assert.Equal(15, CoreData.instance.GetDiamonds());
		Assert.Equal(SONGTYPE.LOCK, CoreData.GetSongType("Neon_Lights.mp3", "LOCK"));
		Assert.Equal("Home", EngineHost.ActiveSceneName);
	}

	[Fact]
	public void ASongThatCantBeFetchedTriesTheThreeSongPathsInTurnThenShowsDownloadFailedOnHome()
	{
		// Three local folders become file URIs with a trailing slash, so a song's file name can be
		// appended straight onto each one.
		string[] paths = new[] { "a", "b", "c" }.Select(d => new Uri(Path.Combine(dataPath, d) + "/").AbsoluteUri).ToArray();
		SetRemoteConfig(new Dictionary<string, object> {
			{ "Songs_Path", Json.Serialize(new Dictionary<string, object> { { "1", paths[0] }, { "2", paths[1] }, { "3", paths[2] } }) } });
		Boot();
		Host("click " + List + "OpenedItem(Clone)/Button");
		EngineHost.Run(3);
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.Equal(LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED"),
			Find("Canvas/MessagePopup(Clone)/Window/Message").GetComponent<Text>().text);
		IEnumerable<object> tried = FirebaseAnalytics.LoggedEvents.Where(e => e.Name == "download_failed").Select(e => e.Parameters["url"]);
		// Each path is tried twice in order, which gives six failures, before the popup shows and
		// no file is kept.
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 2 }.Select(i => paths[i] + "Morning_Run.mp3"), tried);
		Assert.False(File.Exists(Path.Combine(dataPath, "Morning_Run.mp3")));
	}

	// A cached song file that doesn't play fails after the wait and is dropped; Play again fetches it anew and opens Theme1.
	[Fact]
	public void AfterACachedSongFailsToLoadPlayAgainFetchesItAndOpensTheGame()
	{
		// A thousand zero bytes stand in for a file that fails to load, and version 1 marks it
		// current, so no fetch happens until that load fails.
		File.WriteAllBytes(Path.Combine(dataPath, "Morning_Run.mp3"), new byte[1000]);
		CoreData.SetSongVersion("Morning_Run.mp3", 1);
		Boot();
		Host("click Canvas/Home/Play");
		EngineHost.Run(7);
		Assert.Equal("Home", EngineHost.ActiveSceneName);
		Assert.Equal(LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED"), TextAt("Canvas/MessagePopup(Clone)/Window/Message"));
		Host("click Canvas/MessagePopup(Clone)/Window/Close");
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
	}

	// Play tapped while Home's song is still loading: the game opens with the music stopped until the tap to start.
	[Fact]
	public void PlayTappedWhileHomesSongLoadsOpensTheGameSilent()
	{
		File.Copy(Path.Combine(Application.dataPath, "Songs", "Morning_Run.mp3"), Path.Combine(dataPath, "Morning_Run.mp3"));
		CoreData.SetSongVersion("Morning_Run.mp3", 1);
		// With seconds set to 0, Boot runs no frames. The loop steps frames until Home is up, then
		// one more, while the player is still loading.
		Boot(seconds: 0);
		while (EngineHost.ActiveSceneName != "Home") EngineHost.Frame();
		EngineHost.Frame();
		Assert.False(SuperpoweredSDK.instance.IsReady());
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		// The test passes if the music is either stopped or at zero volume.
		Assert.False(SuperpoweredSDK.instance.IsPlaying() && SuperpoweredSDK.instance.GetVolume() > 0);
	}

	[Fact]
	public void SetOpenSongKeepsOpenInPrefsAndCountsTheUnlockOnce()
	{
		Boot();
		PlayerPrefs.SetString("Star_Chaser.mp3", "");
		Assert.Equal(SONGTYPE.LOCK, CoreData.GetSongType("Star_Chaser.mp3", "LOCK"));
		// One song counts as unlocked at start. The second SetOpenSong leaves the count at 2, so a
		// repeat unlock isn't counted, and the achievement's progress follows the same count.
		Assert.Equal(1, CoreData.SongUnlockCount());

		Do(() => CoreData.SetOpenSong("Star_Chaser.mp3"));
		Do(() => CoreData.SetOpenSong("Star_Chaser.mp3"));
		Assert.Equal("OPEN", PlayerPrefs.GetString("Star_Chaser.mp3"));
		Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("Star_Chaser.mp3", "LOCK"));
		Assert.Equal(2, CoreData.SongUnlockCount());
		Assert.Equal(2, AchievementObj.GetByType(AchievementType.UNLOCK_SONG_5).current);
	}

	[Fact]
	public void GetCurrentSongFallsBackToTheFirstOpenSong()
	{
		Boot();
		PlayerPrefs.SetString("current_song", "Gone.mp3");
		// A song name with no entry falls back to Morning_Run, the first open song, while a known
		// name is returned as stored.
		Assert.Equal("Morning_Run.mp3", CoreData.instance.GetCurrentSong().path);
		PlayerPrefs.SetString("current_song", "Star_Chaser.mp3");
		Assert.Equal("Star_Chaser.mp3", CoreData.instance.GetCurrentSong().path);
	}

	[Theory]
	[InlineData(true, 1, false, FILE_DATA_STATUS.READY)]
	[InlineData(true, 0, true, FILE_DATA_STATUS.NEED_UPDATE)]
	[InlineData(false, 1, true, FILE_DATA_STATUS.NONE)]
	public void IsNewDataWhenTheCachedFileIsMissingOrOlderThanTheConfig(bool cached, int version, bool fetch, FILE_DATA_STATUS status)
	{
		Boot();
		if (cached) File.WriteAllBytes(Path.Combine(dataPath, "Star_Chaser.mp3"), new byte[16]);
		CoreData.SetSongVersion("Star_Chaser.mp3", version);
		// A cached file at version 1 is ready. Version 0 is older than the config and needs an
		// update. A missing file needs a fetch whatever its version.
		Assert.Equal(fetch, RemoteFilesData.instance.IsNewData("Star_Chaser.mp3"));
		Assert.Equal(status, RemoteFilesData.instance.currentFileStatus);
	}

	[Theory]
	[InlineData(2, SONGTYPE.LOCK)]
	[InlineData(3, SONGTYPE.OPEN)]
	public void SongListOpensASongByItselfAtItsUnlockLevel(int level, SONGTYPE type)
	{
		// Sky Climb's unlock level is 3, so level 2 keeps it locked and level 3 opens it at Boot.
		PlayerPrefs.SetInt("GameLevel", level);
		Boot();
		Assert.Equal(type, Row("Sky_Climb.mp3").type);
		Assert.Equal(type, CoreData.GetSongType("Sky_Climb.mp3", "LOCK"));
	}

	[Fact]
	public void TheLevelUpThatReachesASongsUnlockLevelOffersItToPlayNext()
	{
		SetRemoteConfig(new Dictionary<string, object> { { "Enable_SongAchievement", 1 } });
		PlayerPrefs.SetInt("GameLevel", 2);
		PlayerPrefs.SetInt("isAutoPlay", 1);
		Boot();
		// With the switch on, the row says its level instead of a price, and offers no buy.
		SongItem row = Row("Sky_Climb.mp3");
		Assert.Equal("Reach level 3 to unlock", row.descText.text);
		Assert.True(row.descText.gameObject.activeInHierarchy);
		Assert.False(row.buttonBg.gameObject.activeInHierarchy);
		Host("click Canvas/Home/Play");
		EngineHost.Run(5);
		// With autoplay on, the press and release at that screen point start the run that levels
		// the player up from 2 to 3.
		Host("press 360 640");
		Host("release");
		// The unlock popup shows up some frames after the level-up, so the test polls for up to 40
		// Run(1) steps.
		for (int i = 0; i < 40 && UnlockNewSong.instance == null; i++) EngineHost.Run(1);
		Assert.Equal(3, CoreData.GetGameLevel());
		Assert.Equal("Sky Climb", UnlockNewSong.instance.itemName.text);

		// Playing from the popup fetches Sky Climb and makes it the current song.
		Host("click Canvas/OverlayCanvas/UnlockNewSong(Clone)/Window/Play");
		EngineHost.Run(6);
		Assert.Equal("Sky_Climb.mp3", CoreData.instance.GetCurrentSong().path);
		Assert.True(File.Exists(Path.Combine(dataPath, "Sky_Climb.mp3")));
	}

	[Fact]
	public void APreviewPlaysFromDataPathAndSwitchesThePlayPauseMarks()
	{
		string remote = Path.Combine(dataPath, "remote");
		Directory.CreateDirectory(Path.Combine(remote, "Preview"));
		File.Copy(Path.Combine(Application.dataPath, "Songs", "Neon_Lights.mp3"), Path.Combine(remote, "Preview", "Neon_Lights.mp3"));
		// DataPath points to the local remote folder, and previews are read from its Preview
		// subfolder.
		SetRemoteConfig(new Dictionary<string, object> { { "DataPath", new Uri(remote + "/").AbsoluteUri } });
		File.Copy(Path.Combine(Application.dataPath, "Songs", "Morning_Run.mp3"), Path.Combine(dataPath, "Morning_Run.mp3"));
		CoreData.SetSongVersion("Morning_Run.mp3", 1);
		Boot();
		Assert.True(SuperpoweredSDK.instance.IsPlaying());
		Assert.True(SuperpoweredSDK.instance.GetVolume() > 0);
		SongItem current = Row("Morning_Run.mp3"), preview = Row("Neon_Lights.mp3");
		Assert.True(Shown(current, "Pause"));
		Assert.True(Shown(preview, "Play"));

		Host("click " + List + "LockedItem(Clone)/Preview");
		EngineHost.Run(2);
		AudioSource audio = HomeManager.instance.groundMusic.audioSource;
		Assert.True(audio.isPlaying);
		Assert.NotNull(audio.clip);
		// A preview plays through Home's ground music AudioSource and sets the player's volume to
		// 0. The Play and Pause marks swap on both the previewed row and the current row.
		Assert.Equal(0, SuperpoweredSDK.instance.GetVolume());
		Assert.True(Shown(preview, "Pause") && !Shown(preview, "Play"));
		Assert.True(Shown(current, "Play") && !Shown(current, "Pause"));
	}
}
