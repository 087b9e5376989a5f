/*
 * Drives the booted game through host commands such as click and wait, then checks the scene tree,
 * PlayerPrefs and songlocal.csv in the test's data folder. Storage fakes the device storage: it
 * creates folders, copies a shipped mp3 into each and points EXTERNAL_STORAGE at them, and each
 * test calls it before Boot. Titles and Text read back what the file selector and other panels
 * show. Imports go through a list button and the selector's Yes confirmation, and ImportClickTrack
 * reuses that path for the tempo tests. The first test also places Midi's bytes in a .bin file
 * next to the mp3 and expects those notes after the import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Local songs: an mp3 imported from the device storage (EXTERNAL_STORAGE), listed, kept in songlocal.csv, removed.
public class LocalSongTests : FreshEngine
{
	/// <summary>
	/// Path prefix of the home song list's content, which holds Button1 to Button3 and the
	/// LocalItem rows.
	/// </summary>
	const string List = "Canvas/Home/SongList/Scroll View/Viewport/Content/";
	const string Selector = "Canvas/FileSelector(Clone)/";
	/// <summary>
	/// Rows in the selector are found under this prefix by their clone names, ItemFolder(Clone) and
	/// ItemFile(Clone).
	/// </summary>
	const string Items = Selector + "Scroll View/Viewport/Content/";

	// Storage folders sd0.. under the test's folder, each with an mp3 and an empty sub-folder.
	string[] Storage(int count)
	{
		// One folder per storage, named sd0, sd1 and so on; for count 2 that gives sd0 and sd1,
		// each holding Sub and My-Road_Song.mp3.
		string[] dirs = new string[count];
		for (int i = 0; i < count; i++)
		{
			dirs[i] = Path.Combine(dataPath, "sd" + i);
			// Creating the Sub path also creates its parent sd folder.
			Directory.CreateDirectory(Path.Combine(dirs[i], "Sub"));
			// File.Copy without overwrite throws when the target already exists, so this runs once
			// per folder; ImportClickTrack overwrites the copy afterwards.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Songs", "Morning_Run.mp3"), Path.Combine(dirs[i], "My-Road_Song.mp3"));
		}
		// All the folders are joined with Path.PathSeparator. The variable is set for the whole
		// process and stays set until another call to Storage replaces it.
		Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", string.Join(Path.PathSeparator, dirs));
		return dirs;
	}

	// The file selector's rows in list order.
	static string[] Titles()
	{
		// Inactive rows are skipped. TrimEnd drops the trailing slash of Items so that the path
		// names the Content object itself.
		return Find(Items.TrimEnd('/')).GetComponentsInChildren<FileSelectorItem>().Where(i => i.gameObject.activeSelf).Select(i => i.title.text).ToArray();
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<Text>().text;
	}

	// A MIDI file of two notes.
	static byte[] Midi()
	{
		// Format 1 at 480 ticks a quarter. Track 0 holds a tempo of 500000 µs a quarter, which is
		// 120 bpm. Track 1 holds note 60 at tick 0 and note 62 at tick 480, which is half a second
		// later. Each track ends with EndTrack at tick 1000.
		MidiEventCollection events = new MidiEventCollection(1, 480);
		events.AddTrack();
		events.AddTrack();
		events.AddEvent(new TempoEvent(500000, 0), 0);
		events.AddEvent(new NoteOnEvent(0, 1, 60, 100, 100), 1);
		events.AddEvent(new NoteOnEvent(480, 1, 62, 100, 100), 1);
		for (int track = 0; track < 2; track++)
			events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 1000), track);
		events.PrepareForExport();
		MemoryStream stream = new MemoryStream();
		MidiFile.Export(stream, events);
		return stream.ToArray();
	}

	[Fact]
	public void ImportedSongIsListedKeptSurvivesANewRunAndRemoveTakesItAway()
	{
		string sd = Storage(1)[0];
		string mp3 = Path.Combine(sd, "My-Road_Song.mp3");
		File.WriteAllBytes(Path.Combine(sd, "My-Road_Song.bin"), Midi());
		Boot();
		Host("click " + List + "Button1");
		Host("wait 1");
		// The selector opens at the single storage root, listing the Sub folder first and then the
		// mp3 under its title from FileNameToTitle.
		Assert.Equal(new[] { "Sub", "My Road Song" }, Titles());
		// Deleting Sub after the list was built leaves a stale row, so clicking it must show the
		// can't-open message with the full path.
		Directory.Delete(Path.Combine(sd, "Sub"));
		Host("click " + Items + "ItemFolder(Clone)");
		Assert.Equal("Can't open the folder: " + Path.Combine(sd, "Sub"), Text("Canvas/MessagePopup(Clone)/Window/Message"));
		// Up lists the folder again, this time without Sub.
		Host("click " + Selector + "Window/Up");
		Host("wait 1");
		Assert.Equal(new[] { "My Road Song" }, Titles());

		Host("click " + Items + "ItemFile(Clone)");
		Assert.Equal("Import this song?\n<color='#00F8FE'>My Road Song</color>", Text(Selector + "Window/Confirm/Text"));
		Host("click " + Selector + "Window/Confirm/Buttons/Yes");
		// Five seconds give the import time to finish and the Theme1 game scene time to load; the
		// notes are expected to come from the .bin beside the mp3.
		Host("wait 5");
		Assert.Equal("Theme1", EngineHost.ActiveSceneName);
		Assert.Equal(mp3, CoreData.instance.GetCurrentSong().path);
		Assert.Equal(new[] { 60, 62 }, RemoteFilesData.instance.noteDatas.Select(n => n.note));
		// The first import is the free one, and it is used up afterwards.
		Assert.False(Configuration.FreeAddSongIsOn());
		string csv = Path.Combine(dataPath, "songlocal.csv");
		// Each row of songlocal.csv starts with the Base64 of the path and then of the title.
		Assert.Contains(Util.Base64Encode(mp3) + "," + Util.Base64Encode("My Road Song") + ",", File.ReadAllText(csv));

		// A best score stored under "bestscore" plus the path lets the test show that Remove
		// deletes it.
		PlayerPrefs.SetInt("bestscore" + mp3, 50);
		// Restart followed by Boot is a new run, so the list row can only come from songlocal.csv.
		Restart();
		Boot();
		Assert.Equal("My Road Song", Text(List + "LocalItem(Clone)/Name"));
		Assert.True(Find(List + "Button2").activeSelf);
		Host("click " + List + "LocalItem(Clone)/Details");
		Assert.Equal("My Road Song", Text("Canvas/SongDetails(Clone)/Window/Title"));
		Host("click Canvas/SongDetails(Clone)/Window/Remove");
		Host("wait 1");
		Assert.Null(Find(List + "LocalItem(Clone)"));
		Assert.Null(Find("Canvas/SongDetails(Clone)"));
		Assert.DoesNotContain(Util.Base64Encode(mp3), File.ReadAllText(csv));
		Assert.False(PlayerPrefs.HasKey("bestscore" + mp3));
	}

	// click100.mp3 (6 s of 1 kHz clicks at 100 bpm, encoded by lame at 16 kHz mono 16 kbps) imports with its tempo; the ball hops to it.
	[Fact]
	public void ImportedClickTrackKeepsItsTempo()
	{
		ImportClickTrack();
		// Row 0 is the header; row 1 is the imported song, and its third field is the BMP. One
		// jump is one beat, so 100 bpm gives 60 / 100 = 0.6 s, compared to three decimals.
		float bpm = float.Parse(File.ReadAllLines(Path.Combine(dataPath, "songlocal.csv"))[1].Split(',')[2]);
		Assert.InRange(bpm, 95, 105);
		Assert.Equal(60f / bpm, Spawner.s.jumpTime, 3);
	}

	// On a phone set to a comma-decimal language the tempo and first beat found on import are kept and read back the same.
	[Fact]
	public void ImportedTempoSurvivesANewRunInACommaDecimalCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE uses a comma as its decimal mark, the same character that separates csv fields.
		// The values read after a restart must equal exactly those found at import.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			string mp3 = ImportClickTrack();
			Item imported = RemoteFilesData.instance.localSongList[mp3];
			Assert.InRange(imported.bmp, 95, 105);
			Restart();
			Boot();
			Item read = RemoteFilesData.instance.localSongList[mp3];
			Assert.Equal(imported.bmp, read.bmp);
			Assert.Equal(imported.startTime, read.startTime);
		}
		finally
		{
			// Restored in finally so that a failing assert does not leave this thread in de-DE for
			// later tests.
			CultureInfo.CurrentCulture = culture;
		}
	}

	// Imports click100.mp3 as My-Road_Song.mp3 through the list's free import; returns its path.
	string ImportClickTrack()
	{
		string mp3 = Path.Combine(Storage(1)[0], "My-Road_Song.mp3");
		// Overwrite is needed because Storage already copied Morning_Run.mp3 under this name.
		File.Copy(Path.Combine(AppContext.BaseDirectory, "click100.mp3"), mp3, true);
		Boot();
		Host("click " + List + "Button1");
		Host("wait 1");
		Host("click " + Items + "ItemFile(Clone)");
		Host("click " + Selector + "Window/Confirm/Buttons/Yes");
		Host("wait 5");
		return mp3;
	}

	// The import for Price_Upload_Song (100) diamonds, offered past the free and the video imports (two local songs):
	// paid on Yes, or, when diamonds went on something else since the list was built, the shop asks for those missing.
	[Theory]
	[InlineData(130, null, 30)]
	[InlineData(15, "You need 85 more diamonds", 15)]
	public void ImportForDiamondsPaysThePriceOrOpensTheShop(int diamonds, string shopTitle, int left)
	{
		// Called only so that EXTERNAL_STORAGE points at a folder with one mp3.
		Storage(1);
		string csv = "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version";
		// Two OPEN local songs written straight into the csv put the next import past the free and
		// video ones.
		foreach (string song in new[] { "A", "B" }) csv += "\n" + Util.Base64Encode("/music/" + song + ".mp3") + "," + Util.Base64Encode(song) + ",120,0,0,OPEN,0";
		File.WriteAllText(Path.Combine(dataPath, "songlocal.csv"), csv);
		// The list is built with 130 diamonds, and SetDiamonds changes the balance after it. With
		// 15 the shop asks for 100 - 15 = 85 more, opens no selector and leaves 15. With 130 the
		// Yes click pays 100 and leaves 30.
		PlayerPrefs.SetInt("diamonds", 130);
		Boot();
		CoreData.instance.SetDiamonds(diamonds);
		Host("click " + List + "Button3");
		Host("wait 1");
		if (shopTitle != null)
		{
			Assert.Equal(shopTitle, Text("Canvas/Shop(Clone)/Window/Title"));
			Assert.Null(Find(Selector.TrimEnd('/')));
		}
		else
		{
			Host("click " + Items + "ItemFile(Clone)");
			Host("click " + Selector + "Window/Confirm/Buttons/Yes");
		}
		Assert.Equal(left, CoreData.instance.GetDiamonds());
		// Paying with diamonds does not use up the free import.
		Assert.True(Configuration.FreeAddSongIsOn());
	}

	[Fact]
	public void LoadSongLocalDecodesBase64PathsOpensNumbersAndRaisesLowBpm()
	{
		string b = Util.Base64Encode("/music/b.mp3"), a = Util.Base64Encode("/music/a.mp3");
		File.WriteAllText(Path.Combine(dataPath, "songlocal.csv"), "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n"
			+ b + "," + Util.Base64Encode("Song B") + ",30,0.5,0,LOCK,0\n"
			+ "plain.mp3,Plain,120,0,0,OPEN,0\n"
			+ a + "," + Util.Base64Encode("Song A") + ",128,0,0,VIDEO,0");
		// LoadSongLocal is called directly on a new component, without booting, and the results
		// are read through RemoteFilesData.instance.
		new GameObject("Data").AddComponent<RemoteFilesData>().LoadSongLocal();
		Dictionary<string, Item> songs = RemoteFilesData.instance.localSongList;
		// The Base64 rows are decoded in file order, b before a, and the plain.mp3 row is left
		// out. stt numbers them 1 and 2, a BMP of 30 is raised to 100 while 128 stays, and LOCK
		// and VIDEO are both read as OPEN.
		Assert.Equal(new[] { "/music/b.mp3", "/music/a.mp3" }, songs.Keys);
		Assert.Equal(new[] { "Song B", "Song A" }, songs.Values.Select(s => s.name));
		Assert.Equal(new[] { 1, 2 }, songs.Values.Select(s => s.stt));
		Assert.Equal(new[] { 100f, 128f }, songs.Values.Select(s => s.bmp));
		Assert.All(songs.Values, s => Assert.Equal("OPEN", s.type));
	}

	[Theory]
	[InlineData("My-Road_Song,remix.mp3", "My Road Song remix")]
	[InlineData("LOUD.MP3", "LOUD")]
	[InlineData("A_very_long_file_name_of_a_song.mp3", "A very long file name ...")]
	public void FileNameToTitleDropsTheExtensionSpacesSeparatorsAndShortens(string file, string title)
	{
		// The extension is dropped in any case, and '-', '_' and ',' become spaces. The long name
		// is cut to its first 22 characters plus "...".
		Assert.Equal(title, Util.FileNameToTitle(file));
	}

	// From a sub-folder, Up reaches the storage root: one storage lists its content, several list the storages.
	[Theory]
	[InlineData(1, new[] { "Sub", "My Road Song" })]
	[InlineData(2, new[] { "Storage 0", "Storage 1" })]
	public void UpAtTheStorageRootGoesToTheStorageList(int storages, string[] titles)
	{
		string[] sd = Storage(storages);
		// Starting in the empty sd0/Sub folder, the first listing has no rows.
		PlayerPrefs.SetString("CurrentFolder", Path.Combine(sd[0], "Sub"));
		Boot();
		Host("click " + List + "Button1");
		Host("wait 1");
		Assert.Empty(Titles());
		// With one storage, Up lands in sd0 and lists Sub and the mp3; with two, it lists Storage
		// 0 and Storage 1. In both cases the Up button is then hidden.
		Host("click " + Selector + "Window/Up");
		Host("wait 1");
		Assert.Equal(titles, Titles());
		Assert.False(Find(Selector + "Window/Up").activeSelf);
	}
}
