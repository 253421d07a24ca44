/*
 * A scene registry of live items and holes. ItemInfo adds itself on Start and removes itself on
 * Kill, and holes are also indexed by playerName. UpdateTopHoleMedal gives the medal to a named
 * hole when the leader changes.
 */
using System.Collections.Generic;
using UnityEngine;
public class LevelItemManager : MonoBehaviour
{
    public GameObject medal;

    internal List<ItemInfo> elementContainer;

    internal List<PlayerController> holesContainer;
    internal List<int> removedIndex;
    private PlayerController topHole = null;

    private Dictionary<string, PlayerController> holeDictionary;

    private static LevelItemManager instance;
    public static LevelItemManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LevelItemManager)) as LevelItemManager;
                if (!instance)
                    Debug.Log("Can not find LevelItemManager instance");
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        removedIndex = new List<int>();
    }
    void OnDisable()
    {
        instance = null;
    }

    public void RegisterElement(ItemInfo target)
    {
        // Created on first use, so registration works whatever the order of the Awake and Start
        // calls.
        if (elementContainer == null)
        {
            elementContainer = new List<ItemInfo>();
        }

        elementContainer.Add(target);
    }

    public void UnregisterElement(ItemInfo target)
    {
        elementContainer.Remove(target);
    }

    public void RegisterHole(PlayerController target)
    {
        if (holesContainer == null)
        {
            holesContainer = new List<PlayerController>();
            holeDictionary = new Dictionary<string, PlayerController>();
        }

        holesContainer.Add(target);
        // A second hole with the same playerName makes Dictionary.Add throw.
        holeDictionary.Add(target.playerName, target);
    }

    public void UnregisterHole(PlayerController target)
    {
        holesContainer.Remove(target);
        holeDictionary.Remove(target.playerName);
    }

    public void RemoveUnusedItem()
    {
        // Removes from elementContainer the entries at the positions held in removedIndex, in that
        // list's order.
        for (int i = removedIndex.Count, j = 0; j < i; ++j)
        {
            elementContainer.RemoveAt(removedIndex[j]);
        }
    }

    public void UpdateTopHoleMedal(string playerName)
    {
        // An unknown name makes the indexer throw KeyNotFoundException.
        var hole = holeDictionary[playerName];
        // The medal is attached only when the leader changes.
        if (hole == topHole)
        {
            return;
        }
        topHole = hole;
        topHole.AttachMedal(medal);
    }
}
