/*
 * Stores a busyo's senpou values on the unit. Its static helpers show the senpou name and line,
 * and restore ranged attack settings.
 */
using UnityEngine;

/// <summary>
/// 武将の戦法（値は GvGPlayerInstance が入れる）。
/// </summary>
public class SenpouController : MonoBehaviour
{
	public int senpouId;
	public string senpouTyp;
	public string senpouName;
	public float senpouEach;
	public float senpouRatio;
	public float senpouTerm;
	public int senpouStatus;
	public int senpouLv;
	public string senpouSerihu;	//台詞

	// 戦法名と台詞を出す
	public static void makeSenpouMessage(GameObject obj, int busyoId, string senpouName, string senpouSerihu) {
		Message.MakeKassenMesage2Line(senpouName + "\n" + senpouSerihu);
	}

	// 戦法が切れたら攻撃間隔と射程を戻す
	public static void RecoveryStatus(GameObject obj, float initCoolTime, float initDisTarget) {
		AttackLong attack = obj.GetComponent<AttackLong>();
		// Only AttackLong units get their cool time and range back; melee units are left
		// unchanged.
		if (attack != null) {
			attack.coolTime = initCoolTime;
			attack.DisTarget = initDisTarget;
		}
	}
}
