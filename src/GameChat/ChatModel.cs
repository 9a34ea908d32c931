/*
 * Holds the state that ChatController and ChatSwitcher share: the current display selection and
 * the latest candidate lists from the network fetches. Both lists stay null until their first
 * update. Each update replaces the list reference instead of merging into it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameChat
{
    /// <summary>
    /// チャットのModel
    /// Viewから除かれたロジックはここのModelに記載。
    /// </summary>
    
    public class ChatModel
    {
        public ChatModel()
        {
            CurrentDisplayChat = new ChatCurrentDisplayModel();
        }

        /// <summary>
        /// 現在のギルド戦大名たちのリスト
        /// </summary>
        public List<ChatTargetUserData> ChatTargetUserDataList { get; private set; }

        /// <summary>
        /// 現在のギルド戦他ギルド(諜報活動・交渉活動)たちのリスト
        /// </summary>
        public List<ChatOtherGuildData> ChatOtherGuildDataList { get; private set; }

        /// <summary>
        /// 表示中の情報
        /// </summary>
        public ChatCurrentDisplayModel CurrentDisplayChat{ get; private set; }

        /// <summary>
        /// ギルド戦大名たちのリストを更新
        /// </summary>
        /// <param name="chatTargetUserDataList"></param>
        public void UpdateChatTargetUserDataList(List<ChatTargetUserData> chatTargetUserDataList)
        {
            ChatTargetUserDataList = chatTargetUserDataList;
        }

        /// <summary>
        /// ギルド戦他ギルド(諜報活動・交渉活動)を更新
        /// </summary>
        /// <param name="chatOtherGuildDataList"></param>
        public void UpdateChatTargetGuildDataList(List<ChatOtherGuildData> chatOtherGuildDataList)
        {
            // Both Bouryaku and Negotiation fetches land here, so this list holds whichever result
            // came last.
            ChatOtherGuildDataList = chatOtherGuildDataList;
            Debug.Log("update guild chat target " + chatOtherGuildDataList.Count);
            // Builds one line per guild and logs them all as a single message. An empty list logs
            // an empty string.
            var s = string.Empty;
            foreach (var data in chatOtherGuildDataList)
            {
                s += $"{new {data.DaimyoId, data.GuildChatName, data.Name, data.Type}}"+"\n";
            }
            Debug.Log(s);
        }
        
    }
}
