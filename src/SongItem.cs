/*
 * One row in the song list. SetSong fills the row from an Item according to its type, ItemClick
 * acts on that type (reward ad, start the song, or buy with diamonds), and ItemPlaySong previews
 * the song with a spinning disk. The static diskAnimPlaying and loadingImg are shared by every row
 * so only one disk spins and one loading image shows at a time. With the new-art option,
 * SongList.instance.playingItem marks the highlighted row and SetColor picks its palette. Rows
 * with a rank panel refresh their rank when CoreUser raises its friend-loaded event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SongItem : MonoBehaviour {
    public Text nameText, bestScoreText, priceText;
    public GameObject rankPanel, star1, star2, star3;
    public SONGTYPE type = SONGTYPE.LOCK;
    public string songID = string.Empty;
    /// <summary>
    /// Diamond cost, set only for locked songs that have no unlock level.
    /// </summary>
    private int price;
    public Animation diskAnim;
    /// <summary>
    /// Disk animation of the row now previewing, shared by all rows; null when none is playing.
    /// </summary>
    public static Animation diskAnimPlaying;
    /// <summary>
    /// Loading image of the row whose preview started last; hidden when another preview starts.
    /// </summary>
    public static GameObject loadingImg;
    private CoreUser.FriendLoadedHandler handler;

    public Image itemBg, buttonBg;
    public Text colorText;
    public Image colorBtn;
    public Text descText;

    /// <summary>
    /// Only rows with a rank panel subscribe, and they draw the rank once right away.
    /// </summary>
    void Awake() {
        if (rankPanel != null && CoreUser.instance != null) {
            Subscribe(CoreUser.instance);
            FriendLoaded();
        }
    }

    /// <summary>
    /// A rank is looked up only for open songs, once friends are loaded and the best score is above
    /// zero; otherwise the text shows "--".
    /// </summary>
    void FriendLoaded() {
        if (type == SONGTYPE.OPEN) {
            long rank = 0;
            if (CoreUser.instance.loadedFriend && CoreData.GetBestScore(songID) > 0) {
                rank = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(songID));
            }
            rankPanel.transform.Find("Text").GetComponent<Text>().text = rank > 0 ? rank.ToString() : "--";
        }
    }

    void OnDestroy() {
        if (rankPanel != null && CoreUser.instance != null) CoreUser.instance.onFriendLoaded -= handler;
    }

    public void Subscribe(CoreUser coreUser) {
        handler = new CoreUser.FriendLoadedHandler(FriendLoaded);
        coreUser.onFriendLoaded += handler;
    }

    /// <summary>
    /// Resumes the shared spinning disk if there is one; otherwise, if this row holds the current
    /// song, its disk starts, becomes the shared one and shows Pause instead of Play.
    /// </summary>
    public void OnEnable() {
        if (diskAnim != null) {
            if (diskAnimPlaying != null) {
                diskAnimPlaying.Play();
            } else if (songID == CoreData.instance.GetCurrentSong().path) {
                diskAnim.Play();
                diskAnimPlaying = diskAnim;
                if (diskAnim != null && diskAnim.transform.parent.Find("Pause") != null) {
                    diskAnim.transform.parent.Find("Pause").gameObject.SetActive(true);
                    diskAnim.transform.parent.Find("Play").gameObject.SetActive(false);
                }
            }
        }
        if (type == SONGTYPE.OPEN) {
            var bestScore = CoreData.GetBestScore(songID);
            // Puts the best score, or "--" when it is zero, into the "{0}" slot of the localized
            // text.
            bestScoreText.text = LocalizationManager.instance.GetLocalizedValue("BEST_X").Replace("{0}", bestScore > 0 ? bestScore.ToString() : "--");
        }
        // Under new art, highlights this row only when no row is highlighted yet and the list
        // holds as many items as the remote song list.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt) && SongList.instance != null && SongList.instance.playingItem == null && SongList.instance.items.Count == RemoteFilesData.instance.songList.Count) {
            SetColor(true);
            SongList.instance.playingItem = this;
        }
    }

    /// <summary>
    /// VIDEO rows unlock through a reward ad, OPEN rows start gameplay after checking a local song
    /// file still exists, and every other type is bought; with price 50 and 30 diamonds,
    /// ShowNeedMore gets 20.
    /// </summary>
    public void ItemClick() {
        switch (type) {
            case SONGTYPE.VIDEO:
                // The highlight is cleared because the row is about to change state.
                if (SongList.instance.playingItem == this) {
                    SongList.instance.playingItem = null;
                }
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, transform); //Unlock song
                break;
            case SONGTYPE.OPEN:
                if (RemoteFilesData.instance.IsLocalSong(songID) && !File.Exists(RemoteFilesData.instance.localSongList[songID].path)) {
                    Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("MISSING_SONG_FILE") + "\n<color='#00F8FE'>" + RemoteFilesData.instance.localSongList[songID].path + "</color>");
                    break;
                }
                Util.GoToGamePlay(songID);
                HomeManager.instance.groundMusic.StopMusic(false);
                break;
            default:
                if (CoreData.instance.GetDiamonds() >= price) {
                    TopBar.instance.UpdateDiamond(-price);
                    if (SongList.instance.playingItem == this) {
                        SongList.instance.playingItem = null;
                    }
                    SongList.instance.OpenSong(transform);
                } else {
                    Util.ShowNeedMore(price - CoreData.instance.GetDiamonds());
                }
                break;
        }
    }

    /// <summary>
    /// A visible Play button starts the preview, stops the disk that was spinning and makes this
    /// disk the shared one; otherwise the music and this disk stop and no disk is left playing.
    /// </summary>
    public void ItemPlaySong() {
        if (loadingImg != null) loadingImg.SetActive(false);
        if (diskAnim != null) {
            if (diskAnim.transform.parent.Find("Play").gameObject.activeSelf) {
                loadingImg = diskAnim.transform.parent.Find("Disk/Loading").gameObject;
                HomeManager.instance.groundMusic.PlayMusicOnline(songID);
                diskAnim.Play();
                diskAnim.transform.parent.Find("Pause").gameObject.SetActive(true);
                diskAnim.transform.parent.Find("Play").gameObject.SetActive(false);
                if (diskAnimPlaying != null) {
                    diskAnimPlaying.Stop();
                    if (diskAnimPlaying.transform.parent.Find("Pause") != null) {
                        diskAnimPlaying.transform.parent.Find("Pause").gameObject.SetActive(false);
                        diskAnimPlaying.transform.parent.Find("Play").gameObject.SetActive(true);
                    }
                }
                diskAnimPlaying = diskAnim;
            } else {
                HomeManager.instance.groundMusic.StopMusic(false);
                diskAnim.Stop();
                diskAnimPlaying = null;
                diskAnim.transform.parent.Find("Pause").gameObject.SetActive(false);
                diskAnim.transform.parent.Find("Play").gameObject.SetActive(true);
            }
        }
        // Under new art, the previous highlight reverts to its normal colors, the effect object
        // moves 50 units below this row, and this row is highlighted and played.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt)) {
            if (SongList.instance.playingItem != null) {
                SongList.instance.playingItem.SetColor();
            }
            SongList.instance.effectItem.transform.localPosition = transform.localPosition - Vector3.up * 50;
            SongList.instance.playingItem = this;
            SetColor(true);
            SongList.instance.effectItem.SetActive(true);
            HomeManager.instance.groundMusic.PlayMusicOnline(songID);
        }
    }

    /// <summary>
    /// Writes type and ID first because the theme, rank, star and color steps below all read them.
    /// </summary>
    public void SetSong(SONGTYPE songType, Item item) {
        type = songType;
        songID = item.path;
        nameText.text = item.name;

        // The theme index is 1-based into itemBgs and applies only when Force_Theme is zero or
        // less.
        var i = CoreData.GetSelectedTheme(songID);
        if (SongList.instance.itemBgs.Count >= i && RemoteCfg.GetInt(RemoteCfg.Key.Force_Theme) <= 0 && transform.Find("Bg") != null && SongList.instance.itemBgs[i - 1] != null) {
            transform.Find("Bg").gameObject.SetActive(true);
            transform.Find("Bg").GetComponent<Image>().sprite = SongList.instance.itemBgs[i - 1];
        }

        if (!string.IsNullOrEmpty(item.label) && transform.Find("Ribbon") != null) {
            transform.Find("Ribbon").gameObject.SetActive(true);
            transform.Find("Ribbon/Text").GetComponent<Text>().text = item.label;
        }
        if (RemoteFilesData.instance.IsLocalSong(item.path) && rankPanel != null) {
            rankPanel.SetActive(false);
        }
        if (transform.Find("STT") != null)
            transform.Find("STT").GetComponent<Text>().text = item.stt.ToString();
        // Locked songs with an unlock level and achievements on show the level text and hide the
        // price; otherwise the price is shown and the name drops 10 units.
        if (songType == SONGTYPE.LOCK) {
            if (item.unlockLevel > 0 && RemoteCfg.GetBool(RemoteCfg.Key.Enable_SongAchievement)) {
                if (descText != null) {
                    descText.gameObject.SetActive(true);
                    descText.text = LocalizationManager.instance.GetLocalizedValue("REACH_X_UNLOCK").Replace("{0}", item.unlockLevel.ToString());
                    priceText.transform.parent.gameObject.SetActive(false);
                }
            } else {
                price = item.diamonds;
                priceText.text = price.ToString();
                nameText.transform.localPosition = Util.SetPositionY(nameText.transform.localPosition, nameText.transform.localPosition.y - 10);
            }
        } else if (songType == SONGTYPE.OPEN) {
            // All stars are cleared first, then one is shown per star earned, up to three.
            int stars = CoreData.GetBestStars(songID);

            star1.SetActive(false); star2.SetActive(false); star3.SetActive(false);
            if (stars >= 1) star1.SetActive(true);
            if (stars >= 2) star2.SetActive(true);
            if (stars >= 3) star3.SetActive(true);
        }
        // Runs the enable logic now so disk, best score and highlight match the new data even if
        // the row is already active.
        OnEnable();
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt)) {
            if (songID == CoreData.instance.GetCurrentSong().path) {
                SetColor(true);
            } else {
                SetColor();
            }
        }
    }
    public void ShowBoard() {
        SoundManager.instance.PlayGameButton();
        LeaderBoardUI.instance.ShowBoard(Util.SongToBoardId(songID), CoreData.GetBestScore(songID));
    }

    public void ShowDetails_Click() {
        SoundManager.instance.PlayGameButton();
        GameObject popupObj = Util.ShowPopUp("SongDetails");
        popupObj.GetComponent<SongDetails>().SetSong(RemoteFilesData.instance.localSongList[songID]);
    }

    /// <summary>
    /// Palette priority is: playing row, then local song, then open or locked. The ribbon is tinted
    /// 80% of the way toward red from the palette color.
    /// </summary>
    public void SetColor(bool isPlaying = false) {
        SongItemCfg cfg = null;
        if (isPlaying) {
            cfg = SongList.instance.activeCfg;
        } else if (RemoteFilesData.instance.IsLocalSong(songID)) {
            cfg = SongList.instance.localCfg;
        } else {
            cfg = type == SONGTYPE.OPEN ? SongList.instance.openCfg : SongList.instance.lockedCfg;
        }

        itemBg.sprite = cfg.bg;
        buttonBg.sprite = cfg.btn;
        if (colorText != null) colorText.color = cfg.color;
        if (colorBtn != null) colorBtn.color = cfg.color;
        if (transform.Find("Ribbon") != null)
            transform.Find("Ribbon").GetComponent<Image>().color = Color.Lerp(cfg.color, Color.red, 0.8f);
    }
}

/// <summary>
/// Color and sprites of one row palette; serializable so it can be set in the inspector.
/// </summary>
[System.Serializable]
public class SongItemCfg {
    public Color color;
    public Sprite bg;
    public Sprite btn;
}
