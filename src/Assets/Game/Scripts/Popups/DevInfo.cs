/*
 * Developer popup that shows SDK identifiers with copy buttons and switches debug, Superpowered,
 * auto-play and neon art on or off. Start caches the "Window" child, which every Update*State
 * helper and the row loop read, so it must run before any toggle click. Each toggle handler flips
 * a flag on Configuration or RemoteCfg, then its Update*State shows the "Disable" control while
 * the feature is on and "Enable" while it is off; debug, Superpowered and auto-play also save
 * their flag to PlayerPrefs, neon does not. ResetGame wipes saved data and reinitialises shared
 * state, and ShowSetting_Click dumps the remote config values into a scrolling text panel.
 */
using Firebase.Auth;
using Firebase.Extensions;
using Firebase.InstanceId;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DevInfo : PopupUI
{
    Transform container;
    public static DevInfo instance;
    // Use this for initialization
    void Start()
    {
        instance = this;
        container = transform.Find("Window");
        UpdateDebugState();
        UpdateSuperpoweredState();
        UpdateAutoPlayState();
        UpdateNeonState();

        // Each child of Window is a row: a row with a "Value" text is filled in by name below, and
        // a row with a "Button" gets a copy action for that text.
        for (int i = 0; i < container.childCount; ++i)
        {
            GameObject item = container.GetChild(i).gameObject;
            Text inputText = item.transform.Find("Value") != null ? item.transform.Find("Value").GetComponent<Text>() : null;
            if (item.transform.Find("Button") != null)
            {
                CopyButton(item.transform.Find("Button").GetComponent<Button>(), inputText);
            }

            // The named rows rely on having a "Value" child, since inputText is written without a
            // null check here.
            switch (item.name)
            {
                case "Firebase":

                    // The token arrives asynchronously; ContinueWithOnMainThread runs the callback
                    // on Unity's main thread so it may touch UI, and the text is only replaced
                    // when the task completed without fault or cancellation.
                    FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWithOnMainThread(
                    (System.Threading.Tasks.Task<string> task) =>
                    {
                        if (!task.IsCanceled && !task.IsFaulted && task.IsCompleted)
                        {
                            inputText.text = task.Result;
                        }
                    });
                    break;
                case "Facebook":
                    inputText.text = Facebook.Unity.Settings.FacebookSettings.AppId;
                    break;
                case "Ironsource":
                    inputText.text = (AdsManager.instance.adn as AdIronSource).androidAppKey;
                    break;
                case "Appsflyer":
                    inputText.text = AdsManager.instance.GetComponent<AppsFlyerInit>().appsFlyerKey;
                    break;
            }
        }
    }

    /// <summary>
    /// The listener reads value.text at click time rather than capturing it now, so a copy made
    /// after the Firebase token arrives copies the token, not the placeholder text.
    /// </summary>
    void CopyButton(Button button, Text value)
    {
        button.onClick.AddListener(() =>
        {
            SoundManager.instance.PlayGameButton();
            GUIUtility.systemCopyBuffer = value.text;
        });
    }


    /// <summary>
    /// SceneManager.LoadScene takes effect at the start of the next frame, so every line after it
    /// still runs before the Init scene replaces this one. Saved prefs and the local song file are
    /// wiped, in-memory state is rebuilt, and the balance is set to 15.
    /// </summary>
    public void ResetGame()
    {
        SoundManager.instance.PlayGameButton();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        SceneManager.LoadScene("Init");
        Configuration.instance.gameloaded = false;
        RemoteFilesData.DeleteLocalFile("songlocal.csv");

        //reset state
        RemoteFilesData.instance.localSongList = new Dictionary<string, Item>();
        CoreData.instance.UpdateAchievement();
        Configuration.instance.InitSettings();
        CoreData.instance.SetDiamonds(15);
        // The Facebook session and the cached auth and user references are cleared together, and
        // only when a Facebook login is active.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
            FirebaseSDK.instance.auth = null;
            CoreUser.instance.user = null;
        }
    }
    /// <summary>
    /// Turning debug on passes 1000 minus the current balance to TopBar, for example 750 when 250
    /// are held; turning it off leaves diamonds untouched.
    /// </summary>
    public void DebugMode_Click()
    {
        Configuration.instance.isDebug = !Configuration.instance.isDebug;
        SoundManager.instance.PlayGameButton();
        UpdateDebugState();
        if (Configuration.instance.isDebug)
            TopBar.instance.UpdateDiamond(1000 - CoreData.instance.GetDiamonds(), Income_Type.NONE);
    }
    public void Superpowered_Click()
    {
        // Music is stopped on both the home player and Superpowered before the flag flips, so no
        // track keeps playing under the previous setting.
        HomeManager.instance.groundMusic.StopMusic();
        SuperpoweredSDK.instance.PauseMusic();
        Configuration.instance.isSuperpowered = !Configuration.instance.isSuperpowered;
        SoundManager.instance.PlayGameButton();
        UpdateSuperpoweredState();
    }
    public void AutoPlay_Click()
    {
        Configuration.instance.isAutoPlay = !Configuration.instance.isAutoPlay;
        SoundManager.instance.PlayGameButton();
        UpdateAutoPlayState();
    }
    public void Neon_Click()
    {
        // Writes the flag straight into RemoteDict as 0 or 1, overriding the fetched remote value;
        // nothing is saved to PlayerPrefs for it.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Enable_NewArt] = RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt) ? 0 : 1;
        SoundManager.instance.PlayGameButton();
        UpdateNeonState();
        // The toggle visuals are updated before GoHome is called.
        Util.GoHome();
    }

    /// <summary>
    /// The "Disable" child is shown while the flag is true and "Enable" while it is false, then the
    /// flag is stored under "IsDebug" as 1 or 0.
    /// </summary>
    void UpdateDebugState()
    {
        container.Find("Menu/DebugMode/Disable").gameObject.SetActive(Configuration.instance.isDebug);
        container.Find("Menu/DebugMode/Enable").gameObject.SetActive(!Configuration.instance.isDebug);
        PlayerPrefs.SetInt("IsDebug", Configuration.instance.isDebug ? 1 : 0);
    }

    void UpdateNeonState()
    {
        container.Find("Menu/Neon/Disable").gameObject.SetActive(RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt));
        container.Find("Menu/Neon/Enable").gameObject.SetActive(!RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt));
    }

    /// <summary>
    /// Same pattern as the debug toggle, stored under "IsSuperpowered".
    /// </summary>
    void UpdateSuperpoweredState()
    {
        container.Find("Menu/Superpowered/Disable").gameObject.SetActive(Configuration.instance.isSuperpowered);
        container.Find("Menu/Superpowered/Enable").gameObject.SetActive(!Configuration.instance.isSuperpowered);
        PlayerPrefs.SetInt("IsSuperpowered", Configuration.instance.isSuperpowered ? 1 : 0);
    }

    /// <summary>
    /// Same pattern, stored under the lower-case key "isAutoPlay".
    /// </summary>
    void UpdateAutoPlayState()
    {
        container.Find("Menu/AutoPlay/Disable").gameObject.SetActive(Configuration.instance.isAutoPlay);
        container.Find("Menu/AutoPlay/Enable").gameObject.SetActive(!Configuration.instance.isAutoPlay);
        PlayerPrefs.SetInt("isAutoPlay", Configuration.instance.isAutoPlay ? 1 : 0);
    }

    /// <summary>
    /// Builds one line per RemoteCfg.Key that RemoteDict holds, in enum order, with the value in
    /// red rich text; absent keys are skipped, and with none present the panel is left empty.
    /// </summary>
    public void ShowSetting_Click()
    {
        SoundManager.instance.PlayGameButton();
        transform.Find("Details").gameObject.SetActive(true);
        string remote = string.Empty;
        foreach (RemoteCfg.Key key in Enum.GetValues(typeof(RemoteCfg.Key)))
        {
            if (RemoteCfg.instance.RemoteDict.ContainsKey(key))
                remote += (key.ToString() + ": <color='#FF0000'>" + RemoteCfg.instance.RemoteDict[key] + "</color>\n");
        }
        transform.Find("Details/Scroll View/Viewport/Content/Text").GetComponent<Text>().text = remote;
    }

    public void CloseDetails()
    {
        SoundManager.instance.PlayGameButton();
        transform.Find("Details").gameObject.SetActive(false);
    }

    /// <summary>
    /// The home screen is shown before the base close runs.
    /// </summary>
    public void Close()
    {
        HomeManager.instance.ShowHome();
        base.Close();
    }
}
