/*
 * Plays the attached particle system when Init is called, then returns this object through Recycle
 * once the system's main duration has elapsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoostGemEffect : MonoBehaviour {

    ParticleSystem particle;

	public void Init () {
        particle = gameObject.GetComponent<ParticleSystem>();
        particle.Play();
        StartCoroutine(Destroy(particle.main.duration));
	}

    IEnumerator Destroy(float delay) {
        yield return new WaitForSeconds(delay);
        this.Recycle();
    }
}
