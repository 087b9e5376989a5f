/*
 * Ends the game when something enters this trigger, but only while a game runs, no level switch is
 * underway and the player has control. The death sound plays before the stop; the subscriber
 * handlers do nothing.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour, GameSubscriber
{
	void Start () {
        GameController.c.addSubcriber(this);
	}
	
    public void gameOver()
    {
        
    }

    public void gamePrepare()
    {
        
    }

    public void gameStart()
    {
        
    }

    public void gameContinue()
    {
        
    }

    public void offGame()
    {
        
    }

    public void onGame()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (GameController.c.game && !GameController.c.isSwitchingLevel && GameController.c.isCanControl)
        {
			SoundManager.instance.PlayDie ();
            GameController.c.GameStop();
        }
    }
}
