/*
 * Runs the home screen: on start it shows the home tab, plays background music, may open the daily
 * gift and rate prompts, and starts a coroutine that replays disk animations and particle effects
 * once per beat of the current song. Tab buttons switch content through ChangeContentTo, which
 * hides the active tab and shows the requested one; callers pass 0 for home, 1 for the ball and
 * theme lists, 2 for achievements and 3 for settings. Other buttons open popups, and checks on
 * existing singleton instances keep the tips, leaderboard and admin panels from opening twice. A
 * static instance lets other screens call back into it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HomeManager : MonoBehaviour
{
    public GameObject homeContainer;
    public GameObject adminButton;
    public BallList ballList;
    public ThemeList themeList;
    public Text songName;
    public GroundMusic groundMusic;
    public GameObject[] bottomButtons;
    public GameObject[] contentTabs;
    /// <summary>
    /// Index into contentTabs of the tab currently shown; starts at 0.
    /// </summary>
    private int activeId;
    /// <summary>
    /// Checked by the navigation handlers to ignore clicks; ChangeContentTo sets and clears it
    /// within the same call.
    /// </summary>
    private bool onTransition;
    public Animation[] diskAnim;
    public ParticleSystem[] effectParticles;
    private Coroutine diskCoroutine;
    public static bool isShowEster;

    public Text achievementBadgeText;
    public Text levelText;
    public Text bestScoreText;

    public static HomeManager instance = null;

    private void Awake()
    {
        // Each new home manager replaces the static reference, so the last one to wake is the one
        // other screens reach.
        instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        // Always allow play endless mode if enter home screen.
        Configuration.instance.allowEndless = true;
        GameController.ShowFSFirst();
        ShowHome();
        groundMusic.PlayMusic();
        // The daily gift popup is skipped while the intro is on and when GetActiveDay returns a
        // negative value.
        if (!Configuration.IntroIsOn() && DailyGift.GetActiveDay() >= 0)
        {
            Util.ShowPopUp("DailyGift");
        }
        RateUs.CheckAndOpenRate();

        if (diskAnim.Length > 0 || effectParticles.Length > 0)
        {
            // Stops any earlier beat loop so only one runs.
            if (diskCoroutine != null) StopCoroutine(diskCoroutine);
            diskCoroutine = StartCoroutine(DiskPlay());
        }
    }

    private IEnumerator DiskPlay()
    {
        var currentSong = CoreData.instance.GetCurrentSong();
        // Waits while nothing is playing and the position is still before the song's start time;
        // either playback or reaching startTime ends the wait.
        while (!SuperpoweredSDK.instance.IsPlaying() && SuperpoweredSDK.instance.GetPosition() < currentSong.startTime)
        {
            yield return null;
        }
        // Seconds per beat from the song's tempo field: 120 gives 0.5 s.
        var beatTime = 60f / currentSong.bmp;
        // Waits the time elapsed since startTime modulo one beat: position 3.2 s, start 1.0 s and
        // beat 0.5 s give 2.2 % 0.5 = 0.2 s.
        yield return new WaitForSeconds((SuperpoweredSDK.instance.GetPosition() - currentSong.startTime) % beatTime);
        // A further wait of one beat minus the remote latency value and 0.25 s; with beat 0.5 and
        // latency 0.1 this is 0.15 s.
        yield return new WaitForSeconds(beatTime - RemoteCfg.GetFloat(RemoteCfg.Key.FixLatency) - 0.25f);
        // Runs until the coroutine is stopped or the object is destroyed, firing every animation
        // and particle system together on each beat.
        while (true)
        {
            for (int i = 0; i < diskAnim.Length; i++)
            {
                diskAnim[i].Play();
            }
            for (int i = 0; i < effectParticles.Length; i++)
            {
                effectParticles[i].Play();
            }
            yield return new WaitForSeconds(beatTime);
        }
    }

    public void UpdateBadgeCount()
    {
        // Screens without a badge leave this field empty, and counting is skipped.
        if (achievementBadgeText == null) return;

        var count = 0;
        for (int i = 0; i < CoreData.instance.achievementList.Count; i++)
        {
            // Only achievements with UNLOCK status count; the badge parent is hidden when none do.
            if (CoreData.instance.achievementList[i].status == AchievementStatus.UNLOCK)
            {
                count++;

            }
        }
        if (count > 0)
        {
            achievementBadgeText.transform.parent.gameObject.SetActive(true);
            achievementBadgeText.text = count.ToString();
        }
        else
        {
            achievementBadgeText.transform.parent.gameObject.SetActive(false);
        }
    }

    public void ShowHome_Click()
    {
        if (onTransition) return;
        SoundManager.instance.PlayGameButton();
        ShowHome();
    }

    public void AdminButton_click()
    {
        if (DevInfo.instance == null)
        {
            // Admin login: Show Admin Panel.
            var devInfo = Util.ShowPopUp("DevInfo");
            DevInfo.instance = devInfo.GetComponent<DevInfo>();
        }
    }

    public void ShowHome()
    {
        UpdateBadgeCount();
        // Level and best score labels are refreshed only when the remote level feature is on.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
        {
            levelText.text = LocalizationManager.instance.GetLocalizedValue("LEVEL_X").Replace("{0}", CoreData.GetGameLevel().ToString());
            bestScoreText.text = LocalizationManager.instance.GetLocalizedValue("BEST_X").Replace("{0}", Util.KiloFormat(CoreData.GetBestScore()));
        }
        if (Configuration.isAdmin())
        {
            adminButton.SetActive(false);
        }
        else
        {
            adminButton.SetActive(false);
        }
        // The texts above are refreshed even while a transition blocks the rest.
        if (onTransition) return;
        TopBar.instance.ToggleDiamond(true);
        songName.text = CoreData.instance.GetCurrentSong().name;
        // An open tips popup is destroyed when returning home.
        if (Tips.instance != null)
        {
            Destroy(Tips.instance.gameObject);
        }
        ChangeContentTo(0);
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.HOME);
    }

    public void ShowBallList()
    {
        if (onTransition) return;

        SoundManager.instance.PlayGameButton();

        TopBar.instance.ToggleDiamond(true);

        ChangeContentTo(1);
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.BALL_LIST);
    }

    public void ShowThemeList()
    {
        if (onTransition) return;

        SoundManager.instance.PlayGameButton();

        TopBar.instance.ToggleDiamond(true);

        ChangeContentTo(1);
    }

    public void ShowAchievement()
    {
        if (onTransition) return;

        SoundManager.instance.PlayGameButton();

        TopBar.instance.ToggleDiamond(true);

        ChangeContentTo(2);
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.ACHIEVEMENT);
    }

    public void ShowSettings()
    {
        if (onTransition) return;

        SoundManager.instance.PlayGameButton();
        AnalyticHelper.button_click(FIRE_EVENT.Button_Settings);
        ChangeContentTo(3);
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SETTINGS);
    }

    public void ShowTips(int style)
    {
        SoundManager.instance.PlayGameButton();
        if (Tips.instance == null)
        {
            // The popup is created only if none exists; style 1 also logs the tips button event.
            Util.ShowPopUp("Tips").GetComponent<Tips>().SetStyle(style);
            if (style == 1)
            {
                AnalyticHelper.button_click(FIRE_EVENT.Button_Tips);
            }
        }
        // The location is recorded even when a tips popup was already open.
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.TIPS);
    }

    public void ShowDailyGift()
    {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("DailyGift");
        AnalyticHelper.button_click(FIRE_EVENT.Button_DailyReward);
    }

    public void ShowLeaderBoard()
    {
        AnalyticHelper.button_click(FIRE_EVENT.Button_LeaderBoardHome);
        SoundManager.instance.PlayGameButton();
        int value = CoreData.GetBestScore("Total");
        // A stored total of 0 with levels disabled triggers a rebuild: each song's best score in
        // songList is summed and saved as "Total", so 300 and 450 give 750.
        if (value == 0 && !RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable))
        {
            // Always calculate best score total from all song.
            foreach (var item in RemoteFilesData.instance.songList.Keys)
            {
                value += CoreData.GetBestScore(item);
            }
            CoreData.SetBestScore(value, "Total");
        }
        // Only one leaderboard popup is opened; value is passed in as the player's score.
        if (BoardManager.instance == null)
        {
            var popup = Util.ShowPopUp("LeaderBoard");
            if (popup != null)
            {
                popup.GetComponent<BoardManager>().SetupBoard("Total", value);
            }
        }
    }

    public void Play()
    {
        Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
        // Background music stops after the gameplay scene change is requested.
        groundMusic.StopMusic();
    }

    private void ChangeContentTo(int index)
    {
        // Switching hides the old tab, updates activeId, then shows the new one; repeating the
        // current index just makes sure it is visible.
        if (index != activeId)
        {
            onTransition = true;
            contentTabs[activeId].SetActive(false);
            activeId = index;
            onTransition = false;
            contentTabs[activeId].SetActive(true);
        }
        else
        {
            contentTabs[activeId].SetActive(true);
        }
    }

    #region ESTER EVENT
    public void Event_Click()
    {
        SoundManager.instance.PlayGameButton();
        ShowEvent();
    }

    public void ShowEvent()
    {
        Util.ShowPopUp("EasterEvent");
    }
    #endregion
}
