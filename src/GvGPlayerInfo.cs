/*
 * Attaches a GvGPlayer record to a scene object through a read-write property.
 */
using UnityEngine;

public class GvGPlayerInfo : MonoBehaviour
{
	private GvGPlayer gvgPlayer;

	public GvGPlayer PlayerInfo {
		get { return gvgPlayer; }
		set { gvgPlayer = value; }
	}
}
