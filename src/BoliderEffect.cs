/*
 * Keeps a particle system's emission rate in step with game speed. It caches the starting rate,
 * restores it when a game ends or is prepared, and scales it by the ball's time scale squared
 * during play.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoliderEffect : MonoBehaviour, GameSubscriber
{
    public ParticleSystem ps;
    public ParticleSystem.EmissionModule psEmi;
    private float rate;

    private void Start()
    {
        psEmi = ps.emission;
        GameController.c.addSubcriber(this);
        rate = psEmi.rateOverTime.constant;
    }

    public void gameOver()
    {
        psEmi.rateOverTime = rate;
    }

    public void gamePrepare()
    {
        psEmi.rateOverTime = rate;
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
        // For example, a rate of 10 at time scale 1.5 becomes 10 × 1.5 × 1.5 = 22.5.
        psEmi.rateOverTime = (rate * Ball.b.ph.timeScale) * (Ball.b.ph.timeScale);
    }
}
