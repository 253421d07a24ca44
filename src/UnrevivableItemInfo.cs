/*
 * An item that does not respawn and may carry hanging items of the same type. When it starts
 * falling it first releases each hanging item into normal physics. When it stops falling the
 * hanging items return to kinematic bodies with gravity off. isHangUp records whether the item
 * still hangs, and it is reported through GetItemIsHangUp.
 */
using UnityEngine;

public class UnrevivableItemInfo : ItemInfo
{
    //挂件
    public UnrevivableItemInfo[] hangItem;
    public bool isHangUp;

    protected override void OnStart()
    {
        if (!unlocked)
        {
            SetLockedItemMaterial lockedMat = GetComponent<SetLockedItemMaterial>();
            if (lockedMat)
            {
                lockedMat.SetLockedMaterial(true);
            }
        }
    }

    public override bool StartFallDown(int layer)
    {
        // The hanging items are released before the base call, so they drop even if the base
        // refuses the fall.
        HangItemsFallDown();

        return base.StartFallDown(layer);
    }

    public override void StopFallDown(int layer)
    {
        base.StopFallDown(layer);

        if (hangItem.Length > 0)
        {
            HangItemsStopFallDown();
        }
    }

    /// <summary>tagItem挂饰掉挂</summary>
    public void HangItemsFallDown()
    {
        foreach (var item in hangItem)
        {
            if (item == null) {
                continue;
            }
            // Each hanging item needs a Rigidbody. Releasing it turns on gravity and clears
            // isHangUp.
            Rigidbody rig = item.GetComponent<Rigidbody>();

            rig.isKinematic = false;
            rig.useGravity = true;
            item.isHangUp = false;
        }

    }

    /// <summary>tagItem停止掉挂</summary>
    public void HangItemsStopFallDown()
    {
        foreach (var item in hangItem)
        {
            if (item == null) { continue; }
            // Stopping freezes the hanging items again but leaves isHangUp false.
            Rigidbody rig = item.GetComponent<Rigidbody>();
            rig.isKinematic = true;
            rig.useGravity = false;
        }
    }

    public override bool GetItemIsHangUp()
    {
        return isHangUp;
    }
}
