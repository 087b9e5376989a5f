/*
 * A collectible. When the object named Ball touches it while its model is visible, Eat adds one,
 * or two for x2 diamonds, to the top bar and the controller's count and plays the burst. Boost
 * diamonds only hide their model and highlight, so the object stays in place; others deactivate
 * entirely a second after the burst.
 */
using System.Collections;
using UnityEngine;

public class Diamond : MonoBehaviour
{
    public ParticleSystem effect;
    public GameObject model;
    public GameObject highlight;
    public bool x2;
    public bool isBoostDiamond;

    public void Hide()
    {
        if (isBoostDiamond)
        {
            model.SetActive(false);
            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

	public void Show()
	{
        model.SetActive(true);
        if(highlight != null)
        {
            highlight.SetActive(true);
        }
        gameObject.SetActive(true);
	}

	void OnTriggerEnter (Collider other)
	{
		// Checking model.activeSelf stops a hidden boost diamond, whose object stays active, from
		// being eaten again.
		if(other.gameObject.name == "Ball" && model.activeSelf)
		{
			Eat ();
		}
	}

    private void Eat()
    {
        var count = 1;
        if (x2)
            count *= 2;

        TopBar.instance.UpdateDiamond(count, Income_Type.NONE);
        GameController.c.diamond += count;
        SoundManager.instance.PlayDiamond();
        StartCoroutine(BrustEffect());
	}

    private IEnumerator BrustEffect()
    {
        model.SetActive(false);
        if (highlight != null)
        {
            highlight.SetActive(false);
        }
        // Reparents the effect to this diamond while keeping its local offsets, so it plays at the
        // diamond.
        effect.transform.SetParent(transform, false);
        effect.Play();
        if (!isBoostDiamond)
        {
            yield return new WaitForSeconds(1f);
            Hide();
        }
        yield break;
    }
}
