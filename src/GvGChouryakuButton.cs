/*
 * Runs the button on one chouryaku entry (GvGBouryaku). By its TYPE, a click either opens the
 * hyourou confirmation for the entry's two players or starts a betrayal that moves the local
 * player to the entry's From daimyo. The entry must be set through SetInfo or the GvGBouryaku
 * property before any click, and Start forces TYPE.To whenever a kassen is running. A betrayal
 * first computes penaltyScore and shows a confirm dialog. Accepting starts setBetrayInfo, which
 * sends several NCMB updates at once, waits for every callback, then either broadcasts a Photon
 * RPC in kassen or reloads gvgMain outside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class GvGChouryakuButton : MonoBehaviour
{
    /// <summary>
    /// Used only to scale Score in the hyourou message text, so Score 5 shows as 50;
    /// GvGCyouryakuConfirm separately uses the same factor of 10 for its slider steps.
    /// </summary>
    private const int USE_HYOUROU_NUM = 10;
    private GvGBouryaku gvgBouryaku;
    /// <summary>
    /// Written by the confirm methods before their dialog opens and read later by setBetrayInfo, so
    /// the coroutine must start only after one of them has run.
    /// </summary>
    private int penaltyScore;

    public enum TYPE
    {
        From,
        To
    }
    /// <summary>
    /// Holds From, the enum's first value, until it is set through Type or by Start.
    /// </summary>
    private TYPE type;

    private static MessageDialog.ConfirmDialogCallback afl;

    public GvGBouryaku GvGBouryaku
    {
        get
        {
            return this.gvgBouryaku;
        }
        set
        {
            this.gvgBouryaku = value;
        }
    }
    public TYPE Type
    {
        set
        {
            this.type = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start runs once, so in kassen any Type assigned before it is overwritten with To, while
        // a Type assigned later is kept.
        if (AppUtil.isInGvGKassen())
        {
            this.Type = TYPE.To;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void SetInfo(GvGBouryaku gvgBouryaku)
    {
        this.gvgBouryaku = gvgBouryaku;
    }
    public void OnClick()
    {
        switch (this.type)
        {
            case TYPE.From:
                this.doCollectHyourou();
                break;
            case TYPE.To:
                // The two betrayal paths are kept apart because declining does nothing in kassen,
                // while declining outside kassen deletes the bouryaku record.
                if (AppUtil.isInGvGKassen()) {
                  this.doBetrayInKassenConfirm();
                }else{
                  this.doBetray();
                }
                break;
        }
    }
    //合戦中の裏切りで、他の大名に移動する際の確認ダイアログ
    void doBetrayInKassenConfirm(){
      String objectId = GvGDataStore.getInstance().MyGvGPlayer.ObjectId;
      //基本得点を計算
      int rankId = GvGDataStore.getInstance().MyGvGPlayer.RankId;
      // The penalty is rankId*3 percent of the accumulated kunkou, rounded up: rankId 3 and
      // KunkouAcm 250 give 0.09*250 = 22.5, so 23; if either value is 0 the penalty is 0.
      this.penaltyScore = Mathf.CeilToInt( (((rankId * 3)/100f) * GvGDataStore.getInstance().MyGvGPlayer.KunkouAcm) );
      String title = Message.GetMessage(324); //ペナルティダイアログ

      // 大名の名前 + 付与する点数
      string message = string.Format(
          Message.GetMessage(331),
          Daimyo.getClanName(this.GvGBouryaku.FromGvGDaimyoId),
          this.penaltyScore);
      // Cancel is an empty lambda here, so the bouryaku record and this button stay as they are.
      MessageDialog.MakeKokudakaConfirmDialog(
        title,
        message,
        Message.GetMessage(337), //裏切る
        Message.GetMessage(338) ,//キャンセル
        this.GvGBouryaku.Score, //収穫値
        () =>
        {
            doBetrayInKassen();
        },
        () =>
        {
        },
        false);
    }
    void doCollectHyourou(){
      // The wait panel stays up across the network call and is closed first in the callback, so it
      // disappears on both the error path and the success path.
      WaitPanel waitPanel = WaitPanel.Show();
      //使用するPlayerのオブジェクトIDのリストを作成
      List<string> userIds = new List<string> { this.gvgBouryaku.UserId, this.gvgBouryaku.TargetUserId };
      // Both users are fetched in one request and picked out of the result by user id; if either
      // is missing, no dialog and no message appear.
      GvGDataStore.getGvGPlayerListAsyncFromUserId(userIds, delegate (NCMBException e, List<GvGPlayer> listPlayer) //FromオブジェクトIdリスト
        {
          waitPanel.Close();
          if (e != null)
          {
            Message.MakeMessage(113); //通信エラーメッセージ
          }
          else
          {
            GvGPlayer fromPlayer = GvGDataStore.getGvGPlayerFromList(this.gvgBouryaku.UserId, listPlayer);
            GvGPlayer enemy = GvGDataStore.getGvGPlayerFromList(this.gvgBouryaku.TargetUserId, listPlayer);
            if (fromPlayer != null && enemy != null)
            {
              String clanName = Daimyo.getClanName(this.gvgBouryaku.ToGvGDaimyoId);
              string message = string.Format(
                  Message.GetMessage(329),
                  fromPlayer.UserName,  clanName, enemy.UserName, this.gvgBouryaku.Score * USE_HYOUROU_NUM);
              List<GvGPlayer> listEnemyPlayer = new List<GvGPlayer>(){enemy};
              //Confirmダイアログ出力
              GvGCyouryakuConfirm.Show(message, GvGDataStore.getInstance().MyGvGPlayer, listEnemyPlayer, null, this.gvgBouryaku, false);
            }
          }
        }
      );
    }
    void doBetray(){
        String objectId = GvGDataStore.getInstance().MyGvGPlayer.ObjectId;
        //基本得点を計算
        int rankId = GvGDataStore.getInstance().MyGvGPlayer.RankId;
        // Same penalty formula as doBetrayInKassenConfirm, stored in the field for setBetrayInfo
        // to subtract.
        this.penaltyScore = Mathf.CeilToInt( (((rankId * 3)/100f) * GvGDataStore.getInstance().MyGvGPlayer.KunkouAcm) );
        //表示文言
        String title = Message.GetMessage(324); // ペナルティダイアログ
        string message = string.Format(
            Message.GetMessage(331),
            Daimyo.getClanName(this.GvGBouryaku.FromGvGDaimyoId),
            this.penaltyScore);

        MessageDialog.MakeKokudakaConfirmDialog(
                title,
                message,
                Message.GetMessage(337), //裏切る
                Message.GetMessage(338), //キャンセル
            //必要裏切り点
            this.GvGBouryaku.Score,
            () =>
            {
                // Both chat notices go out before the coroutine starts, so they are sent even if
                // the later updates fail.
                string addText = string.Format(
                    Message.GetMessage(414),
                    Daimyo.getClanName(this.GvGBouryaku.ToGvGDaimyoId),
                    GvGDataStore.getInstance().MyGvGPlayer.UserName,
                    Daimyo.getClanName(this.GvGBouryaku.FromGvGDaimyoId));
                //ChatController.SendNotifyMessage取り消された大名ID宛
                ChatController.SendNotifyMessage(addText, -1);
                //ChatController.SendNotifyMessage取り消した大名ID宛
                ChatController.SendNotifyMessage(addText, this.GvGBouryaku.FromGvGDaimyoId);

                // objectId was read when the dialog opened, so the coroutine updates that record
                // even if MyGvGPlayer changes meanwhile.
                StartCoroutine(setBetrayInfo(objectId));
        },
        () => //Cancel
        {
            WaitPanel waitPanel = WaitPanel.Show();
            string addText = string.Format(
                Message.GetMessage(425),
                Daimyo.getClanName(this.GvGBouryaku.ToGvGDaimyoId),
                GvGDataStore.getInstance().MyGvGPlayer.UserName,
                Daimyo.getClanName(this.GvGBouryaku.FromGvGDaimyoId));
            //ChatController.SendNotifyMessage取り消された大名ID宛
            ChatController.SendNotifyMessage(addText, -1);
            //ChatController.SendNotifyMessage取り消した大名ID宛
            ChatController.SendNotifyMessage(addText, this.GvGBouryaku.FromGvGDaimyoId);

            // The success message, the sync counter increment and the button removal happen only
            // after the delete succeeds; on failure only the error message is shown.
            GvGDataStore.deleteBouryakuRecordAsync(this.GvGBouryaku, delegate (NCMBException e)
            {
                waitPanel.Close();
                if (e != null)
                {
                    Message.MakeMessage(113); //通信エラーメッセージ
                    return;
                }
                Message.MakeMessage(340);
                GvGSyncDataManager.IncrementData(GvGSyncData.Column.chouryaku, null);

                if (AppUtil.isInGvGMain()) {
                  // The button is removed from GvGUpdateChecker only while the gvgMain view is
                  // active.
                  GvGUpdateChecker.getInstance().RemoveBouryakuButton("chouryaku_to", GvGBouryaku);
                }
            }
              );
          },
          false
        );
    }
    /// <summary>
    /// Reached from the accept lambda of the kassen confirm; it starts setBetrayInfo for the local
    /// player's record.
    /// </summary>
    void doBetrayInKassen(){
        bool CPUFlg = false;
        if (!CPUFlg){
          //player
          String objectId = GvGDataStore.getInstance().MyGvGPlayer.ObjectId;
          StartCoroutine(setBetrayInfo(objectId));
        }else{
          //busyo
          DoBetrayBusyoInKassen();
        }
    }
    /// <summary>
    /// Sends the daimyo change, the kunkou adjustment, the alliance reset, the betray count, the
    /// record deletion and the location lookup without waiting between them, then waits on one flag
    /// per request.
    /// </summary>
    IEnumerator setBetrayInfo(String objectId){
      bool isEndDaimyo = false;
      bool isEndKunkou = false;
      bool isEndBetray = false;
      bool isEndDelete = false;
      bool isEndDoumeiDaimyo = false;
      bool isEndLocation = false;
      // All callbacks share this flag, and any single failure sets it; it is read only after every
      // end flag is true.
      bool isError = false;

      WaitPanel waitPanel = WaitPanel.Show();

      // Moves the player's record to the From daimyo, the side being joined.
      GvGDataStore.updateGvGDaimyoId(objectId, this.GvGBouryaku.FromGvGDaimyoId, delegate (NCMBException e)
      {
          if (e != null)
          {
              Debug.LogError(e.ErrorMessage);
              isError = true;
          }
          isEndDaimyo = true;
      }
      );
      // Net kunkou is Score minus the penalty: Score 50 with penalty 23 gives 27, which is added.
      int diff = this.GvGBouryaku.Score - this.penaltyScore;
      Debug.Log(diff);

      if (diff > 0)
      {
          GvGDataStore.addKunkou(objectId, diff, delegate (NCMBException e)
          {
              if (e != null)
              {
                  Debug.LogError(e.ErrorMessage);
                  isError = true;
              }
              isEndKunkou = true;
          }
          );
      }
      else
      {
          // reduceKunkouAcm gets a non-negative amount: Score 10 with penalty 23 gives -13, so 13
          // is removed; a diff of exactly 0 also lands here with 0.
          diff *= -1;
          GvGDataStore.reduceKunkouAcm(objectId, diff, delegate (NCMBException e)
          {
              if (e != null)
              {
                  Debug.LogError(e.ErrorMessage);
                  isError = true;
              }
              isEndKunkou = true;
          }
          );
      }
      // With no alliance daimyo no request is sent and the flag is set at once, so the wait below
      // does not block.
      if (GvGDataStore.getInstance().MyGvGPlayer.KassenDoumeiDaimyoId != 0)
      {
          GvGDataStore.updateKassenDoumeiDaimyoId(objectId, 0, delegate (NCMBException e)
          {
              if (e != null)
              {
                  Debug.LogError(e.ErrorMessage);
                  isError = true;
              }
              isEndDoumeiDaimyo = true;
          }
          );
      }
      else
      {
          isEndDoumeiDaimyo = true;
      }
      GvGDataStore.addBetray(objectId, 1, delegate (NCMBException e)
      {
          if (e != null)
          {
              Debug.LogError(e.ErrorMessage);
              isError = true;
          }
          isEndBetray = true;
      }
      );

      GvGDataStore.getInstance().DeleteRecordForChangeDaimyoAsync(GvGDataStore.getInstance().MyGvGPlayer, delegate (NCMBException e)
      {
          if (e != null)
          {
              Debug.LogError(e.ErrorMessage);
              isError = true;
          }
          isEndDelete = true;
      }
      );
      //ランダムに移動
      GvGDataStore.getRandomLocationKuniId(this.GvGBouryaku.FromGvGDaimyoId, delegate (NCMBException e, int location)
      {
          // On success the location is written with a null callback that no flag tracks, and the
          // cached player's Location is set right away.
          if (e != null)
          {
              Debug.LogError(e.ErrorMessage);
              isError = true;
          }
          else
          {
            GvGDataStore.updateLocation(GvGDataStore.getInstance().MyGvGPlayer.ObjectId, location, null);
            GvGDataStore.getInstance().MyGvGPlayer.Location = location;
          }
          isEndLocation = true;
      }
      );

      //待ち
      yield return new WaitUntil(() => isEndDaimyo);
      // The requests are already running together, so these sequential waits take as long as the
      // slowest request and their order does not matter.
      yield return new WaitUntil(() => isEndKunkou);
      yield return new WaitUntil(() => isEndDoumeiDaimyo);
      yield return new WaitUntil(() => isEndBetray);
      yield return new WaitUntil(() => isEndDelete);
      yield return new WaitUntil(() => isEndLocation);

      GameObject message = null;
      if (isError)
      {
        message = Message.MakeMessage(113);
        // On error the wait panel is closed and the scene is not changed.
        waitPanel.Close();
        yield break;
      }

      // The result message is made only outside kassen, before the scene reload.
      if (!AppUtil.isInGvGKassen())
      {
          message = Message.MakeMessage(string.Format(Message.GetMessage(339), Daimyo.getClanName(this.GvGBouryaku.FromGvGDaimyoId)));
      }
      // The sync counter is incremented on both paths, after every request has succeeded.
      GvGSyncDataManager.IncrementData(GvGSyncData.Column.chouryaku, null);

      if (AppUtil.isInGvGKassen())
      {
          //合戦中
          DoBetrayBusyoInKassen();
          waitPanel.Close();
          // This destroys the parent of this button and so this component too; the code below
          // still runs because Unity's Destroy takes effect later in the frame.
          Destroy(this.transform.parent.gameObject);

          // 裏切られた側の所属陣営に通知する
          Dictionary<string, object> map = new Dictionary<string, object>();
          // The notification holds ToGvGDaimyoId under daimyoId, FromGvGDaimyoId under daimyoId
          // plus "2", and the player's name as the string; its result is ignored.
          map.Add(GvGNotification.Key.daimyoId, this.GvGBouryaku.ToGvGDaimyoId);
          map.Add(GvGNotification.Key.String, GvGDataStore.getInstance().MyGvGPlayer.UserName);
          map.Add(GvGNotification.Key.daimyoId + "2", this.GvGBouryaku.FromGvGDaimyoId);
          GvGDataStore.addGvGNotification(414, map, delegate (NCMBException e)
          {
          }
          );
      }
      else
      {
          //APIのキャッシュをクリア
          Destroy(GvGDataStore.getInstance().gameObject);
          SceneManager.LoadScene("gvgMain");
      }
    }

    IEnumerator DelayMethod(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /// <summary>
    /// Sends SwitchPlayerToEnemy to every client, this one included, with the busyo's PhotonView
    /// id, a text naming the player and the From clan, and the From daimyo id; if there is no busyo
    /// object, nothing is sent.
    /// </summary>
    void DoBetrayBusyoInKassen()
    {
        //betrayActionを送信し、ほかのプレイヤーにこのプレイヤーが状態変更したことを通知する
        GameObject myBusyoObject = GvGGameScene.getInstance().MyBusyoObject;

        if (myBusyoObject != null)
        {
            int viewId = myBusyoObject.GetComponent<PhotonView>().viewID;
            int toId = this.gvgBouryaku.FromGvGDaimyoId;
            String addText = String.Format(Message.GetMessage(363), GvGDataStore.getInstance().MyGvGPlayer.UserName, Daimyo.getClanName(toId));
            GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.SwitchPlayerToEnemy, PhotonTargets.All, viewId, addText, toId);
        }
    }
}
