using System;
using EventExtension;
using UnityEngine;
using UnityEngine.UI;

namespace GameChat
{
    public class InputChatMessageView : MonoBehaviour
    {
        public event Action<string> OnSendMessage;
        [SerializeField] private InputField _messageInputField;
        [SerializeField] private Button _backgroundButton;
        [SerializeField] private Button _sendButton;

        public void Start()
        {
            _backgroundButton.onClick.AddListener(Hide);
            _sendButton.onClick.AddListener(() =>
            {
                // 空もしくはスペースだけのメッセージは送信を行わない。 
                var sendMessage = _messageInputField.text;
                // Whitespace-only input is rejected by Trim, so "   " is never sent.
                if (sendMessage != null && sendMessage != String.Empty 
                    && !String.IsNullOrEmpty(sendMessage)
                    && sendMessage.Trim().Length > 0)
                {
                    OnSendMessage.SafeInvoke(_messageInputField.text);
                    // The field is cleared and hidden only after a send. Rejected input stays in
                    // place for editing.
                    _messageInputField.text = String.Empty;
                    Hide();
                }
            });
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
