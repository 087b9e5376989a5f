/*
 * Moves the camera rig toward the ball each frame while a controllable game runs, and puts the
 * glow effect on the ball during boost. Awake keeps the first instance in the static f and finds
 * the glow, camera and explosion children.
 */
using UnityEngine;

public class Follow : MonoBehaviour {
	public static Follow f;
	[HideInInspector]
	public SpriteRenderer glowEffect_0, glowEffect_1;
	[HideInInspector]
	public Camera mainCamera;
	[HideInInspector]
	public Transform explosionEffect;

	public RectTransform bgRectTransform;
	public RectTransform overlayRectTransform;

	Vector3 position;
	float deltaY,deltaZ;
	Vector3 glowEffectPos;

	void Awake () {
		if (f == null) {
			f = this;
		}
		glowEffect_0 = transform.Find ("GlowEffect").gameObject.GetComponent<SpriteRenderer> ();
		glowEffect_1 = glowEffect_0.transform.GetChild (0).gameObject.GetComponent<SpriteRenderer> ();
		mainCamera = transform.Find ("Main Camera").gameObject.GetComponent<Camera>();
		explosionEffect = transform.Find ("BoostExplosion");
	}

	void LateUpdate () {
		if (GameController.c.game && Ball.b.ph.allowForward && GameController.c.isCanControl && !GameController.c.isSwitchingLevel) {
			position = transform.position;

			// x closes a fixed fraction of the gap each frame, set by the remote follow speed.
			float delta_x = (Ball.b.transform.position.x - transform.position.x) * RemoteCfg.GetFloat(RemoteCfg.Key.CammeraFollowSpeed);
			position.x += delta_x;

			deltaY = Ball.b.transform.position.y - transform.position.y;
			deltaZ = Ball.b.transform.position.z - transform.position.z;

			// z closes bpm/2500 of the gap per frame; at 125 bpm that is 5 percent.
			position.z += (Spawner.s.bmp / 2500f) * deltaZ;

            if (GameController.c.isBoost)
            {
                deltaY *= 20f;
            }

			// Below this boundary the camera climbs by bpm/2500 of the height gap, with the gap
			// multiplied by 20 in boost. More than 2 above it, the camera sinks at twice the
			// excess per second. In between, y holds.
			float boundary = Ball.b.ph.cameraFollowPosition.y + RemoteCfg.GetFloat(RemoteCfg.Key.Block_Span)/2;
            if (boundary - transform.position.y > 0)
            {
                position.y += (Spawner.s.bmp / 2500f) * deltaY;
            }
            else if (transform.position.y - boundary > 2)
            {
                position.y -= (transform.position.y - boundary) * 2 * Time.deltaTime;
            }
			transform.position = position;
		}

		if (Ball.b && GameController.c && Ball.b.gameObject.activeSelf && GameController.c.isBoost) {
			glowEffectPos = Ball.b.transform.position;
            glowEffect_0.transform.SetPosition(glowEffectPos);
		}
	}
}
