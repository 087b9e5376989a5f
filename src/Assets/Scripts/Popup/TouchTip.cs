/*
 * Fades the overlay, title and text from transparent to opaque over two seconds when enabled.
 * After three seconds it opens the game-over screen and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TouchTip : MonoBehaviour {
	public Image overlay;
	public Text title;
	public Text text;

	void OnEnable() {
		overlay.canvasRenderer.SetAlpha(0.0f);
		title.canvasRenderer.SetAlpha(0.0f);
		text.canvasRenderer.SetAlpha(0.0f);
		overlay.CrossFadeAlpha(1.0f, 2.0f, false);
		title.CrossFadeAlpha(1.0f, 2.0f, false);
		text.CrossFadeAlpha(1.0f, 2.0f, false);
		StartCoroutine(FadeCompleted());
	}

	private IEnumerator FadeCompleted() {
		yield return new WaitForSeconds(3.0f);
		UIController.ui.gameover.SetActive(true);
		Destroy(gameObject);
	}
}
