/*
 * One rewarded-video offer row, configured by SetValues with a type, background and an id that is
 * a ball index or a song path. Its "Play" child doubles as the unlocked state: Button_Click shows
 * an ad while it is hidden and plays directly once it is visible, and Completed turns it on after
 * the ad's reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreeVideoItem : MonoBehaviour {
    public Text title;
    public Text text;
    public Image bg;
    public Image ballPreview;
    public GameObject songPreview;
    public GameObject diamondPreview;
    public FREEVIDEO_TYPE type = FREEVIDEO_TYPE.DIAMOND;
    string idString;
    int idInt;
    int index;

    /// <summary>
    /// Hourly rows are set in the scene, not by SetValues, so their title is fixed here by swapping
    /// the "10" in the localized X_DIAMONDS text for "20".
    /// </summary>
    private void Awake()
    {
        if (type == FREEVIDEO_TYPE.HOURLY)
        {
            title.text = LocalizationManager.instance.GetLocalizedValue("X_DIAMONDS").Replace("10", "20");
        }
    }
    public void SetValues(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt, int index)
    {
        this.type = type;
        this.bg.sprite = bg;
        this.idString = idString;
        this.idInt = idInt;
        this.index = index;

        text.text = LocalizationManager.instance.GetLocalizedValue("WATCH_A_VIDEO");
        // The localized X_DIAMONDS text contains "10", which is replaced by the remote amount;
        // with Diamond_Video_1st at 25 the title reads 25 diamonds instead of 10.
        if (this.type == FREEVIDEO_TYPE.DIAMOND)
        {
            title.text = LocalizationManager.instance.GetLocalizedValue("X_DIAMONDS").Replace("10", RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st).ToString());
            diamondPreview.SetActive(true);
        }
        else if (this.type == FREEVIDEO_TYPE.BALL)
        {
            title.text = "Ball " + idInt;
            ballPreview.gameObject.SetActive(true);
            // The preview copies the sprite of the "Normal" child of the ball at index idInt in
            // the home ball list, so idInt must be a valid child index there.
            GameObject ball = HomeManager.instance.ballList.ballContainer.transform.GetChild(idInt).transform.Find("Normal").gameObject;
            ballPreview.sprite = ball.GetComponent<Image>().sprite;
        }
        else if (this.type == FREEVIDEO_TYPE.THEME)
        {
            title.text = LocalizationManager.instance.GetLocalizedValue("THEME2_NAME") + " " + LocalizationManager.instance.GetLocalizedValue("THEME");
        }
        else
        {
            // Any other type is treated as a song, and idString must be a key in songList.
            songPreview.SetActive(true);
            title.text = RemoteFilesData.instance.songList[idString].name;
        }
    }

    /// <summary>
    /// currentIndex is set first so CompletedVideoAds routes the reward back to this row. The
    /// analytics event differs depending on whether the gifts are shown or closed.
    /// </summary>
    public void Button_Click()
    {
        if (FreeVideo.instance != null)
            FreeVideo.instance.currentIndex = index;
        SoundManager.instance.PlayGameButton();
        // An active "Play" child means the item is already unlocked and can be played without an
        // ad.
        bool isPlayOrUnlock = transform.Find("Play").gameObject.activeSelf;
        if (Configuration.instance.showFreeGifts == Configuration.FreeGifts.SHOW)
        {
            AnalyticHelper.FireEvent(FIRE_EVENT.CLICK_FREEGIFT_SHOW, new Dictionary<string, object> { { "Type", type.ToString() } });
        }
        else
        {
            AnalyticHelper.FireEvent(FIRE_EVENT.CLICK_FREEGIFT_FREE, new Dictionary<string, object> { { "Type", type.ToString() } });
        }
        switch (type)
        {
            case FREEVIDEO_TYPE.DIAMOND:
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND);
                break;
            case FREEVIDEO_TYPE.BALL:
                if (!isPlayOrUnlock)
                {
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
                }
                else
                {
                    // An unlocked ball is selected and the current song is played with it.
                    CoreData.SetSelectedBall(idInt);
                    Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
                }
                break;
            case FREEVIDEO_TYPE.SONG:
                if (!isPlayOrUnlock)
                {
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG);
                }
                else
                {
                    Util.GoToGamePlay(idString);
                    if (HomeManager.instance != null)
                        HomeManager.instance.groundMusic.StopMusic();
                }
                break;
            case FREEVIDEO_TYPE.HOURLY:
                // The hourly gift pays 20 diamonds and records the claim time only when
                // ItweenShakeEffect.isShake() returns true.
                if (ItweenShakeEffect.isShake())
                {
                    Configuration.SetGiftTime("hourlygift_time", DateTime.Now.ToString());
                    TopBar.instance.UpdateDiamond(20, Income_Type.HOURLY_GIFT);
                }
                break;
        }
    }

    /// <summary>
    /// Called after the rewarded ad finishes. Diamond rows grant the remote amount; ball, theme and
    /// song rows swap "Btn" for "Play", mark the item open and, for balls and songs, go straight to
    /// gameplay.
    /// </summary>
    public void Completed()
    {
        switch (type)
        {
            case FREEVIDEO_TYPE.DIAMOND:
                TopBar.instance.UpdateDiamond(RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st), Income_Type.VIDEO);
                break;
            case FREEVIDEO_TYPE.BALL:
                transform.Find("Play").gameObject.SetActive(true);
                transform.Find("Btn").gameObject.SetActive(false);
                CoreData.SetOpenBall(idInt, true);
                Util.GoToGamePlay(null);
                break;
            case FREEVIDEO_TYPE.THEME:
                transform.Find("Play").gameObject.SetActive(true);
                transform.Find("Btn").gameObject.SetActive(false);
                CoreData.SetOpenTheme(idInt, true);
                break;
            case FREEVIDEO_TYPE.SONG:
                transform.Find("Play").gameObject.SetActive(true);
                transform.Find("Btn").gameObject.SetActive(false);
                // The song list unlocks the song itself when it is open; otherwise CoreData is
                // updated directly.
                if (SongList.instance != null)
                    SongList.instance.OpenSongByID(idString);
                else
                    CoreData.SetOpenSong(idString, true);
                Util.GoToGamePlay(idString);
                break;
        }
    }
}
