/*
 * Handles the game-screen UI: it subscribes to GameController in Start, toggles the in-game UI and
 * drives a full-screen flash image. The flash fades in on prepare and continue, grows brighter
 * with more perfects and fades out on game over. Each onGame call rotates it by the ball's
 * horizontal offset. Awake adds the continue UI under this transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour, GameSubscriber
{

    public static UIController ui;
    public GameObject gameui;
    public GameObject gameover;
    public GameObject continueui;
	public LevelUI levelUI;
    public Image flash;

    void Awake()
    {
        ui = this;
        continueui = Instantiate(Util.GetContinueUI(), transform);
    }
    // Use this for initialization
    void Start()
    {
        GameController.c.addSubcriber(this);
    }

    public void FadeInFash(int perfectCount = 0)
    {
        if (flash != null)
        {
			// While an UnlockNewSong instance exists, the flash is kept invisible.
			if (UnlockNewSong.instance != null) {
				flash.canvasRenderer.SetAlpha (0);
			} else {
				
				// Example: perfectCount 3 targets alpha 0.51 over 0.3 seconds, ignoring time
				// scale.
				flash.CrossFadeAlpha (0.3f + perfectCount * 0.07f, 0.3f, true);
			}
			
        }
    }
    public void gamePrepare()
    {
        gameui.SetActive(true);
        if (flash != null)
        {
            // The alpha is zeroed first so the fade starts from transparent.
            flash.canvasRenderer.SetAlpha(0);
            FadeInFash();
            flash.transform.eulerAngles = Vector3.zero;
        }

		if(levelUI != null){
			levelUI.gamePrepare ();
		}
    }

    public void gameOver()
    {
        if (flash != null)
        {
            flash.CrossFadeAlpha(0, 0.5f, true);
        }
    }
    public void gameStart()
    {
        gameui.SetActive(false);
    }
    public void gameContinue()
    {
        gameui.SetActive(true);
        if (flash != null)
        {
            FadeInFash();
            flash.transform.eulerAngles = Vector3.zero;
        }
    }
    public void offGame()
    {
    }
    public void onGame()
    {
        if (flash != null)
        {
            // The z rotation in degrees equals the world x distance between the ball and the
            // flash's screen position mapped to world space.
            flash.transform.eulerAngles = Vector3.forward * (Ball.b.transform.position.x - Camera.main.ScreenToWorldPoint(flash.transform.position).x);
        }
    }
}
