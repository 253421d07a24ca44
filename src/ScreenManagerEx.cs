using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the menu scene's screens and panels by name. A pushed screen is shown over the current
/// one until it is popped; a screen's scripts start when it is first shown.
/// </summary>
public class ScreenManagerEx : MonoBehaviour
{
    public GameObject[] screens;

    private readonly Stack<GameObject> states = new Stack<GameObject>();

    private static ScreenManagerEx instance;
    public static ScreenManagerEx Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<ScreenManagerEx>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void PushState(string name)
    {
        var screen = GetScreen(name);
        screen.SetActive(true);
        states.Push(screen);
    }

    public void PopState()
    {
        if (states.Count > 0)
        {
            states.Pop().SetActive(false);
        }
    }

    public void OpenPanel(string name)
    {
        GetScreen(name).SetActive(true);
    }

    public void ClosePanel(string name)
    {
        GetScreen(name).SetActive(false);
    }

    private GameObject GetScreen(string name)
    {
        return Array.Find(screens, screen => screen.name == name);
    }
}
