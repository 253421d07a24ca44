/*
 * A scene singleton that holds a map from Collider to IItemsDataInfo, which is created in Awake.
 * Instance falls back to a scene search, and the reference is cleared on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsDataInfoGetter : MonoBehaviour
{
    public Dictionary<Collider, IItemsDataInfo> itemsDataInfoDictionary;
    private static ItemsDataInfoGetter instance;
    public static ItemsDataInfoGetter Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ItemsDataInfoGetter)) as ItemsDataInfoGetter;
                if (!instance)
                    Debug.Log("Can not find ItemsDataInfoGetter instance");
            }
            return instance;
        }
    }
    void Awake()
    {
        instance = this;
        // Each Awake replaces the dictionary with a new, empty one.
        itemsDataInfoDictionary = new Dictionary<Collider, IItemsDataInfo>();
    }
    void OnDisable()
    {
        instance = null;
    }
}
