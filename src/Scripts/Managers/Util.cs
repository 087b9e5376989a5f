/*
 * Static helpers shared across the game: scene navigation, popups under the top bar, resources
 * chosen by remote flags, song name conversions, random numbers, a circular texture mask, Base64,
 * directory checks, vector field setters and number formats. Several rely on singletons such as
 * CoreData, RemoteCfg, TopBar and SceneFader being present.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Util : MonoBehaviour
{


  public static void Move(GameObject obj, Vector3 movement)
  {
    obj.transform.position += movement;
  }

  /// <summary>
  /// Without an id, the current song is used. Its chosen theme selects a scene named Theme plus the
  /// number, and Theme1 is used when that scene cannot load, so theme 7 with no Theme7 scene loads
  /// Theme1.
  /// </summary>
  public static void GoToGamePlay(string songID = null)
  {
    if (string.IsNullOrEmpty(songID))
    {
      songID = CoreData.instance.GetCurrentSong().path;
    }

    string scenName = "Theme" + CoreData.GetSelectedTheme(songID);
    Debug.Log(scenName);
    if (!Application.CanStreamedLevelBeLoaded(scenName))
    {
      scenName = "Theme1";
    }
    Debug.Log(scenName);

    SceneFader.instance.FadeTo(scenName, songID);
  }

  public static void GoHome()
  {
    SceneFader.instance.FadeTo("Home", null);
  }

  /// <summary>
  /// The float Range includes both ends, so the truncated result runs from 0 to max. For max 3 it
  /// draws from 0 to 3.5, and 3 gets only the half-width span from 3 to 3.5.
  /// </summary>
  public static int Rand(int max)
  {
    return (int)UnityEngine.Random.Range(0, max + 0.5f);
  }

  /// <summary>
  /// When ShowPopUp returns null, no message appears.
  /// </summary>
  public static void ShowMessage(string msg, int setFunc = 0)
  {
    GameObject obj = ShowPopUp("MessagePopup");
    if (obj != null)
    {
      obj.GetComponent<MessagePopup>().Set(msg, setFunc);
    }
  }

  /// <summary>
  /// Ids start at 0 while resource names start at 1. The NewArt flag switches the folder.
  /// </summary>
  public static Material GetBallMaterial(int id)
  {
    if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
    {
      return Resources.Load<Material>("BallMaterials1/" + (id + 1));
    }

    return Resources.Load<Material>("BallMaterials/" + (id + 1));
  }

  public static GameObject GetContinueUI()
  {
    return Resources.Load<GameObject>("Continue/ContinueUI" + (RemoteCfg.GetInt(RemoteCfg.Key.Continue_UI_Style) + 1));
  }

  public static GameObject GetBallHexagon()
  {
    return (Resources.Load<GameObject>("Balls/" + (CoreData.GetSelectedBall() + 1)));
  }

  /// <summary>
  /// Picks evenly among the integers from start to end-1 other than exclude, so 0, 4, 2 chooses
  /// among 0, 1 and 3. The array holds end-start-1 slots, so exclude has to lie inside that range.
  /// </summary>
  public static int RandomExclude(int start, int end, int exclude)
  {
    int[] numbers_array = new int[end - start - 1];
    int cur = 0;

    for (int i = start; i < end; i++)
    {
      if (i != exclude)
      {
        numbers_array[cur] = i;
        cur++;
      }
    }

    return numbers_array[UnityEngine.Random.Range(0, numbers_array.Length)];
  }

  /// <summary>
  /// Note data sits beside the song, with .bin in place of .mp3.
  /// </summary>
  public static string SongToMidi(string path)
  {
    return path.Replace(".mp3", ".bin");
  }

  /// <summary>
  /// With levels enabled every song shares the Total board. Otherwise the board id is the file name
  /// without .mp3, and BoardToSongId reverses this.
  /// </summary>
  public static string SongToBoardId(string songId)
  {
    if (RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
    {
      return "Total";
    }

    return songId.Replace(".mp3", string.Empty);
  }

  public static string BoardToSongId(string boardId)
  {
    if (RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
    {
      return "Total";
    }

    if (boardId != "Total")
    {
      return boardId + ".mp3";
    }

    return boardId;
  }

  /// <summary>
  /// Builds the store page link by inserting the app identifier into the format string.
  /// </summary>
  public static string GetAppUrl()
  {
    string url = string.Empty;
    string URL_FORMAT = "http://play.google.com/store/apps/details?id={0}";
    url = URL_FORMAT.Replace("{0}", Application.identifier);

    return url;
  }

  /// <summary>
  /// Keeps pixels inside a circle and clears the rest. Radius and centre use integer halves minus
  /// one, so a 64 by 64 texture gets radius 31 centred at 31,31, with the radius taken from the
  /// height. Index i gives y as i / w and x as i mod w, matching GetPixels order.
  /// </summary>
  public static Texture2D RoundTexture(Texture2D sourceTex)
  {
    int h = sourceTex.height;
    int w = sourceTex.width;
    float radius = h / 2 - 1, centerY = h / 2 - 1;
    float centerX = w / 2 - 1;

    Color[] pixel = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
    Texture2D texture = new Texture2D(w, h);
    for (int i = 0; i < h * w; ++i)
    {
      int y = Mathf.FloorToInt(i / w);
      int x = Mathf.FloorToInt(i - y * w);

      if (radius * radius >= (x - centerX) * (x - centerX) + (y - centerY) * (y - centerY))
      {
        texture.SetPixel(x, y, pixel[i]);
      }
      else
      {
        texture.SetPixel(x, y, Color.clear);
      }
    }
    texture.Apply();
    return texture;
  }

  /// <summary>
  /// Instantiates a prefab from the NewArt or default folder under the overlay canvas, or under the
  /// top bar's parent when there is no overlay canvas. Returns null when no top bar exists.
  /// </summary>
  public static GameObject ShowPopUp(string name)
  {
    GameObject obj = null;
    if (TopBar.instance != null)
    {
      bool setLastSibling = false;

      if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
      {
        obj = Resources.Load<GameObject>("Prefabs1/" + name);
      }
      else
      {
        obj = Resources.Load<GameObject>("Prefabs/" + name);
      }

      if (TopBar.instance.overlayCanvas != null)
      {
        obj = GameObject.Instantiate(obj, TopBar.instance.overlayCanvas.transform);
      }
      else
      {
        obj = GameObject.Instantiate(obj, TopBar.instance.transform.parent);
      }

      if (setLastSibling)
      {
        TopBar.instance.transform.SetAsLastSibling();
      }
    }

    return obj;
  }

  public static void ShowNeedMore(int x)
  {
    GameObject obj = ShowPopUp("Shop");
    obj.GetComponent<Shop>().SetNeedMore(x);
  }

  public static void RateUs()
  {
    SoundManager.instance.PlayGameButton();

    string appUrl = Util.GetAppUrl();
    if (!String.IsNullOrEmpty(appUrl))
    {
      Application.OpenURL(appUrl);
    }

    // Stores 99 under RateLater once the store page has been opened.
    PlayerPrefs.SetInt("RateLater", 99);
    AnalyticHelper.button_click(FIRE_EVENT.Button_Rate_Us);
  }


  public static string GetAndroidExternalStoragePath()
  {
    return SuperpoweredSDK.instance.AndroidSdCardPath();
  }

  public static string Base64Encode(string plainText)
  {
    var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
    return System.Convert.ToBase64String(plainTextBytes);
  }

  /// <summary>
  /// Throws FormatException on invalid Base64, which LoadSongLocal catches.
  /// </summary>
  public static string Base64Decode(string base64EncodedData)
  {
    var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
    return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
  }

  /// <summary>
  /// Strips .mp3 or .MP3 and turns hyphen, underscore and comma into spaces. Anything longer than
  /// 22 characters is cut to 22 plus three dots, so a 30-character name shows as 25.
  /// </summary>
  public static string FileNameToTitle(string name)
  {
    string str = name.Replace(".mp3", string.Empty)
                .Replace(".MP3", string.Empty)
                .Replace("-", " ")
                .Replace("_", " ")
                .Replace(",", " ");
    if (str.Length > 22)
    {
      str = str.Remove(22) + "...";
    }

    return str;
  }

  /// <summary>
  /// Returns null when the folder has no parent, as for a drive root.
  /// </summary>
  public static string GetParentFolder(string folder)
  {
    DirectoryInfo dir = new DirectoryInfo(folder);
    if (dir != null && dir.Parent != null)
    {
      return dir.Parent.FullName;
    }

    return null;
  }

  /// <summary>
  /// A folder that exists but throws when its subfolders are listed counts as unreadable.
  /// </summary>
  public static bool CanReadDirectory(string path)
  {
    if (Directory.Exists(path))
    {
      //readable permission         
      try
      {
        DirectoryInfo dir = new DirectoryInfo(path);
        dir.GetDirectories();
        return true;
      }
      catch
      {
        return false;
      }
    }

    return false;
  }

  public static Vector3 SetPositionY(Vector3 position, float y)
  {
    position.y = y;

    return position;
  }

  public static Vector3 SetPositionX(Vector3 position, float x)
  {
    position.x = x;

    return position;
  }

  public static Vector3 SetPositionXY(Vector3 position, float x, float y)
  {
    position.x = x;
    position.y = y;

    return position;
  }

  public static Vector3 SetPositionXZ(Vector3 position, float x, float z)
  {
    position.x = x;
    position.z = z;

    return position;
  }

  /// <summary>
  /// In the Soundball theme, y is scaled by the same ratio as x, as in SetPositionX_Ratio.
  /// </summary>
  public static Vector3 SetPositionXZ_Ratio(Vector3 position, float x, float z)
  {
    if (Spawner.s != null && Spawner.s.themeId == (int)THEME_STAGE.Soundball)
    {
      position.y *= x / position.x;
    }

    position.x = x;
    position.z = z;

    return position;
  }

  /// <summary>
  /// Scales y by new x over old x, so (2, 4, 0) with x 3 gives (3, 6, 0). An old x of 0 makes y
  /// infinite or NaN.
  /// </summary>
  public static Vector3 SetPositionX_Ratio(Vector3 position, float x)
  {
    position.y *= x / position.x;
    position.x = x;

    return position;
  }

  /// <summary>
  /// Raises the scroll view bottom by 80 unless the banner failed.
  /// </summary>
  public static void UpdateBannerContent(Transform transform)
  {
    RectTransform scrollViewRect = transform.Find("Scroll View").GetComponent<RectTransform>();
    if (AdsManager.instance.GetBannerStatus() != AdNetwork.BANNER_STATUS.FAILED)
    {
      scrollViewRect.offsetMin = new Vector2(scrollViewRect.offsetMin.x, 80f);
    }
    else
    {
      scrollViewRect.offsetMin = new Vector2(scrollViewRect.offsetMin.x, 0f);
    }
  }

  /// <summary>
  /// Group separators follow the current culture, for example 1234567 shows as 1,234,567 in
  /// English.
  /// </summary>
  public static string NumberFormat(int t)
  {
    return string.Format("{0:n0}", t);
  }

  /// <summary>
  /// Lowers the text, then title-cases every word, so hELLO wORLD gives Hello World.
  /// </summary>
  public static string FirstCharToUpper(string input)
  {
    return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(input.ToLower());
  }

  /// <summary>
  /// Examples: 123456789 gives 123.5M, 1234567 gives 1.23M, 123456 gives 123.5K, 12345 gives 12.35K
  /// and 9999 gives 9,999.
  /// </summary>
  public static string KiloFormat(int num)
  {
    if (num >= 100000000)
      return (num / 1000000D).ToString("0.#M");

    if (num >= 1000000)
      return (num / 1000000D).ToString("0.##M");

    if (num >= 100000)
      return (num / 1000D).ToString("0.#K");

    if (num >= 10000)
      return (num / 1000D).ToString("0.##K");

    return num.ToString("#,0");
  }
}
