using System.Collections.Generic;
using Xunit;

public class CSVReaderTests
{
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
		Assert.Equal(0, a.version);
	}

	[Fact]
	public void RowsWithoutNameOrPathAndDuplicatesAreSkipped()
	{
		Dictionary<string, Item> songs = CSVReader.GetConfig(Csv);
		Assert.Equal(new[] { "a.mp3", "d.mp3" }, songs.Keys);
		Assert.Equal("Song A", songs["a.mp3"].name);
	}

	[Fact]
	public void UnparsableNumbersGetDefaults()
	{
		Item d = CSVReader.GetConfig(Csv)["d.mp3"];
		Assert.Equal(0, d.diamonds);
		Assert.Equal(0f, d.bmp);
		Assert.Equal(0f, d.startTime);
	}

	[Fact]
	public void EmptyTextGivesNoSongs()
	{
		Assert.Empty(CSVReader.GetConfig(string.Empty));
	}
}
