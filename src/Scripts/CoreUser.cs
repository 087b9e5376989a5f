/*
 * Signs the player in through Facebook and Firebase, keeps the signed-in UserEntry and a friends
 * list, and builds leaderboards from their scores. Start initializes the Facebook SDK. A saved
 * token or a new login leads to a Firebase sign-in, and AuthStateChanged turns the Firebase user
 * into user, restoring or creating the remote record. Loading friends takes two steps: Facebook
 * ids are mapped to auth ids through the Links node, then each friend's Users record is bound, and
 * CompletedLoadFriend marks the end. Scores go to CoreData first and then to the user's remote
 * record; a separate routine exports every user record to a CSV file.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Firebase.Database;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Extensions;

public class CoreUser : MonoBehaviour {
    public static CoreUser instance;

    public delegate void FriendLoadedHandler();
	public event FriendLoadedHandler onFriendLoaded;
    [HideInInspector]
    public bool loadedFriend = false;

    public delegate void LoggedHandler();
    public event LoggedHandler onLogged;

    /// <summary>
    /// Null until AuthStateChanged signs the player in. Several methods treat null as logged out,
    /// and a failed record load resets it to null.
    /// </summary>
    public UserEntry user;
    /// <summary>
    /// Holds friends that have a Links entry. Each successful friend query rebuilds it, and
    /// ReloadFriends binds remote scores into its entries.
    /// </summary>
    private List<UserEntry> friendList = new List<UserEntry>();

    private void Awake()
    {
        // The first instance is kept across scene loads, and later copies destroy themselves.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reads the whole Users node in one request and, on success, passes the snapshot to
    /// ParseStatsData; failures are only logged.
    /// </summary>
    private void GetStats()
    {
        FirebaseSDK.instance.db.Child("Users").GetValueAsync().ContinueWithOnMainThread(task => {
            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.Log(task.IsFaulted ? task.Exception.ToString() : "Canceled");
            }
            else if (task.IsCompleted)
            {
                StartCoroutine(ParseStatsData(task.Result));
            }
        });
    }    
	/// <summary>
	/// Builds a CSV in memory: a header with Total, one column per song name and fixed user fields,
	/// then one row per user. Song cells in each row follow the same songList.Values order as the
	/// header, looked up by board id, and absent values stay empty so the columns line up.
	/// </summary>
	IEnumerator ParseStatsData(DataSnapshot data)
    {
        string alldt = "Total";
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            alldt += "," + item.name;
        }
        alldt += ",createdDate";
        alldt += ",lastDate";
        alldt += ",lang";
        alldt += ",version";
        alldt += ",Diamonds";
        alldt += ",Retry";
        alldt += ",Revive";
        alldt += ",PerfectCount";
        alldt += ",SelectedTheme";
        alldt += "\n";
        int i = 0;
        Debug.Log(data.ChildrenCount);
        foreach (DataSnapshot childSnapshot in data.Children)
        {
            UserEntry usr = new UserEntry(childSnapshot);
            if (usr.scores.ContainsKey("Total"))
            {
                alldt += usr.scores["Total"];
            }
            foreach (Item item in RemoteFilesData.instance.songList.Values)
            {
                string songID = Util.SongToBoardId(item.path);
                alldt += ",";
                if (usr.scores.ContainsKey(songID))
                {
                    alldt += usr.scores[songID];
                }
            }
            alldt += ",";
            if (usr.createdDate != null)
                alldt += usr.createdDate;
            alldt += ",";
            if (usr.lastDate != null)
                alldt += usr.lastDate;
            alldt += ",";
            if (usr.lang != null)
                alldt += usr.lang;
            alldt += ",";
            if (usr.version != null)
                alldt += usr.version;
            // Five game-data columns follow; when gameData is missing or does not parse, five
            // commas keep the row the same width.
            if(usr.gameData!=null)
            {
                var deserialized = Facebook.MiniJSON.Json.Deserialize(usr.gameData);
                if (deserialized != null)
                {
                    var dict = (Dictionary<string, object>)deserialized;
                    alldt += ",";
                    if(dict.ContainsKey("diamonds"))
                    {
                        alldt += dict["diamonds"].ToString();
                    }
                    alldt += ",";
                    if(dict.ContainsKey("retry"))
                    {
                        alldt += dict["retry"].ToString();
                    }
                    alldt += ",";
                    if (dict.ContainsKey("revive"))
                    {
                        alldt += dict["revive"].ToString();
                    }
                    alldt += ",";
                    if (dict.ContainsKey("perfect_count"))
                    {
                        alldt += dict["perfect_count"].ToString();
                    }
                    alldt += ",";
                    if (dict.ContainsKey("selected_theme"))
                    {
                        alldt += dict["selected_theme"].ToString();
                    }
                }
                else
                    alldt += ",,,,,";
            }
            else
                alldt += ",,,,,";
            alldt += "\n";
            i++;
            // Yields a frame every 200 users so a large export is spread over several frames.
            if (i % 200 == 0)
            {
                Debug.Log(i);
                yield return null;
            }
        }
        RemoteFilesData.instance.SaveFile(alldt, "stats.csv");
    }

    void Start () {
        InitializeFacebook();
    }
    #region Authen
    /// <summary>
    /// Initializes the SDK on the first call; later calls only report an app activation.
    /// </summary>
    public void InitializeFacebook()
    {
        Debug.Log("InitializeFacebook");
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitFacebookComplete,
                OnFacebookHideUnity);
        }
        else
            FB.ActivateApp();
    }

    public void FacebookLogin()
    {
        Debug.Log("FacebookLogin");
        // Ignored while a user is signed in. The friends permission is requested only when the
        // remote FriendPermission flag is on. The overlay shown here is hidden by a failed login,
        // a failed Firebase sign-in or CompletedLoadFriend.
        if (user == null)
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.FriendPermission))
            {
                List<string> perms = new List<string>();
                perms.Add("public_profile");
                perms.Add("email");
                perms.Add("user_friends");
                FB.LogInWithReadPermissions(perms, FacebookLoginHandleResult);
            }
            else
            {
                List<string> perms = new List<string>();
                perms.Add("public_profile");
                perms.Add("email");
                FB.LogInWithReadPermissions(perms, FacebookLoginHandleResult);
            }
            SceneFader.instance.ShowOverlay(false, true);
        }

    }

    /// <summary>
    /// A successful Facebook login passes its token to Firebase; any other result logs the raw
    /// response and removes the overlay.
    /// </summary>
    protected void FacebookLoginHandleResult(IResult result)
    {
        Debug.Log("FacebookLoginHandleResult");
        if (FB.IsLoggedIn)
        {
            AccessToken aToken = AccessToken.CurrentAccessToken;
            FacebookLoginFireBase(aToken.TokenString);
        }
        else
        {
            Debug.Log(result.RawResult);
            SceneFader.instance.HideOverlay();
        }
    }
    private void OnInitFacebookComplete()
    {
        FB.ActivateApp();
        Debug.Log("OnInitFacebookComplete");
        // Only a token left from an earlier session triggers an automatic sign-in.
        if (AccessToken.CurrentAccessToken != null)
        {
            Debug.Log("CurrentAccessToken: " + AccessToken.CurrentAccessToken.TokenString);
            StartCoroutine(WaitAuthInit());
        }
    }
    private IEnumerator WaitAuthInit()
    {
        // Waits while the Firebase status is unknown and auth has not been created. The loop ends
        // as soon as either changes, and AuthStateChanged checks auth again.
        while (FirebaseSDK.firebaseStatus == Available.UNKNOWN && FirebaseSDK.instance.auth == null)
            yield return null;
        AuthStateChanged();
    }
    void OnFacebookHideUnity(bool isGameShown)
    {

    }
    /// <summary>
    /// Only failures are handled here, by hiding the overlay; a success gets no further handling in
    /// this callback.
    /// </summary>
    void FacebookLoginFireBase(string accessToken)
    {

        Credential credential =
    FacebookAuthProvider.GetCredential(accessToken);
        FirebaseSDK.instance.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task => {
            if (task.IsCanceled || task.IsFaulted)
            {
                SceneFader.instance.HideOverlay();
                return;
            }
        });
    }

    public void AuthStateChanged()
    {
        // Proceeds only while no user exists and both a Firebase user and a Facebook token are
        // present, so a second call after sign-in does nothing.
        if (user == null && 
            FirebaseSDK.instance.auth != null && 
            FirebaseSDK.instance.auth.CurrentUser != null &&
            AccessToken.CurrentAccessToken != null)
        {
            // bonus_fb_login is 0 until the first sign-in on this device; that first time, the
            // remote record decides between restoring and creating the account. The flag is set
            // before the load finishes, so a failed load is not repeated on later sign-ins.
            bool bonusLogin = PlayerPrefs.GetInt("bonus_fb_login",0) == 0;
            // Signed in

            user = new UserEntry(FirebaseSDK.instance.auth.CurrentUser,AccessToken.CurrentAccessToken.UserId);
            // onLogged, raised at the end of this method, fires before the asynchronous record and
            // friend loads below complete.
            if (bonusLogin)
            {
                PlayerPrefs.SetInt("bonus_fb_login", 1);

                Debug.Log("Try loading user data");
                FirebaseSDK.instance.db.Child("Users").Child(user.auId).GetValueAsync().ContinueWithOnMainThread(task =>
                {
                    Debug.Log("Try loading user data completed");
                    if (task == null || task.IsFaulted || task.IsCanceled)
                    {
                        // On failure, user is cleared so the player counts as logged out.
                        user = null;
                        Util.ShowMessage("Can't load the user. Please restart the game!");
                        Debug.Log(task == null ? "Task is null" : task.IsFaulted ? task.Exception.ToString() : "Canceled");
                    }
                    else if (task.IsCompleted)
                    {
                        Debug.Log("Task.IsCompleted");
                        DataSnapshot snapshot = task.Result;
                        if (snapshot != null && snapshot.Value != null)
                        {
                            // Existing User
                            Debug.Log("Sure existing user");
                            AnalyticHelper.FacebookLogin(LOGIN_TYPE.Existing_User);
                            // The remote record replaces the entry built from the auth user, and
                            // its saved game data is restored locally before the UI refreshes.
                            user = new UserEntry(snapshot);
                            user.RestoreGameData();
                            ReloadUI();
                        }
                        else
                        {
                            // New user
                            Debug.Log("Sure new user");
                            AnalyticHelper.FacebookLogin(LOGIN_TYPE.New_User);
                            Debug.Log("SaveMyProfiles");
                            // For a new account, local best scores are uploaded, the creation time
                            // is stamped, game data is backed up and the first-login diamond bonus
                            // is granted.
                            StartCoroutine(SaveMyProfiles());
                            user.createdDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            Debug.Log("Backup");
                            user.Backup();
                            TopBar.instance.UpdateDiamond(RemoteCfg.GetInt(RemoteCfg.Key.Diamond_LOGIN_1ST), Income_Type.ACHIEVEMENT);
                        }
                        // Load Friends
                        Debug.Log("FB.API: me/friends");
                        FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
                    }
                });
            }else
            {
                // Later sign-ins skip the lookup and push the local scores to the remote profile.
                StartCoroutine(SaveMyProfiles());
                // Load Friends
                Debug.Log("FB.API: me/friends");
                FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
            }
            // raise logged Event
            if (onLogged != null)
                onLogged();
        }
       
    }
    void ReloadUI()
    {
        // The song list is rebuilt only when one exists in the current scene; the diamond label
        // shows CoreData's in-memory count.
        if (SongList.instance != null)
            SongList.instance.ReloadSongs();
        TopBar.instance.diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }
	IEnumerator SaveMyProfiles()
    {
        Debug.Log("SaveMyProfiles");
        // Waits until the remote song list has entries, because the scores are gathered from it.
        while (RemoteFilesData.instance.songList.Count == 0) {
			yield return null;	
		}
        // Scores are rebuilt from scratch. Only songs open for this player with a positive best
        // are included, under their board ids, and Total is their sum. Example: open songs with
        // bests of 200 and 0 give one entry and a Total of 200.
        user.scores = new Dictionary<string, int>();
        int totalScore = 0;
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            SONGTYPE songType = CoreData.GetSongType(item.path, item.type);
            if (songType == SONGTYPE.OPEN)
            {
                int currentScore = CoreData.GetBestScore(item.path);
                if (currentScore > 0)
                {
                    user.scores[Util.SongToBoardId(item.path)] = currentScore;
                    totalScore += currentScore;
                }
            }
        }
        user.scores["Total"] = totalScore;
        user.SaveProfiles();
	}
    /// <summary>
    /// Wraps an id in a one-entry dictionary under the key "id".
    /// </summary>
    private Dictionary<string, object> NewItem(string id) {
        return new Dictionary<string, object> {
            {
                "id", 
            	id}
     
                };
    }


    /// <summary>
    /// Maps each Facebook friend to an auth id through Links/&lt;facebook id&gt;, and friends
    /// without a Links entry are dropped. count tallies every returned query, failed or not; when
    /// it reaches the number of friends, the friend records are loaded. Continuations run on the
    /// main thread, so count needs no locking. A Graph error or an empty list ends loading at once.
    /// </summary>
    private void HandleLoadFriends(IGraphResult result)
    {
        Debug.Log("HandleLoadFriends");
        if (string.IsNullOrEmpty(result.Error))
        {
            friendList = new List<UserEntry>();
            List<object> friends = (List<object>)result.ResultDictionary["data"];
            if (friends.Count == 0){
                CompletedLoadFriend();
            } else {
                int count = 0;
                foreach (object obj in friends) {
                    Dictionary<string, object> friend = (Dictionary<string, object>)obj;
                    FirebaseSDK.instance.db.Child("Links").Child(friend["id"].ToString()).GetValueAsync().ContinueWithOnMainThread(task => {
		                count++;
		                if (task == null || task.IsFaulted || task.IsCanceled) {              
			                Debug.Log(task == null ? "Task is null" : task.IsFaulted ? task.Exception.ToString() : "Canceled");
		                } else if (task.IsCompleted) {
			                DataSnapshot snapshot = task.Result;
			                if (snapshot != null && snapshot.Value != null) {
                                UserEntry newFriend = new UserEntry
                                {
                                    fbId = snapshot.Key,
                                    auId = snapshot.Value.ToString()
                                };
                                friendList.Add(newFriend);
			                }
		                }
		                if (count == friends.Count){
			                ReloadFriends(true);
		                }
	                });	 
                }
            }   
        } else
        {
            Debug.Log("HandleLoadFriends Error:"+result.Error);
            CompletedLoadFriend();
        }
    }
    /// <summary>
    /// Without force, this refreshes only after a first load has completed. Each friend's Users
    /// record is bound into the existing entry, and count again tallies every callback so that
    /// CompletedLoadFriend runs after the last one.
    /// </summary>
    public void ReloadFriends(bool force=false)
    {
        if(loadedFriend || force)
        {
            int count = 0;
            if (friendList.Count>0)
            {
                foreach (UserEntry friend in friendList)
                {                    
                    FirebaseSDK.instance.db.Child("Users").Child(friend.auId).GetValueAsync().ContinueWithOnMainThread(task => {
                        count++;
                        if (task == null || task.IsFaulted || task.IsCanceled)
                        {
                            Debug.Log(task == null ? "Task is null" : task.IsFaulted ? task.Exception.ToString() : "Canceled");
                        }
                        else if (task.IsCompleted)
                        {
                            DataSnapshot snapshot = task.Result;
                            if (snapshot != null && snapshot.Value != null)
                            {
                                friend.Bind(snapshot);
                            }
                        }
                        if (count == friendList.Count)
                        {
                            CompletedLoadFriend();
                        }
                    });
                }
            }
            else
            {
                CompletedLoadFriend();

            }
        }
    }
    /// <summary>
    /// Ends a friend load whether or not it succeeded: hides the login overlay, sets loadedFriend
    /// and notifies listeners and the leaderboard if it is open.
    /// </summary>
    public void CompletedLoadFriend()
    {
        SceneFader.instance.HideOverlay();
        loadedFriend = true;
        if (onFriendLoaded != null)
            onFriendLoaded.Invoke();
        if (LeaderBoardUI.instance != null)
            LeaderBoardUI.instance.FriendLoadedTrigger();
    }

    /// <summary>
    /// The local best is updated first. Logged-in players then send this run's score together with
    /// the stored total, except for local songs.
    /// </summary>
    public void ReportScore(int score,string songID)
    {
        CoreData.SetBestScore(score,songID);
        if (user != null && !RemoteFilesData.instance.IsLocalSong(songID))
        {
            user.SaveScores(Util.SongToBoardId(songID), score, CoreData.GetBestScore("Total"));
        }
    }

    /// <summary>
    /// Builds a board for boardId from the player and the friends who have a score there, sorted
    /// highest first by negating CompareTo, and writes each entry's 1-based rank into its ranks.
    /// Example: scores of 300, 500 and 100 rank 500 first, 300 second and 100 third. List.Sort is
    /// not stable, so equal scores may come in any order.
    /// </summary>
    public List<UserEntry> GetFriendList(string boardId)
    {
        List<UserEntry> users = new List<UserEntry>();
        if (user != null && user.scores != null && user.scores.ContainsKey(boardId))
        {
            users.Add(user);
        }
        for (int i = 0; i < friendList.Count; i++)
        {
            if (friendList[i].scores!= null && 
                friendList[i].scores.ContainsKey(boardId))
                users.Add(friendList[i]);
        }
        users.Sort((UserEntry x, UserEntry y) =>
        {

            return -1 * x.scores[boardId].CompareTo(y.scores[boardId]);
        });
        for (int i = 0; i < users.Count; i++)
        {
            users[i].ranks[boardId] = (i + 1);
        }
        return users;
    }
    #endregion
    private void OnApplicationPause(bool pauseStatus)
    {
        // When the app goes to the background, PlayerPrefs are flushed to disk and the signed-in
        // user's data is backed up.
        if (pauseStatus)
        {
            PlayerPrefs.Save();
            if (user != null)
                user.Backup();
        }
    }
    /// <summary>
    /// Flushes PlayerPrefs on exit; no backup is made here.
    /// </summary>
    private void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

}
