using UnityEngine;

/// <summary>
/// 当たった部隊に効く策。当たり判定は無いので値を持つだけ。
/// </summary>
public class SakuCollider : MonoBehaviour
{
	public int sakuId;
	public int sakuEffect;
	public bool isMineInGvG;	//自分が使った策か
	public bool isGvGAttack;	//攻撃側の策か
}
