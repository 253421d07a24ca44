/*
 * An item that stands still, with its animation Speed set to 0, and shows locked materials when it
 * is not unlocked. When destroyed it starts its spawner's respawn timer and frees its revive slot
 * for reuse.
 */
using UnityEngine;

public class StandingReviveItemInfo : ItemInfo
{
    internal StandingItemRevive standingItemRevive;
    internal int takenIndex;

    private Animator standingItemAnimator;

    protected override void OnStart()
    {
        standingItemAnimator = gameObject.GetComponentInChildren<Animator>();

        if (standingItemAnimator != null)
        {
            standingItemAnimator.SetInteger("Speed", 0);
        }

        if (!unlocked)
        {
            SetLockedItemMaterial lockedMat = GetComponent<SetLockedItemMaterial>();
            if (lockedMat)
            {
                lockedMat.SetLockedMaterial(true);
            }
        }
    }
    /// <summary>
    /// Both steps are needed for a respawn: the timer schedules it, and the freed slot is where
    /// CreateItem places it.
    /// </summary>
    private void OnDestroy()
    {
        standingItemRevive.StartTiming();
        standingItemRevive.isTakenOver[takenIndex] = false;
    }
}
