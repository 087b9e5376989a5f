/*
 * Handles objects reaching this trigger. Trees jump 120 units forward, score effects switch off,
 * and boost road pieces move ahead in a zigzag while boosting. Blocks are reported to the spawner
 * by their parent's name unless both boost flags are set.
 */
using UnityEngine;

public class Colletor : MonoBehaviour {

    /// <summary>
    /// Boostroad Internal Variable
    /// </summary>
	public static float boost_positionX;
	public static int boost_sign = 1;

	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag ("Tree")) {
			col.gameObject.transform.position += Vector3.forward * 120f;
		} else 	if (col.CompareTag ("ScoreEffect")) {
			col.gameObject.SetActive (false);
		} else if(col.CompareTag("BoostRoad") && Ball.b.ph.boosting)
		{
			// The zigzag x steps 0.7 per piece and reverses once it passes 7 either way. The piece
			// is lifted by 15 times the road's child count, above the other pieces.
			if (System.Math.Abs (boost_positionX) > 7f) {
				boost_sign *= -1;
			}

			boost_positionX += 0.7f * boost_sign;
			col.gameObject.transform.position = Util.SetPositionXY (col.gameObject.transform.position, boost_positionX + Spawner.s.axisX, col.gameObject.transform.position.y + 15 * Ball.b.ph.boostRoad.transform.childCount);
			col.GetComponent<Diamond>().Show();
		}

		if(col.CompareTag ("Block")){
			if (!Ball.b.ph.boosting || !GameController.c.isBoost) {
				Spawner.s.HitByColector (col.transform.parent.gameObject.name);
			}
		}
	}
}
