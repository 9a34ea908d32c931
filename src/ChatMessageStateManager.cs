/*
 * Keeps a per-channel chat alert flag as a tick count in PreviewLabs.PlayerPrefs, and a list of
 * named callbacks to run for a channel. SetState writes the current DateTime.Now ticks, or 0 on
 * reset, under the key from GetKey. GetState reads it back with 0 as the default, and
 * isAlertVisible turns a non-zero value into a one-shot true. UpdateButton runs every callback
 * registered under the channel name through RegisterUpdateAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChatMessageStateManager : MonoBehaviour
{

    /// <summary>
    /// 表示名リスト
    /// </summary>
    List<AlertButton> listAlertButton = new List<AlertButton>();

    public ChatMessageStateManager()
    {
    }

    static public ChatMessageStateManager getInstance()
    {
        // Returns null when the object is absent; an object found without the component also
        // yields null from GetComponent.
        GameObject objChatwindow = GameObject.Find("Canvas/ChatWindow");
        if (objChatwindow)
        {
            return objChatwindow.GetComponent<ChatMessageStateManager>();
        }

        return null;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Every stored key starts with this prefix, so changing it leaves earlier saved states
    /// unreachable through GetState.
    /// </summary>
    static string KEY_PREFIX = "ChatMessageState";

    public class AlertButton
    {
        public string name;
        public System.Action action;

        public AlertButton(string name, System.Action action)
        {
            this.name = name;
            this.action = action;
        }
    }

    static public string GetKey(string channelName)
    {
        return KEY_PREFIX + channelName;
    }

    static public void SetState(string channelName, bool isReset = false)
    {
        long tick = 0;
        if (!isReset)
        {
            DateTime nowDate = DateTime.Now;
            tick = nowDate.Ticks;
        }

        string key = GetKey(channelName);

        PreviewLabs.PlayerPrefs.SetLong(key, tick);
    }

    static public long GetState(string channelName)
    {
        string key = GetKey(channelName);

        return PreviewLabs.PlayerPrefs.GetLong(key, 0L);
    }

    static public bool isAlertVisible(string channelName)
    {
        long tick = GetState(channelName);
        // Reading clears the flag: after SetState("a"), the first isAlertVisible("a") returns true
        // and stores 0, and a second call returns false.
        if (tick != 0)
        {
            SetState(channelName, true);
            return true;
        }
        return false;
    }

    public void RegisterUpdateAction(string name, System.Action action)
    {
        listAlertButton.Add(new AlertButton(name, action));
    }

    public void UpdateButton(string channelName)
    {
        foreach (AlertButton alertButton in listAlertButton)
        {
            if (alertButton.name == channelName)
            {
                alertButton.action?.Invoke();
            }
        }
    }

}
