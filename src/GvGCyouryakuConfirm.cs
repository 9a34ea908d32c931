/*
 * Builds the chouryaku confirmation dialog, which lists candidate enemy players and has a hyourou
 * slider. Show stops on an empty list or on less than 10 hyourou. A direct call hands the list
 * straight to ShowDialog with stats visible. When opened from the menu, it first fetches the
 * bouryaku records of the player's daimyo, then filters and sorts the candidates. ShowDialog
 * creates the dialog under the scene object named Panel, adds one slot per player wired to
 * GvGMenuBouryaku, and preselects the first slot.
 */
using System;
using System.Collections.Generic;
using NCMB;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Has no state; all work is done through the static Show.
/// </summary>
public class GvGCyouryakuConfirm
{
    public GvGCyouryakuConfirm()
    {
    }

    public static void Show(String message, GvGPlayer myGvGPlayer, List<GvGPlayer> listEnemyPlayer, GameObject Bouryaku, GvGBouryaku gvgBouryaku, bool isFromMenu = false, bool visibleFlg = false)
    {
        // Checked before any network call, so an empty input never reaches the fetch or
        // ShowDialog.
        if(listEnemyPlayer == null || listEnemyPlayer.Count == 0)
        {
          Message.MakeMessage(321);
          return;
        }

        int hyourou = Hyourou.get();
        // ShowDialog gives one slider step per 10 hyourou, so 0 to 9 would give a maximum of 0;
        // the movie message is shown instead.
        if (hyourou < 10)
        {
            //ここで兵糧CM動画の呼び出しを行う
            Message.HyourouMovieMessage(true);
            return;
        }

        if (!isFromMenu)
        {
            // The direct path ignores the caller's visibleFlg and always shows stats; it applies
            // no CPU, kunkou or duplicate filtering.
            ShowDialog(hyourou, message, myGvGPlayer, listEnemyPlayer, Bouryaku, gvgBouryaku, true);
        }
        else
        {
            WaitPanel waitPanel = WaitPanel.Show();
            GvGDataStore.getInstance().getChouryakuListForSameDaimyo(myGvGPlayer.GvGDaimyoId, delegate (NCMBException e, List<GvGBouryaku> list)
            {
                waitPanel.Close();
                if (e != null)
                {
                    Message.MakeMessage(335);
                }
                else
                {
                    //取得した調略情報リストから、選択されている同盟大名のリストをフィルターする
                    List<GvGPlayer> filteredPlayers = new List<GvGPlayer>();
                    // Example: A 300, B 50, C 500 already targeted, D 200 leaves A and D; B has
                    // too little kunkou and C has a matching record.
                    foreach (GvGPlayer enemy in listEnemyPlayer)
                    {
                        // NPCを除外
                        if (enemy.IsCPU)
                        {
                            continue;
                        }
                        // 獲得貢献度が少ない場合は、調略をしない
                        if (enemy.KunkouAcm < 100)
                        {
                            continue;
                        }

                        bool flg = false;
                        // Any record whose TargetUserId equals this enemy's UserId excludes the
                        // enemy, so no player is offered twice to the same daimyo.
                        foreach (GvGBouryaku bouryaku in list)
                        {
                            if (enemy.UserId == bouryaku.TargetUserId)
                            {
                                flg = true;
                                break;
                            }
                        }
                        if (!flg)
                        {
                            filteredPlayers.Add(enemy);
                        }
                    }
                    // Filtering can empty a list that was non-empty on entry, so the same
                    // no-target message is shown here.
                    if (filteredPlayers.Count == 0)
                    {
                        Message.MakeMessage(321);
                    }
                    else
                    {
                        //調略に使えるエネミーリストをソート
                        filteredPlayers.Sort((GvGPlayer x, GvGPlayer y) =>
                        {
                            // Comparing y with x sorts by KunkouAcm from highest to lowest, so the
                            // top candidate comes first.
                            return y.KunkouAcm.CompareTo(x.KunkouAcm);
                        }
                        );
                        ShowDialog(hyourou, message, myGvGPlayer, filteredPlayers, Bouryaku, gvgBouryaku, visibleFlg);
                    }
                }
            }
            );
        }
      }

