/*
 * Ball selection screen. Awake caches each child of ballContainer as a ball slot, indexed by child
 * order. OnEnable shows each slot as open and possibly selected, or as locked with either a video
 * option (indices in videoItems) or a diamond price read from remote config. Click selects an open
 * ball, starts gameplay when the already selected ball is tapped again, or begins unlocking a
 * locked ball. selectedid is shared by all these methods to know which slot to act on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BallList : MonoBehaviour
{
    /// <summary>
    /// Balls at indices 6 and 7 are offered through a reward video instead of a diamond price.
    /// </summary>
    public static List<int> videoItems = new List<int>() { 6, 7 };
    public GameObject[] balls;
    public GameObject ballContainer;
    public Text priceText;
    public static BallList instance;
    int selectedid;
    private void Awake()
    {
        instance = this;
        balls = new GameObject[ballContainer.transform.childCount];
        for (int i = 0; i < ballContainer.transform.childCount; i++)
        {
            balls[i] = ballContainer.transform.GetChild(i).gameObject;
        }
        
    }
    private void OnEnable()
    {
        selectedid = CoreData.GetSelectedBall();
        for (int i = 0; i < balls.Length; i++)
        {
            if (CoreData.IsOpenBall(i))
            {
                balls[i].transform.Find("Normal").gameObject.SetActive(true);
                balls[i].transform.Find("Lock").gameObject.SetActive(false);
                if (selectedid == i)
                {
                    balls[i].transform.Find("Select").gameObject.SetActive(true);
                }
                
            }
            else
            {
                balls[i].transform.Find("Lock").gameObject.SetActive(true);
                balls[i].transform.Find("Normal").gameObject.SetActive(false);

                if (videoItems.Contains(i))
                {
                    balls[i].transform.Find("Lock/Video").gameObject.SetActive(true);
                    balls[i].transform.Find("Lock/Purchase").gameObject.SetActive(false);
                }
                else
                {
                    balls[i].transform.Find("Lock/Purchase").gameObject.SetActive(true);
                    balls[i].transform.Find("Lock/Video").gameObject.SetActive(false);
                    balls[i].transform.Find("Lock/Purchase/Text").GetComponent<Text>().text = RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball).ToString();
                }
            }
        }
    }

    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        gameObject.SetActive(false);
        HomeManager.instance.ShowHome();
    }

    public void Click(int id)
    {
        SoundManager.instance.PlaySelect();
        // The current highlight is cleared first. Every branch below either sets a new highlight
        // or, in PayDiamonds, restores the old one.
        balls[selectedid].transform.Find("Select").gameObject.SetActive(false);
        if (!CoreData.IsOpenBall(id))
        {
            // selectedid points at the locked ball so that UnlockBall acts on it once it is paid
            // for.
            selectedid = id;
            // Video or payment is chosen by which lock child OnEnable activated, not by checking
            // videoItems again.
            if (balls[id].transform.Find("Lock/Video").gameObject.activeSelf)
            {
                PlayVideo();
            }
            else
            {
                PayDiamonds();
            }
            
        }
        else
        {
            // Tapping the ball that is already selected starts gameplay, passing null to
            // GoToGamePlay.
            if (selectedid != id)
            {
                balls[id].transform.Find("Select").gameObject.SetActive(true);
                CoreData.SetSelectedBall(id);
            }
            else
            {
                Util.GoToGamePlay(null);
            }
            selectedid = id;
        }
    }

    public void UnlockBall()
    {
        balls[selectedid].transform.Find("Lock").gameObject.SetActive(false);
        balls[selectedid].transform.Find("Select").gameObject.SetActive(true);
        balls[selectedid].transform.Find("Normal").gameObject.SetActive(true);
        // The open flag is persisted before gameplay starts.
        CoreData.SetOpenBall(selectedid, true);
        Util.GoToGamePlay(null);
    }

    public void PayDiamonds()
    {
        // The price is read from remote config on each check and deducted as a negative amount
        // through TopBar.
        if (CoreData.instance.GetDiamonds() >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball))
        {
            TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball), Income_Type.NONE);
            UnlockBall();
        }
        else
        {
            // The shortfall is shown, for example price 200 with 150 owned gives 50. selectedid
            // then goes back to the stored ball, whose highlight Click had cleared.
            Util.ShowNeedMore(RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball) - CoreData.instance.GetDiamonds());
            selectedid = CoreData.GetSelectedBall();
            balls[selectedid].transform.Find("Select").gameObject.SetActive(true);
        }
    }

    public void PlayVideo()
    {
        SoundManager.instance.PlayGameButton();
        // The UNLOCKBALL reward type identifies this request to the ads manager.
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL, null, true);
    }
}
