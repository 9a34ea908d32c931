using UnityEngine;

/// <summary>
/// 部隊の兵種と、兵一人分の攻撃力・防御力。
/// </summary>
public class Heisyu : MonoBehaviour
{
	/// <summary>
	/// Expected to be one of the four codes KB, YR, TP or YM.
	/// </summary>
	public string heisyu;	//兵種 KB/YR/TP/YM
	public float atk;
	public float dfc;
}
