/*
 * Loads the notifications and builds a board of slots under Panel, with a backdrop whose
 * CloseOneBoard removes the board when tapped. Slots are added in the order the data store returns
 * them.
 */
using System;
using System.Collections.Generic;
using NCMB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせボタン。押すと gvgNotification の記録を新しい順にボードで出す (背景を押すと閉じる)
/// </summary>
public class GvGNotificationButton : MonoBehaviour
{
	public void OnClick()
	{
		GvGDataStore.getGvGNotificationData(null, (NCMBException e, List<GvGNotification> list) => {
			if (e != null) {
				// On a read error nothing is shown and no message appears.
				return;
			}
			GameObject panel = GameObject.Find("Panel");

			GameObject back = Instantiate(Resources.Load("Prefabs/Common/TouchBackForOne")) as GameObject;
			back.transform.SetParent(panel.transform);
			back.transform.localScale = new Vector2(1.0f, 1.0f);
			back.transform.localPosition = new Vector2(0.0f, 0.0f);

			GameObject board = Instantiate(Resources.Load("Prefabs/GvG/NotificationBoard")) as GameObject;
			board.transform.SetParent(panel.transform);
			board.transform.localScale = new Vector2(1.0f, 1.0f);
			board.transform.localPosition = new Vector2(0.0f, 0.0f);
			// Links the backdrop to the board so one tap closes both.
			back.GetComponent<CloseOneBoard>().deleteObj = board;

			Transform content = board.transform.Find("ScrollView").Find("Content");
			foreach (GvGNotification notification in list) {
				GameObject slot = Instantiate(Resources.Load("Prefabs/GvG/NotificationSlot")) as GameObject;
				slot.transform.SetParent(content);
				slot.transform.localScale = new Vector2(1.0f, 1.0f);
				// 記録日時はUTCなので端末の時刻に直す
				DateTime date = notification.CreateDate + DateTimeOffset.Now.Offset;
				slot.transform.Find("Date").GetComponent<Text>().text = date.ToString("MM/dd HH:mm");
				slot.transform.Find("Text").GetComponent<Text>().text = notification.getString();
			}
		});
	}
}
