/*
 * Keeps a bar's HP text in step, every frame, with the summed HP of objects carrying the bar's
 * target tag. Start plays the sixth AudioSource on SEController when that object exists, and maps
 * tag EnemyBar to Enemy and PlayerBar to Player. Update recalculates through getTotalHp and writes
 * the total, truncated to an int, into the HpText child.
 */
using UnityEngine;
using UnityEngine.UI;

public class GvGHPCounter : MonoBehaviour
{

		private string targetTag;
		private float life;
	
		private EnemyHP EnemyHpSclipt;
		private PlayerHP PlayerHpSclipt;

		//getter
		public float Life {
				get { return life; }
		}

		void Start ()
		{
				GameObject seController = GameObject.Find ("SEController");
				if (seController) {
						AudioSource[] seController_scripts = seController.GetComponents<AudioSource> ();
						seController_scripts [5].Play ();
				}
				if (this.tag == "EnemyBar") {
						targetTag = "Enemy";
				} else if (this.tag == "PlayerBar") {
						targetTag = "Player";
				}
		}

		void Update ()
		{
				life = getTotalHp (targetTag);
				// Life always holds the latest total; the text changes only when the total is zero
				// or more.
				if (life >= 0) {
						this.gameObject.transform.Find ("HpText").GetComponent<Text> ().text = ((int)life).ToString ();
				}
		}

		/// <summary>
		/// A unit counts when its Heisyu type is not saku. It adds life, plus childHP for each
		/// child beyond the first, plus childHPTmp. For example, 100 + 50 × (3 − 1) + 20 gives 220.
		/// An object named shiro also adds its EnemyHP life when targetTag equals Consts.TAG_ENEMY.
		/// </summary>
		public float getTotalHp (string targetTag)
		{
				float total = 0;
				//生存している味方を検索し、HPを合算していく。
				foreach (GameObject enemyObj in GameObject.FindGameObjectsWithTag(targetTag)) {
                        if (enemyObj.GetComponent<Heisyu>() && enemyObj.GetComponent<Heisyu>().heisyu != "saku" ) {

                            if (targetTag == "Enemy") {
                                EnemyHpSclipt = enemyObj.GetComponent<EnemyHP>();
                                total = total + EnemyHpSclipt.life + EnemyHpSclipt.childHP * (EnemyHpSclipt.childQty-1) + EnemyHpSclipt.childHPTmp ;
                            } else if (targetTag == "Player") {
						        PlayerHpSclipt = enemyObj.GetComponent<PlayerHP>();
                                total = total + PlayerHpSclipt.life + PlayerHpSclipt.childHP * (PlayerHpSclipt.childQty - 1) + PlayerHpSclipt.childHPTmp;
					        }

                            
						}


						if (targetTag == Consts.TAG_ENEMY && enemyObj.name == "shiro") {
                            EnemyHpSclipt = enemyObj.GetComponent<EnemyHP>();
                            total += EnemyHpSclipt.life;
						}
				}
				return total;
		}
}