      /// <summary>
      /// Requires a non-empty listEnemyPlayer, because firstSlot is used without a check; both
      /// paths in Show ensure this.
      /// </summary>
      private static void ShowDialog(int hyourou, String message, GvGPlayer myGvGPlayer, List<GvGPlayer> listEnemyPlayer, GameObject Bouryaku, GvGBouryaku gvgBouryaku, bool visibleFlg)
      {
        //参照するPrefabを指定(PrefabはResourcesフォルダに格納して置く必要あり)
        string prefabUrl = "Prefabs/GvG/Bouryaku/CyouryakuConfirm";

        //Prefabを読み込む
        GameObject prefab = Resources.Load(prefabUrl) as GameObject;

        //Prefabからインスタンス(ゲームオブジェクト)を生成
        GameObject confirmDialog = UnityEngine.Object.Instantiate(prefab);

        //生成したオブジェクトを「Panel」の子階層へ移動（生成したオブジェクトをシーン上に配置）
        confirmDialog.transform.SetParent(GameObject.Find("Panel").transform);

        //大きさを調整
        confirmDialog.transform.localScale = new Vector2(1, 1);

        //位置調整
        confirmDialog.transform.localPosition = new Vector2(0, 0);

        // With a null message the prefab's own Text is left in place.
        if(message != null){
          confirmDialog.transform.Find("Text").GetComponent<Text>().text = message;
        }
        // One slider step per 10 hyourou, with integer division: 37 hyourou gives a maximum of 3,
        // and the slider starts at 0.
        int maxSize = hyourou / 10;
        confirmDialog.transform.Find("Slider").GetComponent<Slider>().maxValue = maxSize;
        confirmDialog.transform.Find("Slider").GetComponent<Slider>().value = 0;

        //参照するPrefabを指定(PrefabはResourcesフォルダに格納して置く必要あり)
        string enemyListUrl = "Prefabs/GvG/Bouryaku/CyouryakuSlot";
        GameObject content = confirmDialog.transform.Find("ScrollView").transform.Find("Content").gameObject;

        // One GvGRank instance turns each enemy's RankId into display text.
        GvGRank gvgRank = new GvGRank();
        // firstSlot keeps the first slot made, which after sorting is the top player.
        bool isFirst = false;
        GameObject firstSlot = null;
        foreach (GvGPlayer enemy in listEnemyPlayer)
        {
            //Prefabからインスタンス(ゲームオブジェクト)を生成
            GameObject prefabEnemy = UnityEngine.Object.Instantiate(Resources.Load(enemyListUrl)) as GameObject;
            prefabEnemy.name = "CyouryakuSlot";

            //生成したオブジェクトを「Content」の子階層へ移動（生成したオブジェクトをシーン上に配置）
            prefabEnemy.transform.SetParent(content.transform);

            //大きさを調整
            prefabEnemy.transform.localScale = new Vector2(1, 1);

            //武将アイコン表示
            string busyoImagePath = "Prefabs/Player/Sprite/unit" + enemy.GvGBusyoId;
            // The icon comes from the unit sprite named by appending GvGBusyoId to the path.
            prefabEnemy.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(busyoImagePath, typeof(Sprite)) as Sprite;
            //武将名称表示
            prefabEnemy.transform.Find("Name").GetComponent<Text>().text = enemy.UserName;
            //ランク表示
            prefabEnemy.transform.Find("Rank").GetComponent<Text>().text = gvgRank.getRank(enemy.RankId);
            //貢献度
            if (visibleFlg)
            {
                // When visibleFlg is false, kunkou, HP, ATK and DFC all show "?" instead.
                prefabEnemy.transform.Find("KunkouValue").GetComponent<Text>().text = enemy.KunkouAcm.ToString();
                prefabEnemy.transform.Find("HpValue").GetComponent<Text>().text = GvGDataStore.getPlayerMaxHp(enemy).ToString();
                prefabEnemy.transform.Find("AtkValue").GetComponent<Text>().text = enemy.ATK.ToString();
                prefabEnemy.transform.Find("DfcValue").GetComponent<Text>().text = enemy.DFC.ToString();
            }
            else
            {
                prefabEnemy.transform.Find("KunkouValue").GetComponent<Text>().text = "?";
                prefabEnemy.transform.Find("HpValue").GetComponent<Text>().text = "?";
                prefabEnemy.transform.Find("AtkValue").GetComponent<Text>().text = "?";
                prefabEnemy.transform.Find("DfcValue").GetComponent<Text>().text = "?";
            }
            //Inforを登録
            prefabEnemy.GetComponent<GvGMenuBouryaku>().setCyouryakuInfo(content, myGvGPlayer, enemy, Bouryaku, gvgBouryaku);
            if (!isFirst)
            {
                isFirst = true;
                firstSlot = prefabEnemy;
            }
        }
        // Clicking the first slot in code and selecting it in the EventSystem makes it the chosen
        // target before any user input.
        firstSlot.GetComponent<GvGMenuBouryaku>().OnClick();
        EventSystem.current.SetSelectedGameObject(firstSlot);
        // スクロールビューを左端に合わせる
        confirmDialog.transform.Find("ScrollView").GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }
}
