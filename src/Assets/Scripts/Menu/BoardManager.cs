/*
 * Runs the leaderboard popup for one board, switching between a friends tab and a global tab.
 * SetupBoard picks the board and the starting tab. ShowLeaderBoard either redraws a cached list or
 * starts loading one: friends through CoreUser.ReloadFriends and its onFriendLoaded event, global
 * entries through Firebase queries on LeaderBoards, followed by one Users lookup per entry in
 * UpdateEntries. InsertEntries then rebuilds the rows from the template BoardItem, unless the user
 * has switched tabs in the meantime. Callbacks share the loading flags, cached lists and
 * activedGlobal, and HandleError clears the flags and spinner after a failed query.
 */
using Firebase.Database;
using Firebase.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoardManager : PopupUI
{
    public Sprite bgMe;
    public Sprite bgDefault;
    public Sprite avatarDefault;
    public Text titleText;

    public RectTransform container;
    public BoardItem boardItem;
    public BoardItem boardItemMe;
    /// <summary>
    /// The board shown, plus the player's score and rank on it. myRank comes from the count
    /// returned by the global query.
    /// </summary>
    private string boardID;
    private int myScore;
    private long myRank;

    private List<BoardItem> boardItems = new List<BoardItem>();
    private float positionY;

    public Image friendButton;
    public Image globalButton;

    public static BoardManager instance;

    /// <summary>
    /// Cap on how many entries one leaderboard query fetches. ShowLeaderBoard sets it to 999 when
    /// signed in and 20 otherwise, and BoardItem shows a rank equal to it with a trailing "+".
    /// </summary>
    public static int maximumRankLoaded = 999;
    /// <summary>
    /// Half the number of global rows kept, since the queries work with limit * 2 = 20.
    /// </summary>
    private int limit = 10;

    private int currentEntry;
    private List<UserEntry> globalList;
    private List<UserEntry> friendList;

    public GameObject loading;
    public GameObject facebookLogin;

    /// <summary>
    /// True while the global tab is selected, so InsertEntries can drop results that arrive for the
    /// other tab.
    /// </summary>
    private bool activedGlobal;
    private bool isLoadingFriend;
    private bool isLoadingGlobal;

    private CoreUser.FriendLoadedHandler friendloadedHandler;
    private CoreUser.LoggedHandler loggedHandler;

    private Sprite activeSprite;
    private Sprite inactiveSprite;

    void Awake()
    {
        instance = this;
        Util.UpdateBannerContent(this.transform);
        SubscribeHandlers();
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LEADERBOARD, true);
        // The template row stays hidden; InsertEntries clones it for every entry.
        boardItem.gameObject.SetActive(false);
        // The sprites the two buttons start with become the selected and unselected looks, so the
        // scene's starting state decides which sprite means selected.
        activeSprite = friendButton.sprite;
        inactiveSprite = globalButton.sprite;
    }

    private void SubscribeHandlers()
    {
        friendloadedHandler = new CoreUser.FriendLoadedHandler(FriendLoaded);
        // The delegates are kept in fields so that OnDestroy can remove these same instances.
        loggedHandler = new CoreUser.LoggedHandler(UserLogged);

        CoreUser.instance.onFriendLoaded += friendloadedHandler;
        CoreUser.instance.onLogged += loggedHandler;
    }
    private void InsertEntries(List<UserEntry> entries, bool isGlobal = false)
    {
        Debug.Log("InsertEntries");
        loading.SetActive(false);
        if (isGlobal)
        {
            if (!activedGlobal)
            {
                return;
            }
            // Global results are sorted by rank ascending so rank 1 is drawn first.
            entries.Sort(delegate (UserEntry x, UserEntry y)
            {
                return x.ranks[boardID].CompareTo(y.ranks[boardID]);
            });
        }
        else
        {
            if (activedGlobal)
            {
                return;
            }
        }

        // Every previous row is destroyed, so InsertEntry creates a fresh clone for each entry.
        for (int i = 0; i < boardItems.Count; i++)
        {
            Destroy(boardItems[i].gameObject);
        }

        boardItems.Clear();
        currentEntry = 0;
        positionY = 0;
        bool onTop = true;

        if (gameObject.activeSelf)
        {
            // The pinned row is only shown for a signed-in player who is absent from the list, and
            // it uses myRank from the global query.
            long rank = myRank;
            if (CoreUser.instance.user != null)
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i].auId == CoreUser.instance.user.auId)
                    {
                        rank = entries[i].ranks[boardID];
                        onTop = false;
                    }
                }
            }
            else
            {
                // With no player signed in, the list is shifted by 60 and the pinned row stays
                // hidden.
                positionY += 60;
                onTop = false;
            }
            if (onTop)
            {
                boardItemMe.gameObject.SetActive(true);
                boardItemMe.SetupMe(CoreUser.instance.user, rank, myScore);
            }
            else
            {
                // Without the pinned row, the list starts one row height higher so that it fills
                // that slot.
                positionY -= SongList.itemHeight_inner;
                boardItemMe.gameObject.SetActive(false);
            }
            //insert entries
            for (int i = 0; i < entries.Count; i++)
            {
                InsertEntry(entries[i]);
            }
            // Only first place on the global board sets the istop1 flag and checks the
            // highest-score achievement.
            if (CoreUser.instance.user != null && isGlobal && myRank == 1)
            {
                PlayerPrefs.SetInt("istop1", 1);
                AchievementObj.CheckTypes(new AchievementType[] { AchievementType.HIGHEST_SCORE });
            }
            // Resize container.
            container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 300);
        }
    }

    private void InsertEntry(UserEntry entry)
    {
        // A clone is created when no row exists at currentEntry, which after InsertEntries clears
        // the list is every call.
        if (currentEntry >= boardItems.Count)
        {
            GameObject obj = Instantiate(boardItem.gameObject);
            boardItems.Add(obj.GetComponent<BoardItem>());
            obj.transform.SetParent(boardItem.transform.parent, false);
        }

        boardItems[currentEntry].gameObject.SetActive(true);
        boardItems[currentEntry].Setup(entry, boardID);
        // Each row is offset down from the template's position by positionY. For example, with a
        // row height of 100 and the pinned row shown, the third row lands 200 below the template.
        StartCoroutine(DelayUpdate(boardItems[currentEntry].gameObject, Vector3.down * positionY));
        positionY += SongList.itemHeight_inner;
        currentEntry++;
    }

    /// <summary>
    /// The offset is applied before the first yield, so it happens during the StartCoroutine call
    /// itself; an item already destroyed is skipped.
    /// </summary>
    private IEnumerator DelayUpdate(GameObject item, Vector3 localPosition)
    {
        if (item != null)
        {
            item.transform.localPosition += localPosition;
        }
        yield return null;
    }

    public void ShowFriendsBoard()
    {
        // With the new art, the tab switches by showing only the selected button; otherwise both
        // buttons stay visible and swap sprites.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
        {
            friendButton.gameObject.SetActive(true);
            globalButton.gameObject.SetActive(false);
        }
        else
        {
            friendButton.sprite = activeSprite;
            globalButton.sprite = inactiveSprite;
        }
        ShowLeaderBoard();
    }

    public void ShowGlobalBoard()
    {
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
        {
            friendButton.gameObject.SetActive(false);
            globalButton.gameObject.SetActive(true);
        }
        else
        {
            friendButton.sprite = inactiveSprite;
            globalButton.sprite = activeSprite;
        }
        ShowLeaderBoard(true);
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.PlayGameButton();
        CoreUser.instance.FacebookLogin();
    }

    public void SetupBoard(string boardID, int myScore)
    {
        container.anchoredPosition = Vector2.zero;
        gameObject.SetActive(true);
        // The cached lists, score and loading flags are reset only when the board changes or no
        // global list is cached; otherwise the cached lists are reused.
        if (this.boardID != boardID || globalList == null)
        {
            // The "Total" board gets the generic title, while other board IDs map to a song name.
            if (boardID == "Total")
            {
                titleText.text = LocalizationManager.instance.GetLocalizedValue("LEADERBOARD");
            }
            else
            {
                titleText.text = RemoteFilesData.instance.songList[Util.BoardToSongId(boardID)].name;
            }
            this.boardID = boardID;
            this.myScore = myScore;
            globalList = null;
            friendList = null;
            isLoadingFriend = isLoadingGlobal = false;
        }
        // Signed-in players open on the friends tab, everyone else on the global tab.
        if (CoreUser.instance.user != null)
        {
            ShowFriendsBoard();
        }
        else
        {
            ShowGlobalBoard();
        }
    }

    private void ShowLeaderBoard(bool isGlobal = false)
    {
        activedGlobal = isGlobal;
        boardItemMe.gameObject.SetActive(false);
        // Signed in means up to 999 global entries and visible tab buttons. Signed out means only
        // the top 20, the login prompt, and myScore set to int.MaxValue.
        if (CoreUser.instance.user != null)
        {
            facebookLogin.SetActive(false);
            maximumRankLoaded = 999;
            friendButton.transform.parent.parent.gameObject.SetActive(true);
        }
        else
        {
            myScore = int.MaxValue;
            maximumRankLoaded = 20;
            facebookLogin.SetActive(true);
            friendButton.transform.parent.parent.gameObject.SetActive(false);
        }
        for (int i = 0; i < boardItems.Count; i++)
        {
            if (boardItems[i] != null)
            {
                boardItems[i].gameObject.SetActive(false);
            }
        }
        if (isGlobal)
        {
            // Nothing happens while a global load is running or before the database exists; a
            // later call retries.
            if (isLoadingGlobal || FirebaseSDK.instance.db == null)
            {
                return;
            }

            if (globalList == null)
            {
                Debug.Log("Loading GlobalList...");
                AnalyticHelper.Rank_View(FIRE_EVENT.Global_Rank_View, boardID);
                // The list is created before the queries so that their callbacks can fill it.
                globalList = new List<UserEntry>();
                loading.SetActive(true);
                isLoadingGlobal = true;
                if (CoreUser.instance.user != null)
                {
                    //Fetch myRank
                    FirebaseSDK.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().StartAt(myScore).LimitToFirst(maximumRankLoaded).GetValueAsync().ContinueWithOnMainThread(task =>
                    {
                        // The query returns scores at or above myScore in ascending order, up to
                        // maximumRankLoaded. Their count is therefore the player's rank, and the
                        // last child is rank 1.
                        if (task == null || task.IsFaulted || task.IsCanceled || task.Result == null)
                        {
                            HandleError(task == null ? "Task is null" : task.IsFaulted ? task.Exception.ToString() : "No result");
                        }
                        else if (task.IsCompleted && task.Result != null && task.Result.ChildrenCount > 0)
                        {
                            myRank = task.Result.ChildrenCount;
                            long inc = 0;
                            // Only the last 20 children, the highest scores, are kept. For
                            // example, with 35 results min is 15, inc runs from 16 to 35, and the
                            // ranks come out as 20 down to 1.
                            long min = task.Result.ChildrenCount - limit * 2;
                            foreach (DataSnapshot entry in task.Result.Children)
                            {
                                inc += 1;
                                if (inc > min)
                                {
                                    UserEntry userEntry = new UserEntry(entry, boardID, task.Result.ChildrenCount + 1 - inc);
                                    globalList.Add(userEntry);
                                }
                            }
                            // Fewer than 20 kept means the player is near the top, so the gap is
                            // filled with the highest scores below myScore.
                            if (globalList.Count < limit * 2)
                            {
                                long rank = globalList.Count;
                                FirebaseSDK.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().EndAt(myScore - 1).LimitToLast(limit * 2 - globalList.Count).GetValueAsync().ContinueWithOnMainThread(task2 =>
                                {
                                    if (task2 == null || task2.IsFaulted || task2.IsCanceled)
                                    {
                                        HandleError(task2 == null ? "Task is null" : task2.IsFaulted ? task2.Exception.ToString() : "Canceled");
                                    }
                                    else if (task2.IsCompleted && task2.Result != null && task2.Result.ChildrenCount > 0)
                                    {
                                        // These results come lowest first, so ranks count down
                                        // from the kept count plus the number of results. With 5
                                        // entries above and 15 below, the ranks run from 20 down
                                        // to 6.
                                        rank += task2.Result.ChildrenCount;
                                        foreach (DataSnapshot entry in task2.Result.Children)
                                        {
                                            UserEntry userEntry = new UserEntry(entry, boardID, rank);
                                            globalList.Add(userEntry);
                                            rank -= 1;
                                        }
                                    }
                                    else
                                    {
                                        HandleError("No result");
                                    }
                                    UpdateEntries();
                                });
                            }
                            else
                            {
                                UpdateEntries();
                            }
                        }
                        else
                        {
                            HandleError("No result");
                        }
                    });
                }
                else
                {
                    // Signed out, only the top maximumRankLoaded scores are fetched, ranked from
                    // the count down to 1 because they arrive lowest first.
                    FirebaseSDK.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().LimitToLast(maximumRankLoaded).GetValueAsync().ContinueWithOnMainThread(task2 =>
                    {
                        if (task2 == null || task2.IsFaulted || task2.IsCanceled)
                        {
                            HandleError(task2 == null ? "Task is null" : task2.IsFaulted ? task2.Exception.ToString() : "Canceled");
                        }
                        else if (task2.IsCompleted && task2.Result != null && task2.Result.ChildrenCount > 0)
                        {
                            long rank = task2.Result.ChildrenCount;
                            foreach (DataSnapshot entry in task2.Result.Children)
                            {
                                UserEntry userEntry = new UserEntry(entry, boardID, rank);
                                globalList.Add(userEntry);
                                rank -= 1;
                            }
                        }
                        else
                        {
                            HandleError("No result");
                        }
                        UpdateEntries();
                    });
                }
            }
            else
            {
                InsertEntries(globalList, true);
            }
        }
        else
        {
            // While a friends load is running, only the spinner is shown; FriendLoaded redraws
            // when it ends.
            if (isLoadingFriend)
            {
                loading.SetActive(true);
            }
            else
            {
                if (friendList == null)
                {
                    loading.SetActive(true);
                    isLoadingFriend = true;
                    AnalyticHelper.Rank_View(FIRE_EVENT.Friend_Rank_View, boardID);
                    // The result comes back through the onFriendLoaded event, which FriendLoaded
                    // handles.
                    CoreUser.instance.ReloadFriends(false);
                }
                else
                {
                    InsertEntries(friendList);
                }
            }
        }
    }

    private void UpdateEntries()
    {
        Debug.Log("UpdateEntries");
        // Counts finished lookups, failed ones included, so the list is drawn once after the last
        // callback has run. The callbacks all run on the main thread, so the counter is never
        // touched from two threads.
        int itemDone = 0;
        if (globalList.Count > 0)
        {
            foreach (UserEntry entry in globalList)
            {
                FirebaseSDK.instance.db.Child("Users").Child(entry.auId).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    if (task == null || task.IsFaulted || task.IsCanceled)
                    {
                        HandleError(task == null ? "Task is null" : task.IsFaulted ? task.Exception.ToString() : "Canceled");
                    }
                    else if (task.IsCompleted && task.Result != null)
                    {
                        // Bind overwrites the entry with the user's profile, so the board score is
                        // saved first and put back afterwards.
                        int scr = entry.scores[boardID];
                        entry.Bind(task.Result);
                        entry.scores[boardID] = scr;
                    }

                    itemDone += 1;
                    if (itemDone == globalList.Count)
                    {
                        isLoadingGlobal = false;
                        InsertEntries(globalList, true);
                    }
                });
            }
        }
        else
        {
            // An empty result leaves nothing to draw, so only the spinner and the pinned row are
            // cleared.
            boardItemMe.gameObject.SetActive(false);
            loading.SetActive(false);
            isLoadingGlobal = false;
        }
    }

    private void HandleError(string error)
    {
        // Clears both loading flags so a later ShowLeaderBoard can retry; lists already cached
        // stay as they are.
        isLoadingGlobal = isLoadingFriend = false;
        loading.SetActive(false);
        Debug.Log(error);
    }

    private void UserLogged()
    {
        if (gameObject.activeSelf)
        {
            // After login, the spinner replaces the login prompt while the popup is open.
            loading.SetActive(true);
            facebookLogin.SetActive(false);
        }
    }

    private void FriendLoaded()
    {
        isLoadingFriend = false;

        // The global list is dropped unless it is still loading, so the next global view refetches
        // with the refreshed best score.
        friendList = CoreUser.instance.GetFriendList(boardID);
        if (!isLoadingGlobal)
            globalList = null;
        myScore = CoreData.GetBestScore(boardID);
        // The board is only redrawn while the popup is open.
        if (this.gameObject != null && this.gameObject.activeSelf)
        {
            ShowFriendsBoard();
        }
    }

    private void OnDestroy()
    {
        // Removing the handlers keeps CoreUser's events from calling into this destroyed popup.
        CoreUser.instance.onFriendLoaded -= friendloadedHandler;
        CoreUser.instance.onLogged -= loggedHandler;
    }
}
