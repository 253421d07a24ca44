using System;
using System.Collections.Generic;

namespace Gravity.ColorRoad
{
    public enum ItemType
    {
        Building,
        Car,
        Equipment,
        Person,
        Avatar,
    }

    /// <summary>
    /// How an item is unlocked; None for an item every player has from the start.
    /// </summary>
    public enum UnlockType
    {
        None,
        Gold,
    }

    public enum AdCategory
    {
        MainMenuBanner,
        WinLevel,
        FailLevel,
        BackGame,
        ExitGame,
    }

    public enum AdsType
    {
        Banner,
        Interstitial,
        Video,
    }

    public class Reward
    {
    }

    public class ItemReferenceData
    {
    }

    public static class ExcelSerializer
    {
        /// <summary>
        /// The spreadsheet column header a data field is read from.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class DisplayName : Attribute
        {
            public DisplayName(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }

    /// <summary>
    /// One hole level: its size, how far the camera backs off, the cumulative exp that ends the
    /// level and the exp a hole of this level is worth when eaten.
    /// </summary>
    [Serializable]
    public class HoleItemData
    {
        public int Level;
        public float HoleScale;
        public float CameraUpRate;
        public int ExpData;
        public int RewardExp;
    }

    /// <summary>
    /// The exp that takes a player through one level.
    /// </summary>
    [Serializable]
    public class PlayerLevelData
    {
        public int Level;
        public int Experience;
    }

    /// <summary>
    /// A hole skin; AvatarName also names its preview model, InGameAssetName its model in a round.
    /// </summary>
    [Serializable]
    public class AvatarData
    {
        public string ID;
        public int Index;
        public string AvatarName;
        public string AvatarInfo;
        public string InGameAssetName;
        public string UnlockItemID;
        public ItemType ItemType;
        public UnlockType UnlockType;
    }

    [Serializable]
    public class AssetsData
    {
        public string ID;
        public string AssetName;
        public string AssetInfo;
        public string IconName;
        public string BigImageName;
        public string ShadowImageName;
        public string UnlockItemID;
        public ItemType ItemType;
    }

    /// <summary>
    /// The gold price of an unlock.
    /// </summary>
    [Serializable]
    public class CurrencyUnlockData
    {
        public string ID;
        public int count;
    }

    [Serializable]
    public class GameSceneData
    {
        public string ID;
        public string SceneName;
        public string IconName;
    }
}
