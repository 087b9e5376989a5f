/*
 * Base behaviour for popups: enabling one slides its window in, and Close slides it out before
 * destroying or deactivating it. The child named "Window" is animated when present, otherwise the
 * popup itself. Only Move_Scale_All moves anything; other modes just wait 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour {

	public PopUpAnimate animate;
	public Image bg;
	public bool destroyOnClose;
	private float moveY = 820f;
	
	void OnEnable() {
		StartCoroutine(ShowPopup());
	}

	private IEnumerator ShowPopup() {
		Transform window = transform.Find("Window");
		if(animate == PopUpAnimate.Move_Scale_All) {
			if(window!=null) {
				Vector3 p = window.transform.localPosition;
				// Starts 820 units above its rest position and eases down to local y 0 over 0.3
				// seconds.
				p.y = moveY;
				window.transform.localPosition = p;
				iTween.MoveTo(window.gameObject, iTween.Hash("y",0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
			}
			else {
				Vector3 p = gameObject.transform.localPosition;
				p.y = moveY;
				gameObject.transform.localPosition = p;
				iTween.MoveTo(gameObject, iTween.Hash("y",0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
			}
		}
		else {
			yield return new WaitForSeconds(0.3f);
		}
		yield return null;
	}

	public void Close() {
		SoundManager.instance.PlayGameButton();
		// HidePopup runs as a coroutine, so Close returns before the popup is gone.
		StartCoroutine(HidePopup());
		AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.POPUP_CLOSE, true);
	}

	public IEnumerator HidePopup() {
		Transform window = transform.Find("Window");
		if(animate == PopUpAnimate.Move_Scale_All) {
			if(window!=null) {
				iTween.MoveTo(window.gameObject, iTween.Hash("y",moveY, "time", 0.3f, "delay", 0f, "easetype", "easeInExpo", "islocal", true));
				yield return new WaitForSeconds(0.3f);
			}
			else {
				iTween.MoveTo(gameObject, iTween.Hash("y",moveY, "time", 0.3f, "delay", 0f, "easetype", "easeInExpo", "islocal", true));
				yield return new WaitForSeconds(0.3f);
			}
		}
		else {
			if(window!=null) {
				window.gameObject.SetActive(false);
			}
			yield return new WaitForSeconds(0.3f);
		}
		// Reached after the 0.3 second wait, so the exit tween finishes before the object is
		// removed.
		if(destroyOnClose == true) {
			Destroy(gameObject);
		}
		else {
			gameObject.SetActive(false);
		}
	}
}
