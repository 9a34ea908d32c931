/*
 * Checks the player data asset against the player prefabs, skipping ID 35. For each ID it loads
 * "Prefabs/Player/<ID>" and logs a line for each mismatch it finds. It then prints "No Error" or
 * "Error!" as a summary.
 */
using UnityEngine;

public class ReleaseChecker : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Entity_busyo_mst busyo_param = Resources.Load ("Data/busyo_mst") as Entity_busyo_mst;
		int error = 0;
		for (int i = 1; i <= busyo_param.param.Count; i++) {
			if (i == 35) {
				continue;
			}
				string prefabPath = "Prefabs/Player/"+i;
				string spritePath = "Prefabs/Player/Sprite/"+i;
				string swordPath = "Prefabs/Sashimono/"+i;
				GameObject busyo = Resources.Load (prefabPath) as GameObject;
				SpriteRenderer sprite = Resources.Load (spritePath) as SpriteRenderer;
				// The Animator's controller name must parse as an integer, and that integer must
				// equal the ID. int.Parse throws on any non-numeric name.
				if (i != int.Parse (busyo.GetComponent<Animator> ().runtimeAnimatorController.name)) {
					Debug.Log ("Error Animator Name:" + i);
					error++;
				}
				// The param list is zero-based, so ID 1 reads param[0].
				string busyoheisyu = busyo_param.param [i - 1].heisyu;
				if (busyoheisyu != busyo.GetComponent<Heisyu> ().heisyu) {
					Debug.Log ("Error Heisyu:" + i);
					error++;
				}
		}
		if (error == 0) {
			Debug.Log ("No Error");

		} else {
			Debug.Log("Error!");
		}
	}
	

	

}
