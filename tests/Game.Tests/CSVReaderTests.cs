/*
 * Checks CSVReader.GetConfig, which turns CSV text into a dictionary of Item keyed by the Path
 * column. Columns are found by header name, and rows with no name or no path are dropped. A
 * repeated path keeps its first row, and unparsable or empty numbers fall back to defaults.
 * Decimals parse the same whatever the current culture is.
 */
using System.Collections.Generic;
using System.Globalization;
using Xunit;

public class CSVReaderTests
{
	/// <summary>
	/// Row by row, this fixture has one good row, a row with no name, a row with no path, a repeat
	/// of a.mp3, and a row whose numbers can't be parsed.
	/// </summary>
	const string Csv =
		"Name,Type,Path,Diamonds,BMP,StartTime\n" +
		"Song A,OPEN,a.mp3,30,120,0.5\n" +
		",OPEN,nameless.mp3,10,100,0\n" +
		"Pathless,LOCK,,10,100,0\n" +
		"Song A again,LOCK,a.mp3,5,90,1\n" +
		"Song D,LOCK,d.mp3,lots,fast,soon\n";

	[Fact]
	public void ColumnsAreFoundByHeader()
	{
		Item a = CSVReader.GetConfig(Csv)["a.mp3"];
		Assert.Equal("Song A", a.name);
		Assert.Equal("OPEN", a.type);
		Assert.Equal(30, a.diamonds);
		Assert.Equal(120f, a.bmp);
		Assert.Equal(0.5f, a.startTime);
		// There is no Version column, so version stays 0.
		Assert.Equal(0, a.version);
	}

	[Fact]
	public void RowsWithoutNameOrPathAndDuplicatesAreSkipped()
	{
		Dictionary<string, Item> songs = CSVReader.GetConfig(Csv);
		// The key order is asserted as well: a.mp3, then d.mp3.
		Assert.Equal(new[] { "a.mp3", "d.mp3" }, songs.Keys);
		Assert.Equal("Song A", songs["a.mp3"].name);
	}

	[Fact]
	public void UnparsableNumbersGetDefaults()
	{
		Item d = CSVReader.GetConfig(Csv)["d.mp3"];
		// "lots", "fast" and "soon" become 50, 100 and 0.
		Assert.Equal(50, d.diamonds);
		Assert.Equal(100f, d.bmp);
		Assert.Equal(0f, d.startTime);
		// Empty cells get the same defaults as unparsable ones.
		Item e = CSVReader.GetConfig("Name,Type,Path,Diamonds,BMP,StartTime\nSong E,LOCK,e.mp3,,,0.5")["e.mp3"];
		Assert.Equal(50, e.diamonds);
		Assert.Equal(100f, e.bmp);
	}

	[Fact]
	public void DecimalsReadTheSameInACommaDecimalCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE uses a comma as the decimal separator, so "120.5" read with the current culture
		// would come out wrong.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Item a = CSVReader.GetConfig("Name,Type,Path,Diamonds,BMP,StartTime\nSong A,OPEN,a.mp3,30,120.5,0.25")["a.mp3"];
			Assert.Equal(120.5f, a.bmp);
			Assert.Equal(0.25f, a.startTime);
		}
		finally
		{
			// The culture is restored so that other tests in the same process keep their own
			// culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void EmptyTextGivesNoSongs()
	{
		// Empty text gives an empty dictionary and does not throw.
		Assert.Empty(CSVReader.GetConfig(string.Empty));
	}
}
