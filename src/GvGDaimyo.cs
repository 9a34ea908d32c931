/*
 * Unity component holding two private integers, a daimyo id and a player number.
 */
using UnityEngine;

public class GvGDaimyo : MonoBehaviour
{
	private int daimyoId;
	private int playerNum;
}
