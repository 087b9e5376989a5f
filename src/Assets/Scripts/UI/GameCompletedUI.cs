/*
 * Result screen after a song ends. When effect is true, OnEnable pays out the collected diamonds,
 * rates the run in stars against the song's jump count, saves a new best, picks a next song to
 * promote, records revive or retry counts and sends analytics. Update then counts the score and
 * diamond texts up to their final values. The handlers cover doubling diamonds by video, unlocking
 * or playing the promoted song, replaying, going home and sharing a screenshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.ComponentModel.Design;

public class GameCompletedUI : MonoBehaviour
{
    public Button menuButton;
    public Text scoreText;
    public Text bestScoreText;
    public Text diamondText;
    public Text rankText;
    public Text songName;
    public Text completedText;
    public Text endlessText;
    public Button replayButton;
    public Button shareButton;
    public GameObject x2Diamond;
    public GameObject unlockSong;
    public GameObject unlockSongPlay;
    public GameObject unlockVideo;
    public GameObject unlockPurchase;
    public Text unlockSongName;
    public Text unlockSongAuthor;
    public Text unlockSongPrice;
    public Text unlockSongDesc;
    Item nextSong;
    int score;
    int highestScore;
    float scoreUpdate;
    float diamondUpdate;
    string beststring;
    /// <summary>
    /// Counts replays started from this screen. A nonzero value makes a later result add to the
    /// stored retry count.
    /// </summary>
    int retry;
    int stars;
    int oldStars;
    /// <summary>
    /// Share clears this flag so that a later OnEnable skips all result logic until Replay sets it
    /// again.
    /// </summary>
    bool effect = true;
    private void OnEnable()
    {
        if (effect)
        {
            AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.RESULT_GAME, false);
            TopBar.instance.ToggleScore(false);
            SoundManager.instance.PlayGameCompleted();
            Item nowSong = CoreData.instance.GetCurrentSong();
            score = GameController.c.GetScore();

            oldStars = CoreData.GetBestStars(nowSong.path);

            if (GameController.c.diamond > 0)
            {
                TopBar.instance.UpdateDiamond(GameController.c.diamond, Income_Type.COLLECT_DIAMOND);
            }
            stars = 0;
            highestScore = CoreData.GetBestScore(nowSong.path);
            scoreUpdate = 0;
            diamondUpdate = 0;
            // maxScore is the number of jumps in a full song; for example, fullTime 120 and
            // jumpTime 0.5 give 240. A score of 150 gives rate 0.625 and therefore 2 stars. The
            // thresholds are checked in ascending order, so the highest one met wins.
            float maxScore = Spawner.s.fullTime / Spawner.s.jumpTime;
            float rate = score / maxScore;
            if (rate >= 0.3f)
            {
                stars = 1;
            }
            if (rate >= 0.6f)
            {
                stars = 2;
            }
            if (rate >= 1f)
            {
                stars = 3;
            }


            // Only a new best reports the score, saves the stars and checks the score
            // achievements. Stars from a run that is not a best are not stored.
            if (highestScore < score)
            {
                CoreUser.instance.ReportScore(score, nowSong.path);
                CoreData.SetBestStars(stars, nowSong.path);
                highestScore = score;
                AchievementObj.CheckTypes(new[] { AchievementType.SCORE_100, AchievementType.SCORE_250, AchievementType.SCORE_500, AchievementType.SCORE_1000 });
            }

            songName.text = nowSong.name;
            int diamond = CoreData.instance.GetDiamonds();
            nextSong = null;
            // The first song in songList order that is locked but affordable, or unlockable by
            // video, is promoted.
            foreach (var item in RemoteFilesData.instance.songList)
            {
                SONGTYPE type = CoreData.GetSongType(item.Value.path, item.Value.type);

                if ((type == SONGTYPE.LOCK && item.Value.diamonds <= diamond) || type == SONGTYPE.VIDEO)
                {
                    nextSong = item.Value;
                    break;
                }
            }
            // Otherwise the song other than the current one with the lowest best stars is picked.
            // Because the comparison is strict, the first song in order wins ties, and starting at
            // 4 lets any lower rating qualify.
            if (nextSong == null)
            {
                string needPlayMaxStarSong = null;
                int maxStar = 4;
                foreach (var item in RemoteFilesData.instance.songList)
                {
                    if (item.Key != nowSong.path && CoreData.GetBestStars(item.Key) < maxStar)
                    {
                        maxStar = CoreData.GetBestStars(item.Key);
                        needPlayMaxStarSong = item.Key;
                    }
                }
                nextSong = RemoteFilesData.instance.songList[needPlayMaxStarSong];
            }

            unlockSong.SetActive(false);
            // When the collected diamonds exceed the remote threshold, the double-diamond offer is
            // shown instead of the next-song panel.
            if (GameController.c.diamond > RemoteCfg.GetInt(RemoteCfg.Key.X2Diamond_Condition))
            {
                ShowX2Diamond();
            }
            else
            {
                x2Diamond.SetActive(false);
                if (nextSong != null)
                {
                    ShowNextSong();
                }
            }
            

            beststring = LocalizationManager.instance.GetLocalizedValue("BEST_X");
            long rankvalue = 0;
            // Rank is only looked up when a user is signed in and friends are loaded. A rank of 0
            // displays as "---".
            if (CoreUser.instance.user != null && CoreUser.instance.loadedFriend)
            {
                rankvalue = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(nowSong.path));
            }
            rankText.text = rankvalue > 0 ? rankvalue.ToString() : "---";
            // Revives from this run are added to the stored "revive" total. Otherwise, if this
            // result follows a replay from this screen, "retry" goes up by one. replayCount is
            // then reset so the same revives are not counted twice.
            if (GameController.c.replayCount > 0)
            {
                PlayerPrefs.SetInt("revive", PlayerPrefs.GetInt("revive", 0) + GameController.c.replayCount);
                AchievementObj.CheckTypes(new[] { AchievementType.REVIVE_20, AchievementType.REVIVE_50});
            }
            else if (retry > 0)
            {

                PlayerPrefs.SetInt("retry", PlayerPrefs.GetInt("retry", 0) + 1);
                AchievementObj.CheckTypes(new[] { AchievementType.RETRY_50, AchievementType.RETRY_100});
            }
            GameController.c.replayCount = 0;
            
            bestScoreText.text = beststring.Replace("{0}", highestScore.ToString());

            if (GameController.c.isLevel)
            {
                // The progress bar fill becomes a whole percentage, so 0.734 shows "73".
                string percent = ((int)(UIController.ui.levelUI.progressBar.fillAmount * 100)).ToString();
                completedText.gameObject.SetActive(true);
                endlessText.gameObject.SetActive(false);
                completedText.text = LocalizationManager.instance.GetLocalizedValue("PERCENT_COMPLETED").Replace("{0}", percent);
            }
            else
            {
                UIController.ui.levelUI.SetEndless();
                completedText.gameObject.SetActive(true);
                completedText.text = nowSong.name;

            }
            
            AnalyticHelper.Song(SONG_STATUS.song_result, nowSong, (int)(UIController.ui.levelUI.progressBar.fillAmount * 100), GameController.c.GetScore(), GameController.c.playDuration, GameController.c.diamond);
            // The interstitial is requested one frame after the screen has been set up.
            StartCoroutine(ShowAd());
        }
    }

    public IEnumerator ShowAd()
    {
        yield return null;
        AdsManager.instance.RequestInterstitialVideo();
    }

    public void ShowX2Diamond()
    {
        x2Diamond.SetActive(true);
    }

    public void ShowNextSong()
    {
        unlockSong.SetActive(true);
        unlockSongName.text = nextSong.name;
        unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("NEW_SONG_CAN_UNLOCK");
        SONGTYPE type = CoreData.GetSongType(nextSong.path, nextSong.type);
        if (type == SONGTYPE.VIDEO)
        {
            unlockSongPlay.SetActive(false);
            unlockSongPrice.transform.parent.gameObject.SetActive(false);
            unlockVideo.SetActive(true);
            unlockPurchase.SetActive(false);
        }
        else if (type == SONGTYPE.LOCK)
        {
            unlockSongPrice.text = nextSong.diamonds.ToString();
            unlockSongPlay.SetActive(false);
            unlockSongPrice.transform.parent.gameObject.SetActive(true);
            unlockVideo.SetActive(false);
        }
        else
        {
            unlockSongPlay.SetActive(true);
            unlockSongPrice.transform.parent.gameObject.SetActive(false);
            unlockVideo.SetActive(false);
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_NEED_IMPROVE");
        }
        // The panel is hidden on screens with a height-to-width ratio of 1.6 or less, for example
        // 2048x1536 (1.33). A 1920x1080 screen (1.78) keeps it.
        if ((float)Screen.height / Screen.width <= 1.6f)
        {
            unlockSong.SetActive(false);
        }
    }

    public void X2Diamond_Click()
    {
        SoundManager.instance.PlayGameButton();
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2DIAMOND, null, true);
        
    }

    /// <summary>
    /// The original amount is paid out again as the bonus, and the field is doubled afterwards so
    /// the Update counter shows the new total.
    /// </summary>
    public void X2DiamondFinish()
    {
        x2Diamond.SetActive(false);
        TopBar.instance.UpdateDiamond(GameController.c.diamond, Income_Type.VIDEO_X2);
        GameController.c.diamond *= 2;
    }

    public void Rank_Click()
    {
        Item item = CoreData.instance.GetCurrentSong();
        // Local songs have no leaderboard, so the tap is ignored with no sound.
        if (RemoteFilesData.instance.IsLocalSong(item.path))
        {
            return;
        }
        SoundManager.instance.PlayGameButton();
        // A leaderboard popup is only opened when none already exists.
        if (BoardManager.instance == null)
        {
            AnalyticHelper.button_click(FIRE_EVENT.Button_LeaderBoardResult);
            GameObject popup =  Util.ShowPopUp("LeaderBoard");
            if (popup != null)
            {
                popup.GetComponent<BoardManager>().SetupBoard(Util.SongToBoardId(item.path), CoreData.GetBestScore(item.path));
            }
        }
    }
    private void Update()
    {
        if (scoreUpdate < score)
        {
            // The step is score times deltaTime, so the counter reaches the total in about one
            // second whatever the score; a score of 600 at 60 fps adds 10 per frame.
            scoreUpdate += Time.deltaTime * score;
            scoreText.text = Util.KiloFormat((int)Mathf.Round(scoreUpdate));
        }
        else
        {
            scoreText.text = Util.KiloFormat(score);
        }

        if (diamondUpdate < GameController.c.diamond)
        {
            diamondUpdate += Time.deltaTime * GameController.c.diamond;
            diamondText.text = "+" + Mathf.Round(diamondUpdate).ToString();
        }
        else
        {
            diamondText.text = "+" + GameController.c.diamond.ToString();
        }
    }

    public void UnlockNextSong()
    {
        if (nextSong != null)
        {
            SONGTYPE type = CoreData.GetSongType(nextSong.path, nextSong.type);
            if (type == SONGTYPE.VIDEO)
            {
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, null, true);
            }
            else if(CoreData.instance.GetDiamonds() >= nextSong.diamonds)
            {   
                TopBar.instance.UpdateDiamond(-nextSong.diamonds, Income_Type.NONE);
                CoreData.SetOpenSong(nextSong.path, true);
                unlockSongPlay.SetActive(true);
                unlockSongPrice.transform.parent.gameObject.SetActive(false);
                unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
                Util.GoToGamePlay(nextSong.path);
            }
            else
            {
                Util.ShowNeedMore(nextSong.diamonds - CoreData.instance.GetDiamonds());
            }
        }
    }

    /// <summary>
    /// Marks the promoted song open without charging diamonds and starts it.
    /// </summary>
    public void UnlockedVideo()
    {
        if (nextSong != null)
        {
            string path = nextSong.path;
            CoreData.SetOpenSong(path, true);
            unlockVideo.SetActive(false);
            unlockSongPlay.SetActive(true);

            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
            Util.GoToGamePlay(path);
        }
    }

    public void PlayNextSong()
    {
        SoundManager.instance.PlayGameButton();
        Util.GoToGamePlay(nextSong.path);
    }

    public void Replay()
    {
        retry++;
        effect = true;
        SoundManager.instance.PlayGameButton();
        GameController.c.GamePrepare();
        gameObject.SetActive(false);
        AnalyticHelper.button_click(FIRE_EVENT.Button_Replay);
    }

    public void Back()
    {
        SoundManager.instance.PlayGameButton();
        Util.GoHome();
        AnalyticHelper.button_click(FIRE_EVENT.Button_Menu );
    }

    public void Share()
    {
        // Sharing is only allowed once the score counter has finished.
        if (scoreUpdate >= score)
        {
            AnalyticHelper.button_click(FIRE_EVENT.Button_Share);
            effect = false;
            SoundManager.instance.PlayGameButton();
            StartCoroutine(TakeSSAndShare());
            AnalyticHelper.Share(CoreData.instance.GetCurrentSong());
        }
    }

    private IEnumerator TakeSSAndShare()
    {
        // Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
        yield return new WaitForEndOfFrame();

        string screenshotName = "screenshot.png";

        try
        {
            // The whole screen is captured as RGB24, encoded to PNG in the temporary cache, and
            // the texture is destroyed before sharing. Any exception is shown to the player as a
            // message.
            Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            tex.Apply();

            var path = System.IO.Path.Combine(Application.temporaryCachePath, screenshotName);

            System.IO.File.WriteAllBytes(path, tex.EncodeToPNG());

            GameObject.Destroy(tex);
            string text = "What an awesome trending music game! \n" +
                "Very funny, exicting, and challenge!\n" + 
                "Check it Out! 👉" + Application.productName + "👈 \n#" + Application.productName.Replace(" ", string.Empty);
            text = text + " \n" + Util.GetAppUrl();
            new NativeShare().AddFile(path)
                .SetSubject(Application.productName).SetText(text)
               .Share();
        }
        catch (Exception e)
        {
            Util.ShowMessage("Error: " + e.ToString(), 0);
        }
    }
}
