using UnityEngine;

public class Shake : MonoBehaviour {
	public float speed = 1f;
	public float amount = 1f;

	Vector3 startingPos = Vector3.zero;

	// Use this for initialization
	void Awake () {
		// Only x and y are captured, once, so later moves of the object on those axes are
		// overwritten every frame.
		startingPos.x = transform.localPosition.x;
		startingPos.y = transform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update () {
		// Both axes use the same sine, so the object swings along a diagonal with amplitude amount
		// and period 2π/speed seconds.
		transform.localPosition = Util.SetPositionXY(transform.localPosition, startingPos.x + Mathf.Sin(Time.time * speed) * amount, startingPos.y + Mathf.Sin(Time.time * speed) * amount);
	}
}
