using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens the named message box with its text; a button of the box closes it and hands its result
/// to the caller's callback.
/// </summary>
public class MessageBoxManager : MonoBehaviour
{
    public class MessageBoxArgs
    {
        public string messageText;
        public Action<MessageBoxResult> resultCallback;
    }

    public GameObject[] messageBoxes;

    private GameObject currentBox;
    private MessageBoxArgs currentArgs;

    private static MessageBoxManager instance;
    public static MessageBoxManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<MessageBoxManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public GameObject CurrentMessagebox
    {
        get { return currentBox; }
    }

    public void Open(string name, MessageBoxArgs args)
    {
        CloseCurrentMessagebox(true);
        currentBox = Array.Find(messageBoxes, box => box.name == name);
        currentArgs = args;
        var text = currentBox.GetComponentInChildren<Text>(true);
        if (text != null && args.messageText != null)
        {
            text.text = args.messageText;
        }
        currentBox.SetActive(true);
    }

    /// <summary>
    /// Hides the open box; there is no closing animation, so it always goes at once.
    /// </summary>
    public void CloseCurrentMessagebox(bool immediately)
    {
        if (currentBox != null)
        {
            currentBox.SetActive(false);
        }
        currentBox = null;
        currentArgs = null;
    }

    /// <summary>
    /// A button of the open box was pressed.
    /// </summary>
    public void OnButtonClick(MessageBoxResult result)
    {
        var args = currentArgs;
        CloseCurrentMessagebox(true);
        if (args != null && args.resultCallback != null)
        {
            args.resultCallback(result);
        }
    }
}
