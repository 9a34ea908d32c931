/*
 * Opens the Tsuihou confirmation for one GvGBouryaku record. onClick shows a wait panel and
 * fetches the sender and target players by user id. On success it passes the target and the local
 * player to GvGTsuihouConfirm, with message 342 naming the target; a failed fetch shows message
 * 113.
 */
using System.Collections.Generic;
using UnityEngine;

public class GvGTsuihouButton : MonoBehaviour
{
    GvGBouryaku gvgBouryaku;

    /// <summary>
    /// Must be set before onClick runs, because onClick reads UserId and TargetUserId from it.
    /// </summary>
    public GvGBouryaku GvGBouryaku
    {
        get { return gvgBouryaku; }

        set { gvgBouryaku = value; }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void onClick()
    {
        WaitPanel waitPanel = WaitPanel.Show();
        List<string> userIdList = new List<string>() { this.gvgBouryaku.UserId, this.gvgBouryaku.TargetUserId };
        GvGDataStore.getGvGPlayerListAsyncFromUserId(userIdList, (e, listPlayer) => {
            // Closed before either branch, so the panel never stays up after the reply.
            waitPanel.Close();
            if (e != null)
            {
                Message.MakeMessage(113);
            }
            else
            {
                GvGPlayer fromGvgPlayer = GvGDataStore.getGvGPlayerFromList(gvgBouryaku.UserId, listPlayer);
                GvGPlayer targetGvGPlayer = GvGDataStore.getGvGPlayerFromList(gvgBouryaku.TargetUserId, listPlayer);
                string ToDaimyoName = Daimyo.getClanName(gvgBouryaku.ToGvGDaimyoId);
                // If either player is missing from the reply, nothing more is shown once the wait
                // panel closes.
                if (null != fromGvgPlayer && null != targetGvGPlayer)
                {
                    string message = string.Format(Message.GetMessage(342), targetGvGPlayer.UserName);
                    List<GvGPlayer> gvgPlayerList = new List<GvGPlayer>() { targetGvGPlayer };
                    GvGTsuihouConfirm.Show(message, GvGDataStore.getInstance().MyGvGPlayer, gvgPlayerList, null, gvgBouryaku, false, true);
                }
            }
        });
    }
}
