/*
 * Handles the player ball's collisions with blocks. During a game, a falling ball that enters a
 * block trigger either starts a boost or jumps. On a jump it snaps onto the block, updates the
 * perfect-hit streak and bonus score, shows a pooled floating score text and reports the hit to
 * the spawner. Outside a game it only bounces and reports the hit. Awake publishes the instance
 * through the static field, picks the ball material from the current song's theme, builds the text
 * pool and deactivates the object, so it must be activated elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{

	public Physics2 ph;
	/// <summary>
	/// Set in Awake to the instance whose Awake ran last.
	/// </summary>
	public static Ball b = null;

	/// <summary>
	/// Vertical offset added to a block's y when the ball is snapped onto it after a jump; never
	/// assigned in this class.
	/// </summary>
	public static float ballPFix;

	public TextMesh scoreEffect;
	[HideInInspector]
	public List<TextMesh> scoreEffectList;

	/// <summary>
	/// Whether the current landing counts as a combo; set by a perfect hit, or by a Combo trigger
	/// when perfect mode is off, and cleared after every successful block landing.
	/// </summary>
	bool isTouchCombo;

	Vector3 originalHitScale;

	public List<BackgroundLine> listLine;
	public List<BackgroundBoost> listBoostLine;

	public SpriteRenderer hexagon;

	public GameObject ballBody; //if ignore tap then this for skin

	public ParticleSystem playerFlyScore;

	[HideInInspector]
	public int hitCount = 0, perfectCount = 0;

	private void Awake(){
		b = this;

		ballBody = transform.Find("Sphere").gameObject;
		Item songitem = CoreData.instance.GetCurrentSong();
		// Theme value 2 uses the material for index -1 instead of the player's selected ball.
		if(CoreData.GetSelectedTheme(songitem.path) == 2)
		{
			ballBody.GetComponent<MeshRenderer>().sharedMaterial = Util.GetBallMaterial(-1);
		} else {
			ballBody.GetComponent<MeshRenderer>().sharedMaterial = Util.GetBallMaterial(CoreData.GetSelectedBall());
		}
		scoreEffectList = new List<TextMesh>();
		scoreEffectList.Add(scoreEffect);
		for(int i=0;i<8;i++){
			scoreEffectList.Add(Instantiate(scoreEffect).GetComponent<TextMesh>());
		}
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Takes the first inactive text in the pool and activates and places it; if all nine are
	/// active, nothing is shown. Perfect hits get a random line from the perfect text set above an
	/// enlarged score.
	/// </summary>
	public void SetScoreEffect(bool isPerfect,int score){
		for(int i=0;i<scoreEffectList.Count;i++){
			if(!scoreEffectList[i].gameObject.activeSelf){
				scoreEffectList[i].gameObject.SetActive(true);

				if(isPerfect){
					scoreEffectList[i].text = CONFIG_STRING.PerfectText[Random.Range(0,CONFIG_STRING.PerfectText.Length)] + 
						"\n+ <size=60>" + score.ToString() + "</size>";	//big pref for now.
				} else {
					scoreEffectList[i].text = "+ "+score.ToString();
				}
				// During boost the text's animation is stopped and the text is placed at the ball,
				// or four units below it in level mode; otherwise it appears 2.5 units above the
				// ball.
				if(GameController.c.isBoost){
					scoreEffectList[i].GetComponent<Animation>().Stop();
					if(GameController.c.isLevel)
						scoreEffectList[i].transform.position = transform.position + Vector3.down *4;
					else
						scoreEffectList[i].transform.position = transform.position;
				} else {
					scoreEffectList[i].transform.position = transform.position + Vector3.up*2.5f;
				}
				break;
			}
		}
	}
	void OnTriggerEnter(Collider col){

		if(GameController.c.game){
			// Only falling contacts (negative customVelocity) with blocks count, and none while a
			// boost runs.
			if(!GameController.c.isBoost && ph.customVelocity < 0 && col.CompareTag("Block")){
				Block block = Spawner.s.GetBlockByName(col.transform.parent.gameObject.name);
				if(block.boostFlag) {
					StartBoostEffect();
					ph.SetBoost();
				} else {
					// Perfect when the horizontal gap between ball and block is within the remote
					// size, e.g. size 0.3 with ball x 1.2 and block x 1.0 gives 0.2, a perfect
					// hit.
					bool isPerfectHit = ( Mathf.Abs(transform.position.x - col.transform.position.x) <= RemoteCfg.GetFloat(RemoteCfg.Key.PerfectMode_Size));

					// If Jump returns false, nothing else happens for this contact.
					if(ph.Jump( block.hyperJumpFlag?JUMP_TYPE.HYPER:JUMP_TYPE.NORMAL)){
						transform.position = new Vector3(transform.position.x,block.transform.position.y + ballPFix, block.transform.position.z);

						if (RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable))
						{
							// The streak only changes on the first landing on a block; a repeat
							// landing keeps perfectCount but breaks the combo.
							if (!block.hitFlag)
							{
								if (isPerfectHit)
								{
									perfectCount++;
									if (perfectCount > 10)
										perfectCount = 10;
									// The saved best streak only grows: the larger of the current
									// and stored counts is kept.
									PlayerPrefs.SetInt("perfect_count", Mathf.Max(perfectCount, PlayerPrefs.GetInt("perfect_count", 0)));
									AchievementObj.CheckTypes(new[] { AchievementType.PERFECT_10 });
									isTouchCombo = true;
								}
								else
								{
									perfectCount = 0;
									isTouchCombo = false;
								}
							} else {
								isTouchCombo = false;
							}
						}
						if(isTouchCombo) {
							GameController.c.IncreaseBonusScore();
							// With the streak capped at 10, the argument runs from 0.5 up to 1.5;
							// e.g. a streak of 4 passes 0.9.
							SoundManager.instance.PlayImpactExtend(0.5f + perfectCount / 10f);
						}
						else
							GameController.c.ResetBonusScore();
						// Score and hit count rise only on the first landing per block.
						if(!block.hitFlag){
							block.hitFlag = true;
							SetScoreEffect(isTouchCombo,GameController.c.IncreaseScore());
							TopBar.instance.UpdateScore(GameController.c.GetScore());
							hitCount++;
						}
                        // In perfect mode the spawner gets the distance-based perfect flag;
                        // otherwise it gets the combo flag.
                        Spawner.s.Hit(block, RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) ? isPerfectHit : isTouchCombo, perfectCount);
                        // A block collider scaled wider than 10 triggers the checkpoint sound.
                        if (col.transform.localScale.x > 10)
                        {
                            SoundManager.instance.PlayCheckPoint();
                        }
                        // Cleared so that a Combo trigger or a perfect hit must set it again for
                        // the next landing.
                        isTouchCombo = false;
					}
				}
			}
			if(col.CompareTag("BoostRoad")){
				playerFlyScore.Play();
			} else if(col.CompareTag("Combo") && !RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable))  { //compatible to current
				isTouchCombo = true;
			}
		} else {
			// Outside a game the ball just bounces. Perfect here also needs the block's sq scale x
			// under 2, and the streak passed is 0.
			if(ph.customVelocity < 0 && col.CompareTag("Block")){
				ph.Jump(JUMP_TYPE.NORMAL);
				Block block = Spawner.s.GetBlockByName(col.transform.parent.gameObject.name);
				bool isPerfectHit = (Mathf.Abs(transform.position.x - col.transform.position.x) <= RemoteCfg.GetFloat(RemoteCfg.Key.PerfectMode_Size) && block.sq.transform.localScale.x < 2.0f);
				Spawner.s.Hit(block, RemoteCfg.GetBool(RemoteCfg.Key.PerfectMode_Enable) ? isPerfectHit : false, 0);
			}
		}
	}

	void HitEffect(){
		foreach(BackgroundLine line in listLine){
			line.RunAnimation();
		}
	}

	void StartBoostEffect(){
		foreach(BackgroundBoost line in listBoostLine){
			line.RunAnimation();
		}
	}

	public void EndBoostEffect(){
		foreach(BackgroundBoost line in listBoostLine){
			line.StopAnimation();
		}
	}

	/// <summary>
	/// Waits a frame, slides the object 1.8 units down over 0.1 seconds, waits three more frames,
	/// then hides it and returns it to its start position.
	/// </summary>
	IEnumerator ComboEffect(GameObject cb)
	{
		yield return null;

		float t = 0;
		float time = 0.1f;

		Vector3 original = cb.transform.position;
		Vector3 destination = original + Vector3.down*1.8f;

		while(t<time){
			t+=Time.deltaTime;
			cb.transform.position = Vector3.Lerp(original,destination,t/time);
			yield return null;
		}
		yield return null;
		yield return null;
		yield return null;

		cb.SetActive(false);
		cb.transform.position = original;
	}
}
