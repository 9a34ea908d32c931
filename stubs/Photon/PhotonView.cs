// Plain stand-in for Photon PUN classic 1.x's PhotonView: viewID, ownership and RPC to the [PunRPC] methods.
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	/// <summary>
	/// Setting viewID only stores the number here. PUN's setter also registers the view with the
	/// networking peer, so that messages for that ID can find it.
	/// </summary>
	public int viewID { get; set; }
	public object[] instantiationData { get; set; }

	// この処理にいる宛先にだけ届く: All は自分にすぐ、MasterClient は自分がマスターのときすぐ、Others はここには来ない
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (inRoom(methodName) && (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))) execute(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (inRoom(methodName) && targetPlayer == PhotonNetwork.player) execute(methodName, parameters);
	}

	private static bool inRoom(string methodName)
	{
		if (!PhotonNetwork.inRoom) Debug.Log("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		return PhotonNetwork.inRoom;
	}

	// この物の部品の [PunRPC] で名前と引数の型が合うものを呼ぶ
	private void execute(string methodName, object[] parameters)
	{
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true) || !fits(m.GetParameters(), parameters)) continue;
				found = true;
				Engine.Call(mb, m, parameters);
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + string.Join(", ", parameters.Select(p => p == null ? "null" : p.GetType().Name)));
	}

	private static bool fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++) {
			if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
		}
		return true;
	}
}
