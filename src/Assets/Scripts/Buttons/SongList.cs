/*
 * Builds a vertically scrolled song menu. The menu has an upload-button slot, then one row per
 * local song, then one row per remote song, each placed one item height further below the facebook
 * button's position. Awake picks the row heights from a remote flag, and Start finds the three
 * upload buttons and builds the list. The public handlers rebuild the list or replace rows after
 * unlocks, purchases or uploads. The running offset positionY is shared by ShowUploadButtons and
 * BuidListNew, so the buttons take their slot before any row is placed. Remote rows are cached by
 * path and reused while their type is unchanged, but local rows are recreated on every build.
 */
using Firebase;
using Firebase.Database;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SongList : MonoBehaviour
{
	public static SongList instance;
	/// <summary>
	/// Vertical step between rows: set in Awake to 120 with the new art flag, otherwise 90.
	/// </summary>
	public static int itemHeight;
	/// <summary>
	/// Number of local songs that can be added for free before a video or diamonds are needed.
	/// </summary>
	public static int freeAdding = 1;
	/// <summary>
	/// Raised to 100 under the new art flag; nothing in this class reads it.
	/// </summary>
	public static int itemHeight_inner = 90;
	public RectTransform container;
	public GameObject openedItem;
	public GameObject upButton;
	public GameObject lineObj;// line between facebook and local songs
	public GameObject lockedItem;
	public GameObject videoItem;
	public GameObject inviteItem;
	public GameObject facebookButton;
	public Transform currentTransform;
	/// <summary>
	/// Remote song rows keyed by song path. They are kept across rebuilds so a row whose type did
	/// not change is reused, and OpenSong and OpenSongByID look rows up here.
	/// </summary>
	public Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
	public GameObject localItem;
	public GameObject effectItem;
	public SongItem playingItem;
	/// <summary>
	/// Running offset below the facebook button. It is reset at the start of each build and
	/// advanced by itemHeight for every slot used.
	/// </summary>
	float positionY;
	private Item importingSong;
	[HideInInspector]
	public int buttonType = 0; // Type of the upload button that was clicked

	private const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";
	/// <summary>
	/// Local song rows keyed by path; all of them are destroyed and rebuilt on each build.
	/// </summary>
	public Dictionary<string, GameObject> localItems = new Dictionary<string, GameObject>();


	public SongItemCfg activeCfg;
	public SongItemCfg openCfg;
	public SongItemCfg lockedCfg;
	public SongItemCfg localCfg;
	GameObject button1;
	GameObject button2;
	GameObject button3;
	public List<Sprite> itemBgs;
    void Awake()
    {
        instance = this;
		if (RemoteCfg.GetBool (RemoteCfg.Key.Enable_NewArt)) {
			itemHeight = 120;
			itemHeight_inner = 100;
		} else {
			itemHeight = 90;
		}
    }
    void Start()
    {
		// The upload buttons are looked up by name as siblings of the local-item template, so
		// Start must run before ShowUploadButtons uses them.
		button1 = localItem.transform.parent.Find ("Button1").gameObject;
		button2 = localItem.transform.parent.Find ("Button2").gameObject;
		button3 = localItem.transform.parent.Find ("Button3").gameObject;

		//Update banner
		Util.UpdateBannerContent(transform);
		// Build the song list
		BuidList (0);
    }

	/// <summary>
	/// tabid is ignored; every call builds the same list.
	/// </summary>
	public void BuidList(int tabid)
	{
		BuidListNew ();
	}

	public void BuidListNew(){
		// Scrolls back to the top and zeroes the offset so rows start again just below the
		// facebook button.
		container.anchoredPosition = Vector2.zero;
		positionY = 0;
		// Each row's path is compared with this one so UpdatePosition can move the playing effect
		// onto the matching row.
		string playPath = CoreData.instance.GetCurrentSong ().path;

		Dictionary<string, Item> list = RemoteFilesData.instance.localSongList;

		//Clear old local items
		foreach (GameObject image in localItems.Values) {
			Destroy (image);
		}
		localItems.Clear ();

		// The facebook button is hidden before ShowUploadButtons runs, so no slot is reserved for
		// it and the upload buttons take the first slot.
		facebookButton.SetActive (false);

		ShowUploadButtons ();

		foreach (Item item in list.Values) {
			SONGTYPE type = CoreData.GetSongType (item.path, item.type);
			GameObject newItem = Instantiate (localItem); 
			newItem.GetComponent<SongItem>().SetSong(type, item);
			newItem.transform.SetParent(facebookButton.transform.parent, false);
			// Example: with itemHeight 90 and the upload slot first, the first local song sits 90
			// below the facebook button and the second sits 180 below.
			UpdatePosition (newItem, facebookButton.transform.localPosition + Vector3.down * positionY, true, playPath == item.path);
			localItems[item.path] = newItem;
			positionY += itemHeight;
		}

		list = RemoteFilesData.instance.songList;
		foreach(Item item in list.Values){
			// The song is marked open before GetSongType is called for it below.
			if (item.unlockLevel > 0 && CoreData.GetGameLevel() >= item.unlockLevel) {
				CoreData.SetOpenSong (item.path, true);
			}
			SONGTYPE type = CoreData.GetSongType (item.path, item.type);
			GameObject newItem =  null;
			// A cached row is reused only when its SongItem type matches. Otherwise the stale row
			// is destroyed and a new one is made from the template for the current type.
			if (items.ContainsKey (item.path) && items [item.path] != null) {
				if (items [item.path].GetComponent<SongItem> ().type == type) {
					newItem = items [item.path];
				} else {
					Destroy (items [item.path]);
				}
			}

			if (newItem == null) {
				// Any type other than video, open or invite gets the locked template.
				switch (type) {
				case SONGTYPE.VIDEO:
					newItem = Instantiate (videoItem);
					break;
				case SONGTYPE.OPEN:
					newItem = Instantiate (openedItem);
					break;
				case SONGTYPE.INVITE:
					newItem = Instantiate (inviteItem);
					break;
				default:
					newItem = Instantiate (lockedItem);
					break;
				}

			}
			newItem.GetComponent<SongItem> ().SetSong (type, item);
			newItem.transform.SetParent(facebookButton.transform.parent, false);
			UpdatePosition (newItem, facebookButton.transform.localPosition + Vector3.down * positionY, true, playPath == item.path);

			items [item.path] = newItem;
			positionY += itemHeight;
		}
		// Container height is the total of the rows plus padding: 100 with new art and levels, 300
		// with new art only, 400 otherwise. Example: with an upload slot and 10 rows of 120,
		// positionY is 1320, so the container is 1420 tall with levels enabled.
		if (RemoteCfg.GetBool (RemoteCfg.Key.Enable_NewArt)) {
			if (RemoteCfg.GetBool (RemoteCfg.Key.Level_Enable)) {
				container.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, positionY + 100);
			} else {
				container.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, positionY + 300);
			}
		} else {
			container.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, positionY + 400);
		}
	}


	/// <summary>
	/// When active is false, the object's active state is left as it is and only its position is
	/// set. For the playing row, the effect is placed 50 units below it and the row's SongItem is
	/// stored in playingItem.
	/// </summary>
	void UpdatePosition(GameObject item, Vector3 localPosition, bool active = true, bool isPlaying = false){
		if (item != null) {
			if (active){
				item.SetActive (true);
			}
			item.transform.localPosition = localPosition;
			if (isPlaying && effectItem != null) {
				effectItem.transform.localPosition = localPosition - Vector3.up * 50;
				playingItem = item.GetComponent<SongItem> ();
			}
		}
	}

	/// <summary>
	/// Places button1 and button2 at the current slot without activating them. Then exactly one of
	/// the three buttons is switched on, and one slot is always consumed.
	/// </summary>
	void ShowUploadButtons(){
		if (facebookButton.activeSelf) {
			positionY += itemHeight;
		}

		UpdatePosition (button1, facebookButton.transform.localPosition + Vector3.down * positionY, false, false);
		UpdatePosition (button2, facebookButton.transform.localPosition + Vector3.down * positionY, false, false);

		// Show free add song
		if (RemoteFilesData.instance.localSongList.Count < freeAdding && Configuration.FreeAddSongIsOn ()) {
			button1.SetActive (true);
			button2.SetActive (false);
			button3.SetActive (false);
		} 
		//Add by video
		else if ((RemoteFilesData.instance.localSongList.Count < (freeAdding + RemoteCfg.GetInt (RemoteCfg.Key.Video_LocalSong)))
			|| CoreData.instance.GetDiamonds() < RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song)) {
			button1.SetActive (false);
			button2.SetActive (true);
			button3.SetActive (false);
		} 
		//Add by gem
		else {
			// button3 is only positioned in this branch, and UpdatePosition's default active flag
			// switches it on.
			UpdatePosition (button3, facebookButton.transform.localPosition + Vector3.down * positionY);

			button1.SetActive (false);
			button2.SetActive (false);
			button3.SetActive (true);
			//Update price
			button3.transform.Find("BuyButton/Price").GetComponent<Text>().text = RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song).ToString();
		}
		positionY += itemHeight;
	}

    /// <summary>
    /// The effect is shown only while the scroll offset is below the effect's negated y. The up and
    /// admin buttons slide in while the offset is under 200 (new art) or 300 and hide past it. This
    /// part is skipped entirely when levels are enabled.
    /// </summary>
    public void ScrollChange()
    {
		if (effectItem != null) {
			if (container.anchoredPosition.y < (effectItem.transform.localPosition.y * -1)) {
				effectItem.SetActive (true);
			} else {
				effectItem.SetActive (false);
			}
		}
		if (RemoteCfg.GetBool (RemoteCfg.Key.Level_Enable)) {
			return;
		}
		if (container.anchoredPosition.y < (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt) ? 200 : 300)) {
			// The activeSelf check starts the slide-in from y 100 to 0 only once each time the
			// button appears.
			if (!upButton.activeSelf) {
				Vector3 v3 = upButton.transform.localPosition;
				v3.y = 100f;
				upButton.transform.localPosition = v3;

				iTween.MoveTo (upButton, iTween.Hash ("y", 0, "time", 0.3f, "delay", 0f,
					"easetype", "easeOutExpo", "islocal", true));
				upButton.SetActive (true);
				if (Configuration.isAdmin ()) {
					v3 = HomeManager.instance.adminButton.transform.localPosition;
					v3.y = 100f;
					HomeManager.instance.adminButton.transform.localPosition = v3;
					iTween.MoveTo (HomeManager.instance.adminButton, iTween.Hash ("y", 0, "time", 0.3f, "delay", 0f,
						"easetype", "easeOutExpo", "islocal", true));
					HomeManager.instance.adminButton.SetActive (true);
				}
			}
		} else {
			if (upButton.activeSelf) {
				upButton.SetActive (false);
				HomeManager.instance.adminButton.SetActive (false);
			}
		}
    }
    public void ScrollToTop()
    {
        StartCoroutine(ScrollToTop_IE());
    }
    /// <summary>
    /// StopMovement cancels the ScrollRect's inertia so it does not fight the lerp. The container
    /// moves to zero over 0.3 seconds, then is set exactly to zero after the loop.
    /// </summary>
    IEnumerator ScrollToTop_IE()
    {
		transform.Find("Scroll View").GetComponent<ScrollRect>().StopMovement();
        float t = 0;
        float time = 0.3f;
        Vector2 from = container.anchoredPosition;

        while (t < time)
        {
            t += Time.deltaTime;
            container.anchoredPosition = Vector2.Lerp(from, Vector2.zero, t / time);
            yield return null;
        }
        container.anchoredPosition = Vector2.zero;
    }


    public void ReloadSongs()
    {
        BuidList(0); 
    }
	public void DisableFacebookButton(){
		Configuration.instance.showFacebookLogin = false;
		BuidListNew ();
	}

	/// <summary>
	/// Swaps the row for an opened-template row at the same local position, marks the song open,
	/// caches the new row and goes to gameplay. The position can still be read after Destroy
	/// because Unity destroys objects at the end of the frame.
	/// </summary>
	public void OpenSong(Transform source)
	{
		string songID = source.GetComponent<SongItem> ().songID;

		CoreData.SetOpenSong (songID, true);

		Destroy(source.gameObject);


		Vector3 pos = source.localPosition;
		GameObject newItem = Instantiate (openedItem); 
		newItem.GetComponent<SongItem>().SetSong(SONGTYPE.OPEN, RemoteFilesData.instance.songList[songID]);
		newItem.SetActive (true);
		newItem.transform.SetParent(openedItem.transform.parent, false);
		newItem.transform.localPosition = pos;
		items [songID] = newItem;

		//Select this level
		Util.GoToGamePlay (songID);
	}

	public void OpenSongByID(string songId)
	{
		// Does nothing if the id has no cached row or its row has been destroyed.
		if ( items.ContainsKey (songId) && items [songId] != null) {
			OpenSong( items [songId].transform );
			Util.GoToGamePlay (songId);
		}
	}

	/// <summary>
	/// Type 1 opens the file selector and type 2 shows a reward video. Any other type opens the
	/// selector only if diamonds cover the price, otherwise it shows the shortfall, e.g. price 50
	/// with 30 diamonds gives ShowNeedMore(20). No diamonds are deducted here.
	/// </summary>
	public void UploadButton_Click(int type){
		buttonType = type;
		SoundManager.instance.PlayGameButton ();
		if (type == 1) {
			PrepareShowFileSelector();
		}
		//Via video
		else if (type == 2) {
			AdsManager.instance.ShowRewardAds (VIDEOREWARD.UPLOADSONG,null);
		}
		//Via xu
		else if (CoreData.instance.GetDiamonds () >= RemoteCfg.GetInt (RemoteCfg.Key.Price_Upload_Song)) {
			PrepareShowFileSelector();
		} else {
			Util.ShowNeedMore (RemoteCfg.GetInt (RemoteCfg.Key.Price_Upload_Song) - CoreData.instance.GetDiamonds ());
		}
	}

	public void PrepareShowFileSelector(float waitTime = 0){
		StartCoroutine (ShowFileSelector (waitTime));
	}

	/// <summary>
	/// Opens only when no FileSelector is registered, and registers the new one at once so repeated
	/// clicks do not stack popups. After waitTime, Android asks for storage permission if needed:
	/// the popup is shown when permission is granted and destroyed when denied. Other platforms
	/// show the popup directly. The null checks cover a popup destroyed during the wait.
	/// </summary>
	IEnumerator ShowFileSelector(float waitTime){
		if (FileSelector.instance == null) {
			var popup = Util.ShowPopUp ("FileSelector");
			if (popup != null) {
				FileSelector.instance = popup.GetComponent<FileSelector> ();
				yield return new WaitForSeconds (waitTime);
				// For android 6, we need get permission
				if (Application.platform == RuntimePlatform.Android) {
					if (!AndroidPermissionsManager.IsPermissionGranted (STORAGE_PERMISSION)) {
						string[] permissionsToRequest = { STORAGE_PERMISSION };

						AndroidPermissionsManager.RequestPermission(permissionsToRequest, new AndroidPermissionCallback(
							(grantedPermission) => { //Callback for Granted permissions
								if (popup != null) {
									popup.SetActive (true);
								}
							},
							(deniedPermission) => { // Callback for denied permissions
								if (popup != null) {
									Destroy(popup);
								}
							}
						));
					} else {
						if (popup != null) {
							popup.SetActive (true);
						}
					}
				} else {
					if (popup != null) {
						popup.SetActive (true);
					}
				}
			}
		}
	}
}
