/*
 * Keeps one persistent component that fetches, caches and indexes song and localization files.
 * Catalogue songs are downloaded by a retrying coroutine that rotates through mirror base paths.
 * Each download is written under the persistent data folder, and its version is recorded so
 * IsNewData can later choose between READY and NEED_UPDATE. Bundled songs are copied out of the
 * app package instead of downloaded. User songs live in localSongList, which is read from and
 * rewritten to a CSV with Base64 fields. Callers poll currentFileStatus, GetProgress and GetError
 * while coroutines run, and must poll IsReady after remote config loads to start the one-time
 * version check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Evvezo.Data;
using UnityEngine;

public class RemoteFilesData : MonoBehaviour
{
  public delegate void SongListLoadedHandler();

  /// <summary>
  /// Set by the first Awake, and any duplicate destroys itself. RemotePath is static and reads
  /// retry_times through this field.
  /// </summary>
  public static RemoteFilesData instance;

  /// <summary>
  /// Handle of the current song download only. The language download and the streaming copy use
  /// locals, so GetProgress and GetError do not reflect them.
  /// </summary>
  WWW www;

  public const string languageFileName = "localization.csv";

  [HideInInspector]
  public FILE_DATA_STATUS currentFileStatus;

  /// <summary>
  /// Catalogue keyed by file name. Its version values are compared with the stored versions in
  /// IsNewData and recorded in SaveFileBinary.
  /// </summary>
  public Dictionary<string, Item> songList;
  /// <summary>
  /// User songs keyed by decoded path. Every add or remove rewrites songlocal.csv to match.
  /// </summary>
  public Dictionary<string, Item> localSongList;
  [HideInInspector]
  public List<NoteData> noteDatas;
  [HideInInspector]
  public bool isCheckedVersions = false;
  /// <summary>
  /// Attempt count for the current song download. It also picks the mirror in RemotePath and gates
  /// GetError.
  /// </summary>
  int retry_times;

  /// <summary>
  /// When this list is non-empty, only the songs named in it are copied from the app package rather
  /// than downloaded.
  /// </summary>
  string[] alreadySongs = new string[] { "High_On_Life.mp3" };
  public static string configFileName = "songconfig.csv";

  public event SongListLoadedHandler onSongListLoaded;

  void Awake()
  {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(this.gameObject);

      songList = new Dictionary<string, Item>();
      localSongList = new Dictionary<string, Item>();
    }
    else if (instance != null)
    {
      Destroy(this.gameObject);
    }
  }

  /// <summary>
  /// Runs once per session. It compares the stored and remote language versions, starts the
  /// language download when the remote one is newer, then loads the user songs.
  /// </summary>
  public void CheckVersions()
  {
    if (isCheckedVersions == false)
    {
      // Set before the work, so repeated IsReady polls never start a second download or reload
      // user songs, which would throw on duplicate keys.
      isCheckedVersions = true;

      Version currentDataVersion = new Version(Configuration.GetDataVersion());
      Version dataVersion = new Version(RemoteCfg.GetString(RemoteCfg.Key.DataVersion));
      currentDataVersion = new Version(Configuration.GetLanguageVersion());
      dataVersion = new Version(RemoteCfg.GetString(RemoteCfg.Key.LanguageVersion));

      // Version compares field by field, so 1.10 counts as newer than 1.9.
      if (currentDataVersion < dataVersion)
      {
        //remote data is newer, download and save
        StartCoroutine(DownloadCSVData(languageFileName));
      }

      // Runs whether or not a download started, because the language file is fetched in the
      // background.
      LoadSongLocal();
    }
  }

  /// <summary>
  /// Rebuilds noteDatas for the song CoreData marks as current. User songs use their stored path
  /// and catalogue songs use the cached copy; either way .mp3 becomes .bin, so Song.mp3 reads
  /// Song.bin. A missing file, one of 10 bytes or fewer, or a parse error leaves the empty list
  /// created first.
  /// </summary>
  public void LoadCurrentNoteData()
  {
    this.noteDatas = new List<NoteData>();

    Item song = CoreData.instance.GetCurrentSong();
    string midiPath;

    if (instance.IsLocalSong(song.path))
    {
      midiPath = song.path; //user's song
    }
    else
    {
      midiPath = RemoteFilesData.LocalPath(song.path);
    }

    midiPath = Util.SongToMidi(midiPath);
    byte[] bytes = RemoteFilesData.LoadFileBinary(midiPath);
    if (bytes == null || bytes.Length <= 10)
    {
      //remote midi doesn't exist   
    }
    else
    {
      // Parsed at Easy difficulty, and only the success callback replaces the list.
      Evvezo.Data.NoteGeneration.LoadFileContent(bytes, Difficulty.Easy,
          delegate (List<NoteData> resSucess)
          {
            this.noteDatas = resSucess;
          },
          delegate (string resError)
          {
          });
    }
  }

  public void CopyMp3FileStreaming(string fileName)
  {
    StartCoroutine(IECopyMp3FileStreaming(fileName));
  }

  /// <summary>
  /// Once remote config has loaded, this triggers the one-time CheckVersions. It reports ready only
  /// when the catalogue also has entries.
  /// </summary>
  public bool IsReady()
  {
    if (RemoteCfg.loaded)
    {
      CheckVersions();
    }

    return songList.Count > 0 && RemoteCfg.loaded;
  }

  /// <summary>
  /// Decides whether a catalogue song must be fetched and sets currentFileStatus. If a cached file
  /// exists, a catalogue version above the stored one gives NEED_UPDATE and true (for example 3
  /// against 2); otherwise the result is READY and false. In that case song must be a key of
  /// songList, or the indexer throws.
  /// </summary>
  public bool IsNewData(string song)
  {
    currentFileStatus = FILE_DATA_STATUS.NONE;

    string localPath = RemoteFilesData.LocalPath(song);
    if (File.Exists(localPath))
    {
      if (songList[song].version > CoreData.GetSongVersion(song))
      {
        currentFileStatus = FILE_DATA_STATUS.NEED_UPDATE;
        return true;
      }
      else
      {
        currentFileStatus = FILE_DATA_STATUS.READY;
        return false;
      }
    }
    else
    {
      //copy file from streaming assets
      if (alreadySongs.Length > 0)
      {
        for (int i = 0; i < alreadySongs.Length; i++)
        {
          if (song == alreadySongs[i])
          {
            // Returns false at once. The copy coroutine sets READY or ERROR when it finishes.
            StartCoroutine(IECopyMp3FileStreaming(song));
            return false;
          }
        }
      }
      else
      {
        StartCoroutine(IECopyMp3FileStreaming(song));
        return false;
      }

      // The song is neither cached nor listed as bundled, so the status stays NONE and true is
      // returned.
      return true;
    }
  }

  /// <summary>
  /// Resetting the counter makes the first attempt use the first mirror.
  /// </summary>
  public void PrepareRemoteData(string song)
  {
    retry_times = 0;
    StartCoroutine(DownloadMp3Data(song));
  }

  /// <summary>
  /// On each failure the error is reported and the coroutine restarts itself with a higher count.
  /// Counts 0 and 1 use mirror 0, 2 and 3 use mirror 1, and 4 and 5 use mirror 2. After the sixth
  /// attempt fails at count 5, the status becomes ERROR.
  /// </summary>
  IEnumerator DownloadMp3Data(string song)
  {
    string path = RemoteFilesData.RemotePath(song);

    // Kept in the field so GetProgress can report this download.
    www = new WWW(path);
    yield return www;

    if (www.error == null)
    {
      currentFileStatus = SaveFileBinary(www.bytes, song);
    }
    else
    {
      AnalyticHelper.DownloadFailed(www.url, www.error, retry_times);
      if (retry_times < 5)
      {
        retry_times++;
        StartCoroutine(DownloadMp3Data(song));
      }
      else
      {
        currentFileStatus = FILE_DATA_STATUS.ERROR;
      }
    }
  }

  //donwload language file
  IEnumerator DownloadCSVData(string fileName)
  {
    // Only the language file is handled. The text is first parsed by
    // LocalizationManager.GetDictionary, which also replaces the live dictionary. It is saved only
    // if parsing succeeds, and the remote version is recorded only after saving, so any failure
    // keeps the old version and the next session downloads again.
    WWW wwwTemp = new WWW(RemotePath(fileName));
    yield return wwwTemp;

    if (fileName == languageFileName && wwwTemp.error == null && wwwTemp.isDone)
    {
      if (LocalizationManager.instance.GetDictionary(wwwTemp.text))
      {
        if (SaveFile(wwwTemp.text, fileName))
        {
          Configuration.SetLanguageVersion(RemoteCfg.GetString(RemoteCfg.Key.LanguageVersion));
        }
      }
    }
  }

  /// <summary>
  /// Raises onSongListLoaded, and does nothing when there are no subscribers.
  /// </summary>
  public void TriggerEvent()
  {
    if (onSongListLoaded != null)
    {
      onSongListLoaded();
    }
  }

  public float GetProgress()
  {
    if (www != null)
    {
      return www.progress;
    }
    else
    {
      return 0f;
    }
  }

  /// <summary>
  /// Returns the download error only once the final retry count is reached, so callers see null
  /// while retries are still running.
  /// </summary>
  public string GetError()
  {
    if (retry_times >= 5 && www != null)
    {
      return www.error;
    }

    return null;
  }

  /// <summary>
  /// Level number as text, for example 3 gives 3.
  /// </summary>
  public static string GetFileName(int level)
  {
    return "" + (level);
  }

  /// <summary>
  /// Replaces a file under the persistent folder with the given text. Any exception is shown in a
  /// message popup and false is returned.
  /// </summary>
  public bool SaveFile(string data, string fileName)
  {
    try
    {
      FileInfo file = new FileInfo(RemoteFilesData.LocalPath(fileName));
      StreamWriter writer;
      if (!file.Exists)
      {
        writer = file.CreateText();
      }
      else
      {
        file.Delete();
        writer = file.CreateText();
      }
      using (writer)
      {
        writer.Write(data);
      }
      return true;
    }
    catch (Exception e)
    {
      Util.ShowMessage("" + e.Message);
      return false;
    }
  }

  /// <summary>
  /// Writes the bytes under the persistent folder, overwriting any existing file. For catalogue
  /// songs it stores the catalogue version, so a later IsNewData reports READY. Errors go to the
  /// scene fader and return ERROR.
  /// </summary>
  FILE_DATA_STATUS SaveFileBinary(byte[] data, string fileName)
  {
    try
    {
      FileInfo file = new FileInfo(RemoteFilesData.LocalPath(fileName));
      using (BinaryWriter writer = new BinaryWriter(file.Create()))
      {
        writer.Write(data);
      }

      if (songList.ContainsKey(fileName))
      {
        CoreData.SetSongVersion(fileName, songList[fileName].version);
      }

      return FILE_DATA_STATUS.READY;
    }
    catch (Exception e)
    {
      SceneFader.instance.SetError("" + e.Message);
      return FILE_DATA_STATUS.ERROR;
    }
  }

  /// <summary>
  /// Returns an empty string, not null, when the file is absent.
  /// </summary>
  public static string LoadFile(string fileName)
  {
    string text = string.Empty;
    string path = RemoteFilesData.LocalPath(fileName);
    if (File.Exists(path))
    {
      using (StreamReader reader = File.OpenText(path))
      {
        text = reader.ReadToEnd();
      }
    }
    return text;
  }

  /// <summary>
  /// Takes a full path, unlike LoadFile, and returns null when the file is absent.
  /// </summary>
  public static byte[] LoadFileBinary(string path)
  {
    byte[] data = null;
    if (File.Exists(path))
    {
      using (var f = File.OpenRead(path))
      using (var r = new BinaryReader(f))
      {
        data = r.ReadBytes((int)f.Length);
      }
    }
    return data;
  }

  /// <summary>
  /// Fills songList from the bundled songconfig resource, with .csv dropped because resource names
  /// carry no extension. On a decode exception a popup appears and songList keeps its previous
  /// contents.
  /// </summary>
  public void LoadSongConfig()
  {
    string fileData = null;

    string configFile = configFileName.Replace(".csv", string.Empty);
    TextAsset configData = Resources.Load(configFile) as TextAsset;
    fileData = configData.text;

    try
    {
      songList = ItemContainer.JsonDecode(fileData);
    }
    catch (Exception)
    {
      Util.ShowMessage("Can't load the song list!");
    }
  }

  /// <summary>
  /// Adds rows from songlocal.csv to localSongList, skipping any whose path contains .mp3. Each
  /// remaining row gets type OPEN and a running stt from 1, and a bmp below 50 becomes 100, so 30
  /// turns into 100. Because rows are added to the existing dictionary, a repeated path throws.
  /// </summary>
  public void LoadSongLocal()
  {
    Dictionary<string, Item> songs = CSVReader.GetConfig(RemoteFilesData.LoadFile("songlocal.csv"));

    int cnt = 1;

    foreach (var item in songs.Values)
    {
      if (item.path.Contains(".mp3") == false)
      {
        // song from selectpath

        try
        {
          // Invalid Base64 throws FormatException. The field that failed, and any field after it,
          // stays as read.
          item.path = Util.Base64Decode(item.path);
          item.name = Util.Base64Decode(item.name);
        }
        catch
        {

        }

        item.type = SONGTYPE.OPEN.ToString();
        item.stt = cnt;
        cnt++;

        if (item.bmp < 50)
        {
          item.bmp = 100;
        }

        localSongList.Add(item.path, item);
      }
    }
  }

  /// <summary>
  /// Puts the new song first with stt 1 and renumbers the others 2, 3 and so on in enumeration
  /// order, then rewrites the file. A path already present throws on Add before the list is
  /// replaced.
  /// </summary>
  public void AddSongLocal(Item song)
  {
    Dictionary<string, Item> songs = new Dictionary<string, Item>();

    int cnt = 1;
    song.stt = cnt; cnt++;
    songs.Add(song.path, song);

    foreach (var item in localSongList.Values)
    {
      item.stt = cnt; cnt++;
      songs.Add(item.path, item);
    }

    localSongList = songs;

    SaveFileLocalSong();
  }

  void SaveFileLocalSong()
  {
    // The file has a header plus one row per song, with no newline after the last row. Path and
    // name are Base64, so commas inside them cannot split columns. Numbers use the invariant
    // culture, so any decimal separator is a dot whatever the device locale.
    string songStr = "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n";

    int cnt = 0;
    foreach (var item in localSongList.Values)
    {
      cnt++;

      songStr += Util.Base64Encode(item.path) + ",";
      songStr += Util.Base64Encode(item.name) + ",";
      songStr += item.bmp.ToString(CultureInfo.InvariantCulture) + ",";
      songStr += item.startTime.ToString(CultureInfo.InvariantCulture) + ",";
      songStr += item.diamonds + ",";
      songStr += item.type + ",";
      songStr += item.version;

      if (cnt < localSongList.Count)
      {
        songStr += '\n';
      }
    }

    SaveFile(songStr, "songlocal.csv");
  }

  /// <summary>
  /// Removes the song from the audio SDK and the list, then rewrites the file. An unknown key
  /// leaves the list unchanged.
  /// </summary>
  public void RemoveSongLocal(string key)
  {
    SuperpoweredSDK.instance.RemoveMusic(key);
    localSongList.Remove(key);
    SaveFileLocalSong();
  }

  public bool IsLocalSong(string songpath)
  {
    return this.localSongList.ContainsKey(songpath);
  }

  /// <summary>
  /// Uses the downloaded language file unless the stored version equals the local marker version.
  /// An absent or empty download falls back to the bundled resource.
  /// </summary>
  public static string GetLanguageData()
  {
    string csvData = null;
    if (Configuration.GetLanguageVersion() != RemoteCfg.LanguageVersion_Local)
    {
      csvData = RemoteFilesData.LoadFile(RemoteFilesData.languageFileName);
    }

    if (csvData == null || csvData == string.Empty)
    {
      //local data is selected
      TextAsset csv = Resources.Load(RemoteFilesData.languageFileName.Replace(".csv", string.Empty)) as TextAsset;
      csvData = csv.text;
    }

    return csvData;
  }

  /// <summary>
  /// Maps a file name to its remote location. The song config uses ConfigPath as is. The language
  /// file replaces the last segment of ConfigPath, so a/b/songconfig.csv becomes
  /// a/b/localization.csv. Names containing Preview/ are appended to DataPath, and anything else to
  /// the song mirror chosen by retry_times.
  /// </summary>
  public static string RemotePath(string fileName)
  {
    if (fileName == configFileName)
    {
      return RemoteCfg.GetString(RemoteCfg.Key.ConfigPath);
    }
    else if (fileName == languageFileName)
    {
      //config path ends with songconfig.csv
      //path needs to end with localization.csv
      int sepaInd = RemoteCfg.GetString(RemoteCfg.Key.ConfigPath).LastIndexOf('/');
      return RemoteCfg.GetString(RemoteCfg.Key.ConfigPath).Substring(0, sepaInd) + "/" + RemoteFilesData.languageFileName;
    }
    else if (fileName.Contains("Preview/"))
    {
      //fileName begining with "Preview/"
      return RemoteCfg.GetString(RemoteCfg.Key.DataPath) + fileName;
    }
    else
    {
      string[] songs_path = RemoteCfg.GetStringArray(RemoteCfg.Key.Songs_Path);

      if (instance.retry_times <= 1)
      {
        return songs_path[0] + fileName;
      }
      else if (instance.retry_times >= 2 &&
               instance.retry_times <= 3)
      {
        return songs_path[1] + fileName;
      }
      else
      {
        return songs_path[2] + fileName;
      }
    }
  }

  /// <summary>
  /// A missing file is ignored.
  /// </summary>
  public static void DeleteLocalFile(string fileName)
  {
    string localPath = RemoteFilesData.LocalPath(fileName);

    if (File.Exists(localPath) == true)
    {
      File.Delete(localPath);
    }
  }

  public static string LocalPath(string fileName)
  {
    return Application.persistentDataPath + "/" + fileName;
  }

  /// <summary>
  /// Returns the jar URL of the app package's assets folder, which WWW can read on Android.
  /// </summary>
  public static string StreamingURL()
  {
    string path = "file://" + Application.streamingAssetsPath + "/";
    path = "jar:file://" + Application.dataPath + "!/assets/";
    return path;
  }

  /// <summary>
  /// Copies a bundled song out of the package and saves it like a download, so its catalogue
  /// version is recorded. The local www hides the field, so GetProgress does not track this copy.
  /// </summary>
  IEnumerator IECopyMp3FileStreaming(string fileName)
  {
    string path = StreamingURL() + fileName;

    WWW www = new WWW(path);
    yield return www;

    if (www.error == null)
    {
      currentFileStatus = SaveFileBinary(www.bytes, fileName);
    }
    else
    {
      currentFileStatus = FILE_DATA_STATUS.ERROR;
    }
  }
}
