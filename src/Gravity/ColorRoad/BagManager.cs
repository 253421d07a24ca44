/*
 * Keeps the player's unlocked items in two maps that share the same UnlockItem objects: an
 * ObservableDictionary exposed for observers and the plain dictionary inside InventoryMessage. The
 * single instance is made on first use of Instance, and ClientService.Apply calls AddUnlockItem
 * for every unlocked id in each record it applies.
 */
using System.Collections.Generic;
using Gravity.DataBinding;

namespace Gravity.ColorRoad
{
    public class UnlockItem
    {
        public string ItemID;
        public bool IsUnlock;
    }

    /// <summary>
    /// The inventory as the game server sends it.
    /// </summary>
    public class InventoryMessage
    {
        public Dictionary<string, UnlockItem> UnlockItems = new Dictionary<string, UnlockItem>();
    }

    public enum InventoryResult
    {
        Success,
        AlreadyBought,
        NotEnoughGold,
    }

    /// <summary>
    /// The items the player has unlocked, by item id.
    /// </summary>
    public class BagManager
    {
        private static BagManager instance;
        public static BagManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BagManager();
                }
                return instance;
            }
        }

        private readonly ObservableDictionary<string, UnlockItem> unlockItemDictionary = new ObservableDictionary<string, UnlockItem>();
        private readonly InventoryMessage inventoryMsg = new InventoryMessage();

        public ObservableDictionary<string, UnlockItem> UnlockItemDictionary
        {
            get { return unlockItemDictionary; }
        }

        public InventoryMessage InventoryMsg
        {
            get { return inventoryMsg; }
        }

        /// <summary>
        /// The observable map decides duplicates: an id already there is skipped, so repeated
        /// records add nothing, and a new id reaches both maps together as one shared UnlockItem
        /// marked unlocked.
        /// </summary>
        internal void AddUnlockItem(string itemId)
        {
            if (unlockItemDictionary.ContainsKey(itemId))
            {
                return;
            }
            var item = new UnlockItem { ItemID = itemId, IsUnlock = true };
            inventoryMsg.UnlockItems[itemId] = item;
            unlockItemDictionary.Add(itemId, item);
        }
    }
}
