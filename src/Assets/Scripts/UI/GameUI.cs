/*
 * Pre-start screen. When it is enabled, both hand particle effects start after a 0.1-second wait
 * and the analytics location is set to the prepare stage. The first pointer press starts the game
 * if it is not already running. On disable, the effects stop and the location switches to play
 * game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameUI : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public HandEffect handEffect;
    private void OnEnable()
    {
        StartCoroutine(DelayPlay());
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.PREPARE_GAME, false);
    }

    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(0.1f);
        handEffect.left.Play();
        handEffect.right.Play();

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Pressing again while the game is running does nothing, so GameStart is called only once
        // per run.
        if (!GameController.c.game)
        {
            GameController.c.GameStart();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        
    }

    private void OnDisable()
    {
        handEffect.left.Stop();
        handEffect.right.Stop();
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.PLAY_GAME, false);
    }
}
