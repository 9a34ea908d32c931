using UnityEngine;

/// <summary>
/// 武将のイラストやユニットに付いているドラッグ用の部品。GvG では外すか無効にして使う
/// </summary>
public class DragHandler : MonoBehaviour
{
}
