/*
 * Shows the hand particle on one side at a time, based on horizontal movement. Each frame while
 * left is playing, moving right emits only from right at 1.8 per second; otherwise only left
 * emits.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandEffect : MonoBehaviour
{
    public ParticleSystem left;
    public ParticleSystem right;
    ParticleSystem.EmissionModule leftEmi;
    ParticleSystem.EmissionModule rightEmi;
    float lastX;

    private void Start()
    {
        // EmissionModule acts as a handle to its particle system, so setting rateOverTime on these
        // cached copies changes the systems themselves.
        leftEmi = left.emission;
        rightEmi = right.emission;
    }
    void Update()
    {
        if (left.isPlaying)
        { 
            // No movement counts as moving left, so the left particle emits while still.
            if (transform.position.x - lastX > 0)
            {
                leftEmi.rateOverTime = 0;
                rightEmi.rateOverTime = 1.8f;
            }
            else
            {
                leftEmi.rateOverTime = 1.8f;
                rightEmi.rateOverTime = 0;
            }
            // lastX is only updated while the effect plays, so the first frame after a restart
            // compares against the old position.
            lastX = transform.position.x;
        }
    }
}
