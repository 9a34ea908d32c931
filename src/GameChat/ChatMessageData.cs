/*
 * Serializable chat message passed between ChatController, the network client and the cell views.
 * It is converted to and from JSON with Unity's JsonUtility.
 */
using System;
using UnityEngine;

namespace GameChat
{
    /// <summary>
    /// チャットメッセージデータ
    /// </summary>
    [Serializable]
    public class ChatMessageData
    {
        /// <summary>
        /// メッセージ本文
        /// </summary>
        public string Message;
        
        /// <summary>
        /// 送信時刻
        /// </summary>
        public string SendTime;

        /// <summary>
        /// 送信時刻(クソ仕様)。新しく送られてきたメッセージ優先でチェックがいるためDateTimeで保持しておく
        /// </summary>
        public DateTime SendDateTime;
        
        /// <summary>
        /// 送信主情報
        /// </summary>
        public ChatMessageSenderData SenderData;

        /// <summary>
        /// Debug text for logs, which leaves out SendDateTime.
        /// </summary>
        public override string ToString()
        {
            return new { Message, SendTime, SenderData }.ToString();
        }

        #region メッセージ文字列化
        
        /// <summary>
        /// JsonUtility does not serialize DateTime fields, so SendDateTime is not in the JSON. A
        /// deserialized message carries its time only as the SendTime text.
        /// </summary>
        public string Serialize()
        {
            return JsonUtility.ToJson(this);
        }

        public static ChatMessageData Deserialize(string json)
        {
            return JsonUtility.FromJson<ChatMessageData>(json);
        }

        #endregion
    }
}
