/*
 * File browser popup for picking an mp3 from device storage and importing it as a playable song.
 * Storage roots come from Util.GetAndroidExternalStoragePath split on '|'; with no current folder
 * the roots are listed as "Storage N", and with a single root the list opens it directly. The
 * current folder is kept in PlayerPrefs under "CurrentFolder", so the browser reopens where it was
 * left. Picking a file row calls ImportConfirm, Confirm_Yes charges or consumes the free import,
 * and the Importing coroutine measures BPM, stores the song and starts gameplay with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FileSelector : PopupUI
{
    public GameObject itemFile;
    public GameObject itemFolder;
    public GameObject upButton;
    public GameObject confirmObj;
    /// <summary>
    /// Rows created by the last BuildList; they are destroyed and replaced on every rebuild.
    /// </summary>
    List<GameObject> buttonList;
    public static FileSelector instance;
    public string currentFolder;
    /// <summary>
    /// Storage roots; empty until Start splits the external storage path, so the root list is empty
    /// when that path is empty.
    /// </summary>
    string[] mainFolder = new string[0];
    /// <summary>
    /// Running vertical offset of the next row, advanced by one item height per row.
    /// </summary>
    float positionY;
    public RectTransform container;
    public Item song;
    // Use this for initialization
    void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SELECT_LOCALSONG);
    }
    /// <summary>
    /// A saved folder that no longer exists is cleared and the list rebuilt from the roots;
    /// otherwise the list is built only when storage roots are known.
    /// </summary>
    void Start()
    {
        Util.UpdateBannerContent(transform);
        currentFolder = GetCurrentFolder();
        buttonList = new List<GameObject>();
        string androidPath = Util.GetAndroidExternalStoragePath();
        if (!string.IsNullOrEmpty(androidPath))
            mainFolder = androidPath.Split('|'); ;
        if (!string.IsNullOrEmpty(currentFolder) && !Directory.Exists(currentFolder))
        {
            SetCurrentFolder(null);
            BuildList();
        }
        else if (!string.IsNullOrEmpty(androidPath))
            BuildList();

    }

    /// <summary>
    /// Rows are positioned from positionY, and at the root level it starts one item height negative
    /// because the up button is hidden. With an item height of 100, the first root row gets an
    /// offset of Vector3.down times -100, moving it up 100 units into the up button's space; inside
    /// a folder the first row sits at 0 below the visible up button.
    /// </summary>
    public void BuildList()
    {
        if (container != null)
        {
            container.anchoredPosition = Vector2.zero;
            positionY = 0;
            if (!string.IsNullOrEmpty(currentFolder))
                upButton.SetActive(true);
            else
            {
                upButton.SetActive(false);
                positionY -= SongList.itemHeight_inner;
            }
            foreach (var item in buttonList)
            {
                Destroy(item);
            }
            buttonList = new List<GameObject>();

            // With exactly one storage root there is nothing to choose, so the list opens that
            // root.
            if (string.IsNullOrEmpty(currentFolder) && mainFolder.Length == 1)
                SetCurrentFolder(mainFolder[0]);

            if (string.IsNullOrEmpty(currentFolder))
            {
                for (int i = 0; i < mainFolder.Length; ++i)
                {
                    // Roots that cannot be read are left out, yet the "Storage N" label keeps the
                    // root's index, so numbers can skip.
                    if (Util.CanReadDirectory(mainFolder[i]))
                        AddButton("Storage " + i, mainFolder[i], FileSelectorItem.ITEM_TYPE.FOLDER);
                }
            }
            else
            {
                // A folder removed since it was saved shows a message and leaves the list empty,
                // with the old rows already destroyed.
                if (!Directory.Exists(currentFolder))
                {
                    Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("FAILED_LOAD_FOLDER") + currentFolder);
                    return;
                }
                try
                {
                    DirectoryInfo info = new DirectoryInfo(currentFolder);
                    // Subfolders are added before files, so folders always appear at the top.
                    DirectoryInfo[] folders = info.GetDirectories();
                    for (int i = 0; i < folders.Length; ++i)
                    {
                        if (Util.CanReadDirectory(folders[i].FullName))
                            AddButton(folders[i].Name, folders[i].FullName, FileSelectorItem.ITEM_TYPE.FOLDER);
                    }


                    FileInfo[] files = info.GetFiles();
                    for (int i = 0; i < files.Length; ++i)
                    {
                        // Files already in the local song list, keyed by full path, are hidden so
                        // a song cannot be imported twice.
                        if (RemoteFilesData.instance.localSongList.ContainsKey(files[i].FullName))
                            continue;
                        // The extension is the text after the last dot; a name with no dot yields
                        // the whole name. Only "mp3" and "MP3" match, so a mixed-case extension
                        // such as "Mp3" is not listed.
                        string[] nameParts = files[i].Name.Split('.');
                        string extension = nameParts[nameParts.Length - 1];
                        if (extension == "mp3" || extension == "MP3")
                            AddButton(files[i].Name, files[i].FullName, FileSelectorItem.ITEM_TYPE.FILE);
                    }
                    // The content height covers all rows plus 300 units of slack; the root-level
                    // branch does not resize it.
                    container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 300);

                }
                catch (Exception e)
                {
                    // Any exception from reading the folder, such as a permission failure, is
                    // shown to the user instead of propagating.
                    Util.ShowMessage(e.ToString());
                }
            }
        }
    }
    /// <summary>
    /// File and folder rows come from different templates but both are parented under the file
    /// template's parent, so they share one list.
    /// </summary>
    void AddButton(string name, string path, FileSelectorItem.ITEM_TYPE type)
    {
        name = Util.FileNameToTitle(name);
        GameObject button = null;
        if (type == FileSelectorItem.ITEM_TYPE.FILE)
            button = Instantiate(itemFile);
        else
            button = Instantiate(itemFolder);

        button.SetActive(true);
        button.GetComponent<FileSelectorItem>().SetValues(name, path, type);
        button.transform.SetParent(itemFile.transform.parent, false);
        // The offset is added one frame later by DelayUpdate rather than at once.
        StartCoroutine(DelayUpdate(button, Vector3.down * positionY));
        buttonList.Add(button);
        positionY += SongList.itemHeight_inner;
    }

    IEnumerator DelayUpdate(GameObject item, Vector3 localPosition)
    {
        yield return null;
        // The null check covers a row destroyed by a rebuild during that frame.
        if (item != null)
            item.transform.localPosition += localPosition;
    }

    /// <summary>
    /// From a storage root, or when the parent is null or unreadable, Up returns to the root list.
    /// Otherwise it moves to the parent, and if that parent is itself a root it shows the root list
    /// instead.
    /// </summary>
    public void Up_Click()
    {
        SoundManager.instance.PlayGameButton();
        if (!string.IsNullOrEmpty(currentFolder))
        {
            for (int i = 0; i < mainFolder.Length; ++i)
            {
                if (currentFolder == mainFolder[i])
                {
                    SetCurrentFolder(null);
                    BuildList();
                    return;
                }
            }
            string parendFolder = Util.GetParentFolder(currentFolder);
            if (parendFolder != null && Util.CanReadDirectory(parendFolder))
            {
                SetCurrentFolder(parendFolder);
                for (int i = 0; i < mainFolder.Length; ++i)
                {
                    if (currentFolder == mainFolder[i])
                    {
                        SetCurrentFolder(null);
                        break;
                    }
                }
                BuildList();
            }
            else
            {
                SetCurrentFolder(null);
                BuildList();
            }
        }


    }
    /// <summary>
    /// Saves the folder before updating the field; passing null returns the browser to the root
    /// list.
    /// </summary>
    public void SetCurrentFolder(string folder)
    {
        PlayerPrefs.SetString("CurrentFolder", folder);
        currentFolder = folder;

    }

    public string GetCurrentFolder()
    {
        // Returns null when nothing was saved.
        return PlayerPrefs.GetString("CurrentFolder", null);
    }

    /// <summary>
    /// Keeps the chosen song for Confirm_Yes and shows its name in cyan rich text with the Yes and
    /// No buttons visible.
    /// </summary>
    public void ImportConfirm(Item song)
    {
        SoundManager.instance.PlayGameButton();
        this.song = song;
        confirmObj.SetActive(true);
        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ASK_IMPORT") + "\n<color='#00F8FE'>" + song.name + "</color>";
        confirmObj.transform.Find("Buttons").gameObject.SetActive(true);
    }
    /// <summary>
    /// buttonType 1 uses up the free import and 3 deducts the remote Price_Upload_Song as a
    /// negative diamond change; any other value charges nothing. The buttons are hidden before the
    /// coroutine starts so the import cannot be confirmed twice.
    /// </summary>
    public void Confirm_Yes()
    {
        SoundManager.instance.PlayGameButton();
        if (SongList.instance.buttonType == 1)
        {
            Configuration.SetFreeAddSongOff();
        }
        else if (SongList.instance.buttonType == 3)
        {
            TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song), Income_Type.NONE);
        }
        AnalyticHelper.LocalSongAdd(SongList.instance.buttonType);
        confirmObj.transform.Find("Buttons").gameObject.SetActive(false);
        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("IMPORTING");
        StartCoroutine(Importing(song));
    }



    public void Confirm_No()
    {
        SoundManager.instance.PlayGameButton();
        confirmObj.SetActive(false);
    }

    /// <summary>
    /// The yield before GetBPM lets the "IMPORTING" text render before the BPM analysis runs. The
    /// result is read as two values, indexes 0 and 1. The song is added to the local list, which
    /// also hides it from later listings, and "SUCCESSFULLY" shows for half a second before
    /// gameplay starts with the song's path and the popup closes.
    /// </summary>
    IEnumerator Importing(Item song)
    {
        yield return null;
        float[] bpm = SuperpoweredSDK.instance.GetBPM(song.path);
        yield return null;
        song.UpdateBPM(bpm[0], bpm[1]);
        RemoteFilesData.instance.AddSongLocal(song);
        yield return null;
        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("SUCCESSFULLY");
        yield return new WaitForSeconds(0.5f);

        Util.GoToGamePlay(song.path);
        Close();
    }
    /// <summary>
    /// Asks the current Android activity for getExternalFilesDir(null) through JNI; on other
    /// platforms, or when the call throws, it logs a warning and returns an empty string.
    /// </summary>
    string GetAndroidContextExternalFilesDir()
    {
        string path = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        path = currentActivity.Call<AndroidJavaObject>("getExternalFilesDir", null).Call<string>("getAbsolutePath");
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Error fetching native Android external storage dir: " + ex.Message);
            }
        }
        return path;
    }

    /// <summary>
    /// Same JNI path using getFilesDir for the app's internal storage, with an empty string on
    /// other platforms or failure.
    /// </summary>
    string GetAndroidContextInternalFilesDir()
    {
        string path = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        path = currentActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getAbsolutePath");
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Error fetching native Android internal storage dir: " + ex.Message);
            }
        }
        return path;
    }
}
