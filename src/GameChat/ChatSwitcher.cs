/*
 * Chooses which kind of target list the select view shows and fills it from the model.
 * ClearAndAShow records the list type, sets the matching header and clears the view. The three
 * update methods fill the view only when their type matches that record, so a model refresh for
 * another list type adds nothing. Initialize must run first, because it wires the view's selection
 * events to the model's current display chat.
 */
using System.Linq;
using UnityEngine;

namespace GameChat
{
    public class ChatSwitcher : MonoBehaviour
    {
        public enum ChatType
        {
            Private,
            Bouryaku,
            Negotiation
        }

        [SerializeField] ChatSelectView _chatSelectView;
        ChatModel _model;
        /// <summary>
        /// Defaults to Private, the first enum value, until ClearAndAShow is called.
        /// </summary>
        ChatType _currentDisplaySwitcherType;

        public void Initialize(ChatModel model)
        {
            _model = model;
            // Each method group binds to the CurrentDisplayChat object present at this moment;
            // replacing that object on the model later does not redirect these handlers.
            _chatSelectView.OnSelectGuildChat += _model.CurrentDisplayChat.OpenMyGuildChat;
            _chatSelectView.OnSelectTargetUser += _model.CurrentDisplayChat.OpenPrivateChat;
            _chatSelectView.OnSelectTargetOtherGuild += _model.CurrentDisplayChat.OpenOtherGuildChat;
        }

        public void ClearAndAShow(ChatType chatType)
        {
            _currentDisplaySwitcherType = chatType;
            var headerText = string.Empty;
            switch (chatType)
            {
                case ChatType.Private:
                    headerText = ChatSelectView.HEADER_TEXT_PRIVATE_CHAT;
                    break;
                case ChatType.Bouryaku:
                    headerText = ChatSelectView.HEADER_TEXT_BOURYAKU_CHAT;
                    break;
                case ChatType.Negotiation:
                    headerText = ChatSelectView.HEADER_TEXT_NEGOTIATION_CHAT;
                    break;
                // Any other value leaves the header empty.
                default:
                    break;
            }
            _chatSelectView.ClearAndShow(headerText);
        }

        public void Show()
        {
            // Reopens without clearing, so the existing cells stay.
            _chatSelectView.Open();
        }

        /// <summary>
        /// ターゲット候補リスト更新(個人チャットのリスト)
        /// </summary>
        public void UdpateTargetCandidateUser()
        {
            if (_currentDisplaySwitcherType != ChatType.Private)
            {
                return;
            }
            _chatSelectView.UpdateTargetCandidate(_model.ChatTargetUserDataList);
        }

        /// <summary>
        /// ターゲット候補リスト更新(諜報チャットのリスト)
        /// </summary>
        public void UdpateTargetCandidateBouryaku()
        {
            if (_currentDisplaySwitcherType != ChatType.Bouryaku)
            {
                return;
            }
            // Keeps only Espionage entries; ToArray supplies the IList that the view's overload
            // takes.
            _chatSelectView.UpdateTargetCandidate(_model.ChatOtherGuildDataList.Where(x => x.Type == ChatOtherGuildData.ChatType.Espionage).ToArray());
        }

        /// <summary>
        /// ターゲット候補リスト更新(交渉チャットのリスト)
        /// </summary>
        public void UpdateTargetCandidateNegotiation()
        {
            if (_currentDisplaySwitcherType != ChatType.Negotiation)
            {
                return;
            }

            _chatSelectView.UpdateTargetCandidate(_model.ChatOtherGuildDataList.Where(x => x.Type == ChatOtherGuildData.ChatType.Negotiation).ToArray());
        }
    }
}
