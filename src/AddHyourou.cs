using UnityEngine;

/// <summary>
/// 兵糧追加ボード (Prefabs/Map/common/AddHyourouBoard) のボタンに付いている部品
/// 確認ダイアログに流用する時は外す
/// </summary>
public class AddHyourou : MonoBehaviour
{
}
