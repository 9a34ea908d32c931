/*
 * A popup that lists chat targets as cells under _content. Picking a cell or the guild-chat button
 * raises the matching event, then plays a sound and hides the popup. Callers reset it with
 * ClearAndShow, which sets the header, destroys the existing cells and opens it. They then add
 * cells with one of the UpdateTargetCandidate overloads; these only append, so without a prior
 * clear the old cells remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EventExtension;

namespace GameChat
{
    public class ChatSelectView : MonoBehaviour
    {
        public const string HEADER_TEXT_PRIVATE_CHAT = "個人チャットを選択";
        public const string HEADER_TEXT_BOURYAKU_CHAT = "諜報対象を選択";
        public const string HEADER_TEXT_NEGOTIATION_CHAT = "交渉対象を選択";

        [SerializeField] Transform _content;
        [SerializeField] ChatSelectCellView _chatSelectCellViewPrefab;
        [SerializeField] ChatSelectCellView _chatSelectCellBouryakuViewPrefab;
        [SerializeField] ChatSelectCellView _chatSelectCellNegotiationPrefab;
        [SerializeField] ScrollRect _scrollRect;
        [SerializeField] Button _guildChatSelectButton;
        [SerializeField] Text _headerText;

        public event Action<ChatTargetUserData> OnSelectTargetUser;
        public event Action<ChatOtherGuildData> OnSelectTargetOtherGuild;
        public event Action OnSelectGuildChat;

		private AudioSource[] audioSources;

		void Awake()
        {
			// Close later plays the third AudioSource in this array, so the "SEController" object
			// needs at least three.
			audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();

			_guildChatSelectButton.onClick.AddListener(() =>
            {
                OnSelectGuildChat.SafeInvoke();
                Close();
            });
        }

        public void ClearAndShow(string headerText)
        {
            _headerText.text = headerText;
            ClearCurrentCandidateView();
            Open();
        }

        /// <summary>
        /// ターゲット候補リスト更新(個人チャットのリスト)
        /// </summary>
        public void UpdateTargetCandidate(IList<ChatTargetUserData> targetUserList)
        {
            // OrderBy is stable, so online users come first and each group keeps the input order:
            // [A off, B on, C off] becomes [B, A, C].
            var targetChatList = targetUserList.OrderBy(f => f.IsOnline ? 0 : 1).ToList();
            string myUserId = PreviewLabs.PlayerPrefs.GetString("userId");
            foreach (var data in targetChatList)
            {
                var cell = Instantiate(_chatSelectCellViewPrefab, _content, false);
                cell.Initialize(data);
                // Names the cell "<own userId>:<target userId>", using the userId stored in
                // PlayerPrefs.
                cell.name = myUserId + ":" + data.UserId;
                cell.SelectButton.onClick.AddListener(() =>
                {
                    // data is a fresh variable in each foreach iteration, so each button reports
                    // its own target.
                    OnSelectTargetUser.SafeInvoke(data);
                    Close();
                });
            }
        }
        
        /// <summary>
        /// ターゲット候補リスト更新(外交チャットのリスト)
        /// </summary>
        public void UpdateTargetCandidate(IList<ChatOtherGuildData> otherGuildList)
        {
            foreach (var data in otherGuildList)
            {
                // Negotiation entries get the negotiation prefab; every other type falls back to
                // the espionage prefab.
                var prefab = data.Type == ChatOtherGuildData.ChatType.Negotiation ? _chatSelectCellNegotiationPrefab : _chatSelectCellBouryakuViewPrefab;
                var cell = Instantiate(prefab, _content, false);
                cell.Initialize(data);
                cell.SelectButton.onClick.AddListener(() =>
                {
                    OnSelectTargetOtherGuild.SafeInvoke(data);
                    Close();
                });
            }
        }

        void ClearCurrentCandidateView()
        {
            // Walks from the last child down to index 1, so the child at index 0 is never visited.
            // The guild-chat button is skipped wherever it sits, and every other visited child
            // must carry a ChatSelectCellView.
            for (int i = _content.childCount - 1; 1 <= i; i--)
            {
                var child = _content.GetChild(i).gameObject;
                if (_guildChatSelectButton.gameObject == child)
                {
                    continue;
                }

                // The cell's Destroy also removes its online-status subscription before the object
                // goes.
                child.GetComponent<ChatSelectCellView>().Destroy();
            }
        }

        void Close()
        {
			audioSources[2].Play();
			gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }
    }
}
