/*
 * Component recording the line a unit currently stands in.
 */
using UnityEngine;

public class LineLocation : MonoBehaviour
{
	public int nowLine;	//所在ライン
}
