/*
 * A scene item that, on Start, turns off physics, works out whether it is unlocked, runs the
 * subclass hook OnStart and registers with LevelItemManager. Only unlocked items can start to
 * fall, and the first such fall turns physics on. Kill marks the item dead, unregisters it and
 * destroys its GameObject. Equality and hashing use the instance ID captured in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Gravity.ColorRoad;

public class ItemInfo : MonoBehaviour, IItemsDataInfo, IEqualityComparer, IEqualityComparer<ItemInfo>, IEquatable<ItemInfo>, IEatableTarget
{

    public int eatLevel;
    public int score;
    public bool isRevivable;
    public string itemId;
    public Material lockedMaterial;

    public int robotRequireSize;
    internal bool isDead;
    internal bool unlocked;
    protected float fallDownTimer;
    protected bool isFalling;

    protected Rigidbody selfRig;
    private bool posFrozen;


    public Vector3 TargetPosition
    {
        get { return transform.position; }
    }

    private int guid;

    void Start()
    {
        guid = GetInstanceID();

        selfRig = GetComponent<Rigidbody>();
        selfRig.useGravity = false;
        selfRig.isKinematic = true;
        transform.localScale = Vector3.one;
        posFrozen = true;

        // Done before OnStart, so subclasses can read unlocked there.
        unlocked = CheckUnlock(itemId);

        OnStart();

        LevelItemManager.Instance.RegisterElement(this);
    }

    protected virtual void OnStart() { }

    public int GetRewardExp()
    {
        return score;
    }
    public int GetItemLevel()
    {
        return eatLevel;
    }
    public bool GetItemState()
    {
        return isRevivable;
    }
    public virtual void ItemDie()
    {

    }
    public virtual bool StartFallDown(int layer)
    {
        if (!unlocked) return false;

        // Physics is switched on only once; later calls just set isFalling again.
        if (posFrozen)
        {
            selfRig.useGravity = true;
            selfRig.isKinematic = false;
            posFrozen = false;
        }

        isFalling = true;
        return true;
    }
    public virtual void StopFallDown(int layer)
    {
        isFalling = false;
    }
    public string GetItemId()
    {
        return itemId;
    }
    public virtual bool GetItemIsHangUp()
    {
        return false;
    }

    public virtual bool CheckUnlock(string itemId)
    {
        // An empty or null id is always unlocked, while a missing data set or dictionary means
        // locked.
        if (string.IsNullOrEmpty(itemId)) return true;

        if (GameDataSet.Instance == null) return false;
        var dict = GameDataSet.Instance.assetsDataDictionary;
        if (dict == null) return false;
        // 安全查找：如果物品不在字典中，则视为解锁
        if (!dict.TryGetValue(itemId, out var _)) return true;
        // 查询背包中的解锁状态
        if (BagManager.Instance.UnlockItemDictionary.TryGetValue(itemId, out var unlockItem))
        {
            // An entry in the bag decides the answer.
            return unlockItem.IsUnlock;
        }
        // 被明确标记为需要解锁且未解锁
        return false;
    }

    public virtual void Kill()
    {
        isDead = true;
        // Unregisters before destroying, so the manager's list stops holding the item in the same
        // call.
        LevelItemManager.Instance.UnregisterElement(this);
        Destroy(gameObject);
    }

    #region IEqualityComparer
    /// <summary>
    /// Two items are equal when they share the instance ID captured in Start; the `new` keyword
    /// hides the static object.Equals of the same shape.
    /// </summary>
    public new bool Equals(object x, object y)
    {
        return (x as ItemInfo).guid == (y as ItemInfo).guid;
    }

    public int GetHashCode(object obj)
    {
        return (obj as ItemInfo).guid.GetHashCode();
    }

    public bool Equals(ItemInfo x, ItemInfo y)
    {
        return x.guid == y.guid;
    }

    public int GetHashCode(ItemInfo obj)
    {
        return obj.guid.GetHashCode();
    }

    public bool Equals(ItemInfo other)
    {
        return guid == other.guid;
    }
    #endregion
}
