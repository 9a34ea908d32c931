using UnityEngine;

/// <summary>
/// 武将ユニット (Prefabs/Player/Unit/BusyoUnit) に付いている部品。GvG の地図では外して使う
/// </summary>
public class ReplaceSpriteNameRank : MonoBehaviour
{
}
