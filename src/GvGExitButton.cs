/*
 * Leaves a GvG battle after a confirm dialog. DoExit stops the timer, tells every Photon client
 * this user is exiting, and shows a wait panel. If the master client is alone, it ends the phase,
 * writes all busyo HP, clears battle params and increments the kassen sync counter before clearing
 * busyo params. ClearBusyoParam then switches to the main scene after 2 seconds, even when the
 * clear reports an error.
 */
using UnityEngine;

public class GvGExitButton : MonoBehaviour
{
	private AudioSource[] audioSources;
	
	private void Start ()
	{
		audioSources = GameObject.Find ("SEController").GetComponents<AudioSource> ();
	}

	private void Update ()
	{
	}

	public void OnClick ()
	{
		GvGKassenConfirmDialog.Show (377, OnClickDialogButton);
	}
	
	public void OnClickDialogButton (bool isYes) {
		if (isYes) {
			DoExit ();
		}
	}

	public static void DoExit ()
	{
		GvGTimer.getInstance ().enabled = false;
		GvGSceneRPC.getPhotonView ().RPC (GvGSceneRPC.Func.notifyExitKassen, PhotonTargets.All, new object[] {
			GvGDataStore.getInstance ().MyGvGPlayer.UserId
		});
		WaitPanel.Show ();
		if (PhotonNetwork.isMasterClient && PhotonNetwork.otherPlayers != null && PhotonNetwork.otherPlayers.Length == 0) {
            Debug.Log ("OnClickDialogButton: OtherPlayer is nothing.");
			GvGTimer.getInstance ().SetPhase (GvGTimer.PHASE.END);
			GvGTimer.getInstance ().updateBusyoHpNowAll ();
			GvGDataStore.getInstance ().clearKassenParam (false, delegate(NCMB.NCMBException e) {
				GvGSyncDataManager.IncrementData(GvGSyncData.Column.kassen);
				ClearBusyoParam ();
			});
		} else {
			ClearBusyoParam ();
		}
	}

	public static void ClearBusyoParam ()
	{
		GvGDataStore.getInstance ().clearBusyoParmForExitKassen (delegate(NCMB.NCMBException e) {
			GvGGameScene.getInstance ().switchSceneToMain (2.0f);
		}, true);
	}
}
