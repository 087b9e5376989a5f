/*
 * Feeds LocalizationManager.GetDictionary a small csv with a key column and one column per
 * language, then reads values back with GetLocalizedValue. The tests check that the column is
 * chosen by language name, that the saved language id is used when none is passed and that an
 * unknown language falls back to English. They also check that a trailing newline still loads and
 * that an unknown key comes back with its underscores turned into spaces.
 */
using UnityEngine;
using Xunit;

public class LocalizationTests : FreshEngine
{
	/// <summary>
	/// The \\n in source is a literal backslash and n in the csv, and the manager turns it into a
	/// line break, as the TWO_LINES asserts show.
	/// </summary>
	const string Csv =
		"Key,English,Vietnamese\n" +
		"HELLO,Hello,Xin chao\n" +
		"TWO_LINES,One\\nTwo,Mot\\nHai";

	LocalizationManager Manager()
	{
		// Inactive: no Awake, so it does not load the shipped language file.
		GameObject go = new GameObject("Localization");
		go.SetActive(false);
		return go.AddComponent<LocalizationManager>();
	}

	[Fact]
	public void LanguageIsChosenById()
	{
		LocalizationManager manager = Manager();
		Assert.True(manager.GetDictionary(Csv, "Vietnamese"));
		Assert.Equal("Xin chao", manager.GetLocalizedValue("HELLO"));
		Assert.Equal("Mot\nHai", manager.GetLocalizedValue("TWO_LINES"));
	}

	[Fact]
	public void SavedLanguageIsUsedWhenNoIdIsGiven()
	{
		Configuration.SetLanguageID("Vietnamese");
		LocalizationManager manager = Manager();
		manager.GetDictionary(Csv);
		Assert.Equal("Xin chao", manager.GetLocalizedValue("HELLO"));
	}

	[Fact]
	public void UnknownLanguageFallsBackToEnglish()
	{
		LocalizationManager manager = Manager();
		manager.GetDictionary(Csv, "Klingon");
		Assert.Equal("Hello", manager.GetLocalizedValue("HELLO"));
	}

	[Fact]
	public void TextEndingWithANewLineLoads()
	{
		LocalizationManager manager = Manager();
		Assert.True(manager.GetDictionary(Csv + "\n", "Vietnamese"));
		Assert.Equal("Mot\nHai", manager.GetLocalizedValue("TWO_LINES"));
	}

	[Fact]
	public void UnknownKeyComesBackWithSpaces()
	{
		LocalizationManager manager = Manager();
		manager.GetDictionary(Csv, "English");
		Assert.Equal("NO SUCH KEY", manager.GetLocalizedValue("NO_SUCH_KEY"));
	}
}
