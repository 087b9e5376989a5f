/*
 * Shows the diamond counter and the in-game score in the top bar. A diamond change is saved to
 * CoreData at once, while the text shows a plus or minus popup for 0.4 seconds and Update then
 * counts the number toward the new value. In level mode, score thresholds scaled by the bonus
 * decide when the score popup is big, when the point effect plays and when the emoji image cycles.
 * ScorePointPrepare must fill these thresholds before UpdateScore uses them. The bar also opens
 * the leaderboard, shop and free video popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour {
    public Text diamiondText, scoreText;
    public GameObject diamondContainer;
    public static TopBar instance;
    /// <summary>
    /// Amount still to be shown in the text; updateAmountFrame is the step per frame and updateSign
    /// the direction.
    /// </summary>
    int updateAmount;
	int updateAmountFrame;
	// For animation
	public Text diamondPlusText;
	public Animation diamondPlusAnim, scorePlusAnim;
	public Sprite[] emoList;
	public Image emoImage;
	public ParticleSystem emoAnim;
	int maxScore;
	int activeEmo;
	public GameObject overlayCanvas;
	public ParticleSystem effectPointScore; // present when the score step reaches scorePoints[500]
	public ParticleSystem effectFlyScore;
	int requireScore;
	int stepScore;
	int updateSign = 1; // use when reduce diamond

	Dictionary<int, int> scorePoints = new Dictionary<int, int>();

	string[] plushScoreName = { "PlusScore", "PlusScoreBig", "PlusScoreFly" };

    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	void Start () {
		diamiondText.text = CoreData.instance.GetDiamonds().ToString();
	}

	public void ScorePointPrepare(){
		// Integer division: a bonus of 25 gives a multiplier of 3 and thresholds of 300, 1500,
		// 3000 and 9000.
		int multifier = 1 + GameController.c.GetBonusScore() / 10;
		scorePoints [100] = 100 * multifier;
		scorePoints [500] = 500 * multifier;
		scorePoints [1000] = 1000 * multifier;
		scorePoints [3000] = 3000 * multifier;
	}

	// Update is called once per frame
	void Update () {
		// The last step shrinks to what is left so the text lands on the exact total. The text is
		// parsed back each frame, so it must hold a plain integer. Example: 10 left with step 4
		// shows 4, 4, then 2.
		if (updateAmount > 0) {
			if ((updateAmount - updateAmountFrame) > 0) {
				updateAmount = updateAmount - updateAmountFrame;
			} else {
				updateAmountFrame = updateAmount;
				updateAmount = 0;
			}
			diamiondText.text = (int.Parse (diamiondText.text) + updateSign * updateAmountFrame).ToString ();
		}
	}
		
	public void UpdateDiamond(int change, Income_Type type = Income_Type.NONE)
	{
		if (type != Income_Type.NONE) {
			AnalyticHelper.Currency_Income (type, change);

		}
		if (change > 0)
		{
			if (change >= 5)
			{
				SoundManager.instance.PlayCoins();
			}
		} else
		{
			SoundManager.instance.PlayBuy();
		}
		StartCoroutine(PlayTextEffect(change));
		CoreData.instance.IncreaseDiamonds(change);
	}
	/// <summary>
	/// After the popup, any amount still counting is folded into this change and the sign comes
	/// from the combined total. Example: 30 still counting up plus -50 gives -20, sign -1, and 20
	/// to count. The step is deltaTime times the amount, truncated, then times 4 with a minimum of
	/// 1, e.g. 600 at 0.02 seconds gives 48.
	/// </summary>
	IEnumerator PlayTextEffect(int amount)
	{
		string updateString;
		if (amount > 0)
		{
			updateString = "+" + amount.ToString();
		}
		else
		{
			updateString = "-" + Mathf.Abs(amount).ToString();
		}

		diamondPlusText.text = updateString;

		if (diamondPlusText.transform.gameObject.activeSelf)
		{
			diamondPlusAnim.Play();
		}
		else
		{
			diamondPlusAnim.Play();
			diamondPlusText.transform.gameObject.SetActive(true);
		}
		yield return new WaitForSeconds(0.4f);

		diamondPlusText.transform.gameObject.SetActive(false);
		amount += updateSign * updateAmount; // the change still counting joins this one
		updateAmount = 0;
		if (amount < 0)
		{
			updateSign = -1;
		}
		else
		{
			updateSign = 1;
		}
		updateAmount += updateSign * amount;
        updateAmountFrame = (int)(Time.deltaTime * updateAmount) * 4;
        if (updateAmountFrame == 0)
        {
            updateAmountFrame = 1;
        }
    }

	/// <summary>
	/// Below the scaled 1000 the step is 100, below the scaled 3000 it is 500, and above that it is
	/// 1000. requireScore is reset only when the band changes. Example: with multiplier 1 and score
	/// 1200, the step is 500 and the next target is 1000.
	/// </summary>
	void SetStepScore(){
		if (GameController.c.GetScore () < scorePoints [1000]) {
			if (stepScore != scorePoints [100]) {
				requireScore = scorePoints [100];
			}
			stepScore = scorePoints [100];
		} else if (GameController.c.GetScore () < scorePoints [3000]) {
			if (stepScore != scorePoints [500]) {
				requireScore = scorePoints [1000];
			}
			stepScore = scorePoints [500];
		} else {
			if (stepScore != scorePoints [1000]) {
				requireScore = scorePoints[3000];
			}
			stepScore = scorePoints [1000];
		}
	}

    public void UpdateScore(int score)
    {
		scoreText.text = Util.KiloFormat(score);
		if (score > 0 && emoImage != null && RemoteCfg.GetBool(RemoteCfg.Key.Level_Enable)) {
			SetStepScore ();
			// Reaching the target advances it by one step and plays the big popup. Steps of 500 or
			// more also play the point effect, and steps of 1000 also show the next emoji in a
			// cycle.
			if (score >= requireScore) {
				if (stepScore >= scorePoints [500]) {
					effectPointScore.Play ();
				}
				if (stepScore >= scorePoints [1000]) {
					emoImage.gameObject.SetActive (true);
					emoAnim.Play ();
					emoImage.sprite = emoList [activeEmo];
					if (activeEmo < emoList.Length - 1) {
						activeEmo++;
					} else {
						activeEmo = 0;
					}
				}
				requireScore += stepScore;
				scorePlusAnim.Play (plushScoreName [1]);
			} else {
				scorePlusAnim.Play (plushScoreName [0]);
			}
		}
	}

    public void ToggleDiamond(bool enable)
    {
        diamondContainer.SetActive(enable);
    }
	public void ShowLeaderBoard(){
		SoundManager.instance.PlayGameButton();
			int totalScore = CoreData.GetBestScore("Total");
		// If the stored total is zero and levels are off, the total is rebuilt from each song's
		// best score and saved back.
		if (totalScore == 0 && !RemoteCfg.GetBool (RemoteCfg.Key.Level_Enable)) {
			// Score total from songs
			foreach (string path in RemoteFilesData.instance.songList.Keys) {
				totalScore += CoreData.GetBestScore (path);
			}
			CoreData.SetBestScore (totalScore, "Total");
		}
		// Only one leaderboard popup opens at a time.
		if(BoardManager.instance == null){
			AnalyticHelper.button_click (FIRE_EVENT.Button_LeaderBoardHome);
			GameObject popup = Util.ShowPopUp("LeaderBoard");
			if (popup != null) {
				popup.GetComponent<BoardManager>().SetupBoard("Total", totalScore);
			}
		}
	}
    public void ToggleScore(bool enable)
    {
        scoreText.transform.parent.gameObject.SetActive(enable);
        diamondContainer.SetActive(false);
    }

	public void GamePrepare(){
        // Zeroing stepScore makes SetStepScore set a fresh target on the first positive score.
        stepScore = 0;
		ToggleScore (true);
		scoreText.text = Util.KiloFormat(GameController.c.GetScore());
		if (emoImage != null) {
			
			activeEmo = 0;
			maxScore = 0;
			emoImage.sprite = emoList [activeEmo];
			emoImage.gameObject.SetActive (false);
		}
	}

	public void ShowShop()
	{
		if(Shop.instance == null){
			SoundManager.instance.PlayGameButton();
			Util.ShowPopUp("Shop");
			AnalyticHelper.button_click (FIRE_EVENT.Button_Shop);
		}
	}
		
	public void ShowFreeVideo ()
	{	
			SoundManager.instance.PlayGameButton ();
			AnalyticHelper.button_click (FIRE_EVENT.Button_FreeVideo);
			FreeVideo.ShowPopUp (); // reward diamond from video
	}
}
