/*
 * Component holding only the reinforcement flag of a unit.
 */
using UnityEngine;

public class Kunkou : MonoBehaviour
{
	public bool engunFlg;	//援軍かどうか
}
