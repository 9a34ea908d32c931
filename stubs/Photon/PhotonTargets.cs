// Plain stand-in for Photon PUN classic 1.x (PhotonView, PhotonTargets, PunRPC, PhotonMessageInfo,
// GameObjectExtensions), written from the game's calls.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
	All,
	Others,
	MasterClient
}
