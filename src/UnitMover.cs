/*
 * Each frame while GvGTimer allows movement, this moves the unit in a straight line toward the
 * UnitHP that findTarget returns. It shortens the step so the unit stops at the stop distance
 * instead of passing it.
 */
using UnityEngine;

/// <summary>
/// 戦闘中は一番近い敵へ向かって進み、攻撃が届く所で止まる。
/// </summary>
public class UnitMover : MonoBehaviour
{
	public string heisyu;	//兵種
	public float speed;	//速さ
	private GvGTimer gvgTimer;

	void Start() {
		gvgTimer = GvGTimer.getInstance();
	}

	void Update() {
		if (!gvgTimer.isMovableBusyoPhase()) {
			return;
		}
		UnitHP target = UnitHP.findTarget(gameObject, float.MaxValue);
		if (target == null) {
			return;
		}
		// 鉄砲・弓は離れて止まる
		float stop = (heisyu == "TP" || heisyu == "YM") ? 25f : 2f;
		Vector3 pos = transform.position;
		Vector3 to = target.transform.position;
		float dis = Vector3.Distance(pos, to);
		float step = speed * Time.deltaTime;
		// This clamp halts the unit exactly at the stop distance. For example, speed 10 and
		// deltaTime 0.1 give step 1, but a TP unit 25.5 away gets step 0.5. Inside the stop
		// distance the step turns negative and the next check leaves the unit in place, so it
		// never backs away.
		if (step > dis - stop) {
			step = dis - stop;
		}
		if (step > 0f) {
			// The unit moves step units along the direction to the target. dis is above stop here,
			// so it is never zero. The Vector2 result becomes a position with z set to 0.
			transform.position = new Vector2(pos.x + (to.x - pos.x) * step / dis, pos.y + (to.y - pos.y) * step / dis);
		}
	}
}
