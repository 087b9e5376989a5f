/*
 * Free-gift popup listing rewarded-video offers: one diamond row, a row for each video-unlock ball
 * not yet open, and a row for each song whose type resolves to VIDEO. Each row is given its
 * position in buttonList, Button_Click stores that index in currentIndex before an ad plays, and
 * CompletedVideoAds later uses it to hand the reward to the same row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeVideo : PopupUI
{
	public Sprite ballSprite;
	public Sprite diamondSprite;
	public Sprite themeSprite;
	public Sprite musicSprite;
	public GameObject button;

	List<GameObject> buttonList;
	public static FreeVideo instance;
	float positionY;
	public RectTransform container;
	public int currentIndex = -1;
	void Awake()
	{
		instance = this;
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.FREE_GIFT);
    }
	
	void Start ()
	{
		Util.UpdateBannerContent(transform);
		buttonList = new List<GameObject>();
		BuildList();
		// The content height is set once after building, covering all rows plus 300 units of
		// slack.
		container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 300);
	}

	public void BuildList()
	{
		positionY = 0;
		AddButton(FREEVIDEO_TYPE.DIAMOND, diamondSprite, null, 0);
		foreach(var id in BallList.videoItems)
		{
			if(CoreData.IsOpenBall(id))
				continue;
			AddButton(FREEVIDEO_TYPE.BALL, ballSprite, null, id);
		}
		foreach(var item in RemoteFilesData.instance.songList.Values)
		{
			SONGTYPE type = CoreData.GetSongType(item.path, item.type);
			if (type != SONGTYPE.VIDEO)
				continue;
			AddButton(FREEVIDEO_TYPE.SONG, musicSprite, item.path, 0);	
		}
	}
	void AddButton(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt)
	{

		GameObject newButton = Instantiate(button);
		newButton.SetActive(true);
		newButton.GetComponent<FreeVideoItem>().SetValues(type, bg, idString, idInt, buttonList.Count);
		newButton.transform.SetParent(button.transform.parent, false);
		StartCoroutine(DelayUpdate(newButton, Vector3.down * positionY));
		buttonList.Add(newButton);
		positionY += SongList.itemHeight_inner;
	}
	IEnumerator DelayUpdate(GameObject item, Vector3 localPosition)
	{
		yield return null;
		item.transform.localPosition += localPosition;
	}
	/// <summary>
	/// Opens the popup only while no instance exists, so repeated calls cannot stack copies.
	/// </summary>
	public static void ShowPopUp()
	{
		if (instance == null)
		{
			SoundManager.instance.PlayGameButton();
			Util.ShowPopUp("FreeVideo");
		}
    }

	/// <summary>
	/// A reward arriving with no row chosen, an out-of-range index or a destroyed row is dropped.
	/// </summary>
	public void CompletedVideoAds()
	{
		if (currentIndex >= 0 && buttonList.Count > currentIndex && buttonList[currentIndex] != null)
		{
            buttonList[currentIndex].GetComponent<FreeVideoItem>().Completed();
		}
    }
    /// <summary>
    /// Marks the free gifts as closed before closing, which later clicks read to choose their
    /// analytics event.
    /// </summary>
    public void Close()
    {
        Configuration.instance.showFreeGifts = Configuration.FreeGifts.CLOSE;
        base.Close();
    }
}
