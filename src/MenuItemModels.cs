using Gravity.ColorRoad;
using Gravity.DataBinding;

/// <summary>
/// An entry of the main menu's scene list.
/// </summary>
public class GameSceneItemModel : BindableObject
{
    public GameSceneItemModel(GameSceneData data)
    {
        SceneName = data.SceneName;
        IconName = data.IconName;
    }

    public string SceneName { get; private set; }
    public string IconName { get; private set; }
}

/// <summary>
/// An entry of the warehouse: an asset from the game data and whether the player has unlocked it.
/// </summary>
public class GameAsstesItemModel : BindableObject
{
    public GameAsstesItemModel(AssetsData data)
    {
        AssetItemID = data.ID;
        AssetName = data.AssetName;
        AssetInfo = data.AssetInfo;
        BigImageName = data.BigImageName;
        ShadowImageName = data.ShadowImageName;
        UnlockItemID = data.UnlockItemID;
        ItemState = data.ItemType;
    }

    public string AssetItemID { get; private set; }
    public string AssetName { get; private set; }
    public string AssetInfo { get; private set; }
    public string BigImageName { get; private set; }
    public string ShadowImageName { get; private set; }
    public string UnlockItemID { get; private set; }
    public ItemType ItemState { get; private set; }

    private bool isUnlock;
    public bool IsUnlock
    {
        get { return isUnlock; }
        set
        {
            if (SetProperty(ref isUnlock, value))
            {
                NotifyPropertyChanged("IsCanUnlock");
            }
        }
    }

    /// <summary>
    /// Only an asset not unlocked yet can be unlocked.
    /// </summary>
    public bool IsCanUnlock
    {
        get { return !isUnlock; }
    }

    private string setColor;
    public string SetColor
    {
        get { return setColor; }
        set { SetProperty(ref setColor, value); }
    }

    private bool isSelect;
    public bool IsSelect
    {
        get { return isSelect; }
        set { SetProperty(ref isSelect, value); }
    }

    private string bgImageName;
    public string BgImageName
    {
        get { return bgImageName; }
        set { SetProperty(ref bgImageName, value); }
    }

    private string assetImageName;
    public string AssetImageName
    {
        get { return assetImageName; }
        set { SetProperty(ref assetImageName, value); }
    }

    public ICommand SelectCommand { get; set; }
}

/// <summary>
/// An entry of the skin shop: a skin from the game data and whether the player owns it.
/// </summary>
public class AvatarItemModel : BindableObject
{
    public AvatarItemModel(AvatarData data, UnlockItem unlockItem)
    {
        AvatarItemID = data.ID;
        Index = data.Index;
        AvatarName = data.AvatarName;
        AvatarInfo = data.AvatarInfo;
        UnlockItemID = data.UnlockItemID;
        AvatarItemType = data.ItemType;
        IsLock = data.UnlockType;
        UpdateMessage(unlockItem);
    }

    public string AvatarItemID { get; private set; }
    public int Index { get; private set; }
    public string AvatarName { get; private set; }
    public string AvatarInfo { get; private set; }
    public string UnlockItemID { get; private set; }
    public ItemType AvatarItemType { get; private set; }
    public UnlockType IsLock { get; private set; }

    private bool isUnlcok;
    public bool IsUnlcok
    {
        get { return isUnlcok; }
        set { SetProperty(ref isUnlcok, value); }
    }

    private bool isEquiped;
    public bool IsEquiped
    {
        get { return isEquiped; }
        set { SetProperty(ref isEquiped, value); }
    }

    /// <summary>
    /// Takes the skin's unlock state from the bag's entry; no entry means not owned.
    /// </summary>
    public void UpdateMessage(UnlockItem unlockItem)
    {
        IsUnlcok = unlockItem != null && unlockItem.IsUnlock;
    }
}

/// <summary>
/// A hole followed on the in-game panel.
/// </summary>
public class FollowBlackHoleItemModel : BindableObject
{
    private string blackHoleName;
    public string BlackHoleName
    {
        get { return blackHoleName; }
        set { SetProperty(ref blackHoleName, value); }
    }

    private int blackHoleLevel;
    public int BlackHoleLevel
    {
        get { return blackHoleLevel; }
        set { SetProperty(ref blackHoleLevel, value); }
    }

    private string blackHoleIconBg;
    public string BlackHoleIconBg
    {
        get { return blackHoleIconBg; }
        set { SetProperty(ref blackHoleIconBg, value); }
    }

    private int starCount;
    public int StarCount
    {
        get { return starCount; }
        set { SetProperty(ref starCount, value); }
    }
}
