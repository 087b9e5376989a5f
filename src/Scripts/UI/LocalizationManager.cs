/*
 * Keeps the active language's key-to-text map in a persistent singleton. Awake parses the CSV
 * chosen by RemoteFilesData.GetLanguageData. Calling GetDictionary again rebuilds the map and
 * raises OnLanguageChange so LocalizedText components refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LocalizationData
{
  public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem
{
  public string key;
  public string value;
}

public class LocalizationManager : MonoBehaviour
{
  public static LocalizationManager instance;

  Dictionary<string, string> localizedText;
  bool isReady = false;
  public List<string> supportedList;

  string defaultLanguage = "English";
  string defaultKey = "Key";

  public delegate void LanguageChangeHandler();

  public event LanguageChangeHandler OnLanguageChange;

  void Awake()
  {
    if (instance == null)
    {
      instance = this;

      GetDictionary(RemoteFilesData.GetLanguageData());

      DontDestroyOnLoad(this.gameObject);
    }
    else if (instance != null)
    {
      Destroy(this.gameObject);
    }
  }

  /// <summary>
  /// A missing key falls back to the key with underscores as spaces, so GAME_OVER shows GAME OVER.
  /// Before any load, the raw key is returned.
  /// </summary>
  public string GetLocalizedValue(string key)
  {
    string result = key;
    if (localizedText != null)
    {
      if (localizedText.ContainsKey(key))
      {
        result = localizedText[key];
      }
      else
      {
        result = key.Replace("_", " ");
      }
    }

    return result;
  }

  public bool GetIsReady()
  {
    return this.isReady;
  }

  /// <summary>
  /// The grid is indexed by column, then row, and row 0 holds the headers. The language comes from
  /// the argument, then the saved setting, then the system language (Chinese maps to
  /// ChineseSimplified), and English if that header is missing. The key column is the one headed
  /// Key, else column 0. Duplicate keys throw. An empty grid returns false and keeps the previous
  /// map.
  /// </summary>
  public bool GetDictionary(string csvText, string langID = null)
  {
    string[,] grid = CSVReader.SplitCsvGrid(csvText, true);

    if (grid.Length > 0)
    {
      if (string.IsNullOrEmpty(langID))
      {
        langID = Configuration.GetLanguageID();
      }

      if (string.IsNullOrEmpty(langID))
      {
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
          langID = SystemLanguage.ChineseSimplified.ToString();
        }
        else
        {
          langID = Application.systemLanguage.ToString();
        }
      }

      string columnKeyName = defaultKey;

      localizedText = new Dictionary<string, string>();
      supportedList = new List<string>();

      int dataColumnKeyIndex = 0;
      int dataColumnValueIndex = 0;
      List<int> columns = new List<int>();

      for (int i = 0; i < grid.GetUpperBound(0); i++)
      {
        string iStr = grid[i, 0].Trim();
        if (iStr != string.Empty)
        {
          if (iStr == columnKeyName)
          {
            dataColumnKeyIndex = i;
          }

          supportedList.Add(iStr);
          columns.Add(i);
        }
      }

      // Positions in supportedList map back to grid columns through columns, because blank headers
      // are skipped.
      dataColumnValueIndex = supportedList.IndexOf(langID);

      if (dataColumnValueIndex < 0)
      {
        dataColumnValueIndex = supportedList.IndexOf(defaultLanguage);
      }

      if (dataColumnKeyIndex >= 0 && dataColumnValueIndex >= 0)
      {
        for (int j = 0; j < grid.GetUpperBound(1); j++)
        {
          if (!string.IsNullOrEmpty(grid[dataColumnKeyIndex, j]))
          {
            // Escaped \n sequences become real line breaks.
            localizedText.Add(grid[dataColumnKeyIndex, j], grid[columns[dataColumnValueIndex], j].Replace("\\n", "\n"));
          }
        }
      }

      isReady = true;

      if (OnLanguageChange != null)
      {
        OnLanguageChange();
      }

      return true;
    }

    return false;
  }
}
