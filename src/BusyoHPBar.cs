using UnityEngine;

/// <summary>
/// 武将名の下のHPバー（表示はしない）。
/// </summary>
public class BusyoHPBar : MonoBehaviour
{
	public float initLife;	//最大HP
}
