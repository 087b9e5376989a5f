/*
 * Grows a shadow's scale from start to end over time seconds whenever ActiveAnim is called;
 * Prepare snaps it back to start.
 */
using UnityEngine;

public class HitShadowAnim : MonoBehaviour {

    /// <summary>
    /// Starting at 1, which is at least time, keeps Update idle until ActiveAnim.
    /// </summary>
    float t = 1f;

    float time = 0.1f;

    Vector3 start = new Vector3(.3f, .3f, 1);
    Vector3 end = new Vector3(.57f, .57f, 1);

    public void Prepare()
    {
        transform.localScale = start;
    }

    public void ActiveAnim()
    {
        t = 0f;
    }
	
	// Update is called once per frame
	void Update () {
        if (t < time)
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(start, end, t / time);
        }
	}
}
