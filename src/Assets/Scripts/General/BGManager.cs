using System.Collections;
using UnityEngine;

public class BGManager : MonoBehaviour
{
	public static BGManager instance;

	public Renderer[] renderers = new Renderer[0]; // background pieces tinted with the skin's colour
	public Color[] skinColors = new Color[0];
	public ParticleSystem crowd;

	private Color currentColor = Color.white;
	private Coroutine skinCoroutine;

	void Awake()
	{
		instance = this;
	}

	public void UpdateSkin(int skin, float time)
	{
		if (skinColors.Length == 0)
			return;
		Color target = skinColors[skin % skinColors.Length];
		if (skinCoroutine != null)
			StopCoroutine(skinCoroutine);
		if (time > 0f && gameObject.activeInHierarchy)
			skinCoroutine = StartCoroutine(ChangeSkin(target, time));
		else
			SetColor(target);
	}

	IEnumerator ChangeSkin(Color target, float time)
	{
		Color from = currentColor;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			SetColor(Color.Lerp(from, target, t / time));
			yield return null;
		}
		SetColor(target);
	}

	void SetColor(Color color)
	{
		currentColor = color;
		foreach (Renderer r in renderers)
		{
			foreach (Material m in r.materials)
				m.color = color;
		}
	}

	public void CrowdEffect()
	{
		if (crowd != null && !crowd.isPlaying)
			crowd.Play();
	}

	public void StopCrowdEffect()
	{
		if (crowd != null)
			crowd.Stop();
	}
}
