using UnityEngine;

/// <summary>
/// 「?」アイコン。qaId は表示する説明のID
/// </summary>
public class QA : MonoBehaviour
{
	public int qaId;
}
