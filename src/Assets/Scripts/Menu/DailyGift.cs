/*
 * Daily gift popup for a cycle of maxDays rewards, with one claim per calendar day. GetActiveDay
 * compares the claim date and day number stored through Configuration with today. It returns the
 * claimable day, or -1 when today is already claimed, and restarts the cycle after a missed day or
 * the last day. Prepare marks the days, Claim pays diamonds or on the last day unlocks a random
 * ball and then stores the claim, and Update shows a countdown to midnight while nothing is
 * claimable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyGift : PopupUI
{
    public static DailyGift instance;

    public Image[] days;
    public Sprite receivedSprite;
    public GameObject diamonEffect;
    public GameObject claimBtn;
    public GameObject ballPreview;
    public Text countDownText;
    /// <summary>
    /// Index of today's claimable day, or -1 when nothing can be claimed. Claim sets it back to -1.
    /// </summary>
    private int activedDay = -1;

    private static int maxDays = 3;

    void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.DAILY_GIFT, true);
    }

    void Start()
    {
        Prepare();
    }

    void Update()
    {
        // Counts down to local midnight; for example, at 21:15:30 it shows 02 : 44 : 29.
        if (activedDay == -1)
        {
            countDownText.text = string.Format("{0:00}", 23 - System.DateTime.Now.Hour) + " : " + string.Format("{0:00}", 59 - System.DateTime.Now.Minute) + " : " + string.Format("{0:00}", 59 - System.DateTime.Now.Second);
        }
    }

    private void Prepare()
    {
        activedDay = GetActiveDay();

        // Index of the last claimed day. At the start of a new cycle (active day 0), no day is
        // shown as received.
        int receivedDay = Configuration.GetDailyGiftNumber();
        if (activedDay == 0) // new activated
        {
            receivedDay = -1;
        }
        if (activedDay == -1) // already claimed, no more active
        {
            claimBtn.SetActive(false);
        }
        else // active day
        {
            ActivatedDay(activedDay);
            claimBtn.SetActive(true);
        }
        // Marks days 0 through the last claimed one; for example, last claimed 1 with active day 2
        // marks days 0 and 1.
        for (int i = 0; i <= receivedDay; i++)
        {
            ReceivedDay(i);
        }
    }

    public static int GetActiveDay()
    {
        int aDay = -1;
        System.DateTime claimedDate = System.DateTime.Parse(Configuration.GetDailyGiftDate());

        // Whole days from the claim's midnight to now. A claim yesterday at 23:00 checked today at
        // 08:00 spans 32 hours, which gives 1.
        TimeSpan timeSpan = System.DateTime.Now - claimedDate.Date;
        int totalDays = (int)timeSpan.TotalDays;

        if (claimedDate > System.DateTime.Now) // time cheat
        {
            claimedDate = System.DateTime.Now;
            totalDays = 0;
        }

        // Zero days means today is already claimed, so aDay stays -1.
        if (totalDays <= 1)
        {
            if (totalDays == 1) // new activated
            {
                // Next day in the cycle. A stored -2 after a reset gives -1, which is clamped to
                // 0.
                int nextDay = Configuration.GetDailyGiftNumber() + 1;
                if (nextDay > maxDays - 1)
                {
                    nextDay = maxDays; // past the last day: the cycle restarts below
                }
                if (nextDay < 0)
                {
                    nextDay = 0;
                }
                if (nextDay < maxDays)
                {
                    aDay = nextDay;
                }
                else
                {
                    // Stores -2 with yesterday's date so later calls also see one elapsed day and
                    // keep day 0 claimable until it is claimed.
                    Configuration.SetDailyGift(-2, System.DateTime.Now.AddDays(-1).ToString());
                    aDay = 0;
                }
            }
        }
        else // over 2 days, not active daily gift
        {
            // The same reset applies after a missed day, restarting the cycle at day 0.
            Configuration.SetDailyGift(-2, System.DateTime.Now.AddDays(-1).ToString());
            aDay = 0;
        }

        return aDay;
    }

    public void Claim()
    {
        diamonEffect.SetActive(false);
        if (activedDay >= 0)
        {
            int diamon = 0;
            // Days before the last pay the diamond count written in their slot's text, found
            // through a child path that depends on the art style.
            if (activedDay != maxDays - 1) // normal day
            {
                ReceivedDay(activedDay, true);
                if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
                {
                    GameObject diamond = days[activedDay].transform.Find("diamond").gameObject;
                    diamon = int.Parse(diamond.GetComponent<Text>().text);
                }
                else
                {
                    GameObject diamond = days[activedDay].transform.Find("Icon/diamond").gameObject;
                    diamon = int.Parse(diamond.GetComponent<Text>().text);
                }
                TopBar.instance.UpdateDiamond(diamon, Income_Type.DAILY_GIFT);
            }
            else // last day, gift item
            {
                List<int> ballLock = new List<int>();
                // Index 0 is skipped; every still-locked index from 1 up to the gradient count is
                // a candidate.
                for (int i = 1; i < CoreData.instance.ballGradient.Length; i++)
                {
                    if (!CoreData.IsOpenBall(i)) // get not added ball
                    {
                        ballLock.Add(i);
                    }
                }
                if (ballLock.Count == 0) // unable to get more ball
                {
                    // With every ball already open, the last day pays 150 diamonds instead.
                    diamon = 150;
                    TopBar.instance.UpdateDiamond(diamon, Income_Type.DAILY_GIFT);
                }
                else
                {
                    int ballID = ballLock[UnityEngine.Random.Range(0, ballLock.Count)];
                    // Add new Ball
                    GameObject ballObj = HomeManager.instance.ballList.ballContainer.transform.GetChild(ballID).transform.GetChild(0).gameObject;
                    // The preview sits in the last day's slot and copies the sprite of the chosen
                    // ball from the home screen's ball list.
                    GameObject newBall = Instantiate(ballPreview);
                    newBall.transform.SetParent(days[maxDays - 1].transform, false);
                    CoreData.SetOpenBall(ballID, true);
                    newBall.GetComponent<Image>().sprite = ballObj.GetComponent<Image>().sprite;
                    newBall.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                    days[maxDays - 1].transform.Find("Image").gameObject.SetActive(false);
                    diamonEffect.SetActive(true);
                }
            }
            // Stores the claimed day and the current time, which GetActiveDay reads next time.
            Configuration.SetDailyGift(activedDay, System.DateTime.Now.ToString());
            SoundManager.instance.PlayGameButton();
            claimBtn.SetActive(false);

            // The countdown only appears with the new art on screens taller than 1.6 times their
            // width; for example, 1920 by 1080 gives 1.78.
            if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt)
                && (float)Screen.height / (float)Screen.width > 1.6f)
            {
                countDownText.transform.parent.gameObject.SetActive(true);
            }
            // Resetting to -1 stops a second payout and lets Update start the countdown.
            activedDay = -1;
        }
    }

    public void ActivatedDay(int day)
    {
        // Moves the diamond effect into the active day's slot.
        diamonEffect.transform.SetParent(days[day].transform, false);
        diamonEffect.SetActive(true);

        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
        {
            days[day].transform.Find("inactive").gameObject.SetActive(false);
        }
    }

    public void ReceivedDay(int day, bool isClaim = false)
    {
        // Day indices beyond the days array are ignored.
        if (days.Length > day)
        {
            if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NewArt))
            {
                days[day].transform.Find("received").gameObject.SetActive(true);
                days[day].transform.Find("inactive").gameObject.SetActive(false);
            }
            else
            {
                days[day].transform.Find("Icon").GetComponent<Image>().sprite = receivedSprite;
            }
        }
    }
}
