using UnityEngine;

/// <summary>
/// UIのフェード（表示はしない）。
/// </summary>
public class FadeuGUI : MonoBehaviour
{
}
