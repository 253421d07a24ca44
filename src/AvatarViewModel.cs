/*
 * Drives the avatar (skin) menu UI. Start calls LoadData, which builds avatarList and
 * avatarContainer from GameDataSet avatar data joined with the player's unlock entries, and flags
 * the item matching PlayerCharacter.CurrentAvatar as equipped. Bound views read name, info, price
 * and ownership from currentAvatarItem, which SelectedIndex and SetAvatarCollectionView replace.
 * Setting EquipedIndex equips an item and reports it to the server. BuyAvatar sends purchases to
 * the server, and the reply event and the unlock dictionary's change events re-notify the
 * bindings. LoadData must run before any collection view or index setter, since those read
 * avatarList.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using Gravity.DataBinding;
using Gravity.ColorRoad;

public class AvatarViewModel : BindableMonoBehaviour {
    /// <summary>
    /// Key under which Start registers this object with BindingManager.
    /// </summary>
    public const string BindName = "AvatarViewModel";

    //选择的物品Index
    private int selectedIndex;
    //存储选择物品Index
    private int selectingIndex;
    //当前装备物品index
    private int equipedIndex;
    //正在装备物品的Index,装备完成后更新equipedIndex;
    private int equipingIndex;
    
    //当前选中的物品
    private AvatarItemModel currentAvatarItem;
    //衣服集合
    private ObservableList<AvatarItemModel> avatarList;
    //衣服统计表
    private Dictionary<string, AvatarItemModel> avatarContainer;
    //当前装备的商品
    AvatarItemModel currentEquiped = null;

    //衣服CollectionView
    ICollectionView avatarCollectionView;
    //衣服主菜单CollectionView
    ICollectionView mainMenuCollection;

    #region Binding
    public string AvatarName {
        get
        {
            if (currentAvatarItem == null)
                return null;
            else
                return currentAvatarItem.AvatarName;
        }
    }

    public string AvatarInfo
    {
        get
        {
            if (currentAvatarItem == null)
                return null;
            else
                return currentAvatarItem.AvatarInfo;
        }
    }

    /// <summary>
    /// The price comes from GetDiamondByUnlockItemID, so a count of 50 for the item's UnlockItemID
    /// shows "50 解锁".
    /// </summary>
    public string DiamondNum
    {
        get
        {
            if (currentAvatarItem == null)
                return null;
            else
                return GetDiamondByUnlockItemID(currentAvatarItem.UnlockItemID) + " 解锁";
        }
    }

    public int SelectedIndex
    {
        get
        {
            return selectedIndex;
        }
        set
        {
            // SetProperty returns true only on a real change. The new value is used as a position
            // in avatarList, so it must lie in 0..Count-1. The four derived properties have no
            // setters, so they are notified here by hand.
            if (SetProperty(ref selectedIndex, value))
            {
                currentAvatarItem = avatarList[value];
                NotifyPropertyChanged("AvatarName");
                NotifyPropertyChanged("AvatarInfo");
                NotifyPropertyChanged("DiamondNum");
                NotifyPropertyChanged("IsBuyThisAvatar");
            }
        }
    }

    /// <summary>
    /// Read by the right-swipe command's CanExecute.
    /// </summary>
    public int SelectingIndex
    {
        get
        {
            return selectingIndex;
        }
        set
        {
            SetProperty(ref selectingIndex, value);
        }
    }

    public int EquipedIndex
    {
        get
        {
            return equipedIndex;
        }
        set
        {
            // An unchanged value returns early, so re-sending the same index does not re-equip or
            // call the server.
            if(!SetProperty(ref equipedIndex, value))
            {
                return;
            }
            // Matches on each item's Index property, not its list position. If no item matches,
            // the field still changes but nothing is equipped.
            foreach(var iter in avatarList)
            {
                if(iter.Index != value)
                {
                    continue;
                }

                OnSelectItem(iter);
                break;
            }
        }
    }

    /// <summary>
    /// Set to the Index of the equipped item whenever the main menu view is attached or refreshed.
    /// </summary>
    public int EquipingIndex
    {
        get
        {
            return equipingIndex;
        }
        set
        {
            SetProperty(ref equipingIndex, value);
        }
    }

    public bool IsBuyThisAvatar
    {
        get
        {
            return currentAvatarItem != null ? currentAvatarItem.IsUnlcok : false;
        }

    }
    public ObservableList<AvatarItemModel> AvatarList
    {
        get
        {
            return avatarList;
        }
        set
        {
            SetProperty(ref avatarList, value);
        }
    }

    public ICollectionView AvatarCollectionView
    {
        set
        {
            SetAvatarCollectionView(value);
        }
    }

    public ICollectionView MainMenuCollection
    {
        set
        {
            SetMainMenuCollectionView(value);
        }
    }
    #endregion

    #region Command
    /// <summary>
    /// 主菜单选择物品右滑命令
    /// </summary>
    public ICommand MainMenuAvatarRightCommand { get; set; }
    /// <summary>
    /// 购买物品
    /// </summary>
    public ICommand BuyAvatarCommand { get; set; }
    /// <summary>
    /// 退出皮肤菜单
    /// </summary>
    public ICommand ExitAvatarPanel { get; set; }
    #endregion

    private static AvatarViewModel instance = null;

    /// <summary>
    /// Returns the cached object, or searches the scene after OnDisable cleared it. The result can
    /// be null when no enabled instance exists.
    /// </summary>
    public static AvatarViewModel Instance
    {
        get
        {
            if(!instance)
            {
                instance = FindObjectOfType(typeof(AvatarViewModel)) as AvatarViewModel;
                if (!instance)
                {
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	void Start () {
        
        // Runs first so the list exists before bindings or commands touch it.
        LoadData();

        MainMenuAvatarRightCommand = new RelayCommand(() =>
        {
        }, () =>
        {
            // Enabled while there is an item to the right. For example, with 5 items in the view
            // it is enabled for SelectingIndex 0 to 3. avatarCollectionView must already be set
            // when this is queried.
            return SelectingIndex < avatarCollectionView.Count - 1;
        });

        ExitAvatarPanel = new RelayCommand(() =>
        {
            ScreenManagerEx.Instance.PopState();            
        });

        BuyAvatarCommand = new RelayCommand(BuyAvatar);

        // This subscription and the two registrations below are undone in OnDestroy.
        ClientService.Instance.ReplyUnlockItemsEvent += Instance_ReplyUnlockItemsEvent;

        BindingManager.Instance.AddSource(this, BindName);

        BagManager.Instance.UnlockItemDictionary.CollectionChanged += UnlockItemDictionary_CollectionChanged;
	}
    


    /// <summary>
    /// Only Add events are handled. Keys that are not avatars are skipped.
    /// </summary>
    private void UnlockItemDictionary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (var item in e.NewItems)
            {
                KeyValuePair<string, UnlockItem> keyValuePair = (KeyValuePair<string, UnlockItem>)item;
                if(!avatarContainer.ContainsKey(keyValuePair.Key))
                {
                    continue;
                }
                // Updates the shared model in place, so avatarList and every view over it see the
                // new unlock state.
                avatarContainer[keyValuePair.Key].UpdateMessage(keyValuePair.Value);
            }
            // Writes the field directly, bypassing SetProperty. The NotifyAllPropertiesChanged
            // call that follows is what pushes the update to the bindings.
            selectingIndex = selectedIndex;
            NotifyAllPropertiesChanged();
            // Runs only when a main menu view is bound. Refresh re-applies FilterItem and
            // MainMenuSort so newly unlocked items appear. If several items were flagged as
            // equipped, the last one wins.
            if (mainMenuCollection != null)
            {
                mainMenuCollection.Refresh();
                foreach (var iter in avatarList)
                {
                    if(iter.IsEquiped)
                    {
                        EquipingIndex = iter.Index;
                    }
                }
            }
        }
    }

    //置空
    void OnDisable()
    {
        // Awake runs once per object, so after re-enabling, the Instance getter's scene search
        // restores the reference.
        instance = null;
    }


    void OnDestroy()
    {
        ClientService.Instance.ReplyUnlockItemsEvent -= Instance_ReplyUnlockItemsEvent;

        BagManager.Instance.UnlockItemDictionary.CollectionChanged -= UnlockItemDictionary_CollectionChanged;
        BindingManager.Instance.RemoveSource(this);
    }

    private void Instance_ReplyUnlockItemsEvent(InventoryResult result)
    {
        // Only success refreshes the bindings and plays feedback. Any other result is ignored
        // here.
        if (result == InventoryResult.Success)
        {
            NotifyPropertyChanged("AvatarName");
            NotifyPropertyChanged("AvatarInfo");
            NotifyPropertyChanged("DiamondNum");
            NotifyPropertyChanged("IsBuyThisAvatar");
            //播放购买成功的粒子效果
            ParticleController.Instance.PlayUnlockfx();
            //播放购买音效
            GameAudioManager.Instance.PlaySingleAudio("UnlockStory");
        }
    }

    #region Command
    /// <summary>
    /// Ownership is checked before the balance, so an owned skin never shows the shortage box. The
    /// purchase result arrives later through ReplyUnlockItemsEvent.
    /// </summary>
    void BuyAvatar()
    {
        // Needs a non-null currentAvatarItem. The price is read before the ownership check.
        string id = currentAvatarItem.AvatarItemID;
        ItemType itemType = currentAvatarItem.AvatarItemType;
        int diamond = GetDiamondByUnlockItemID(currentAvatarItem.UnlockItemID);
        if (BagManager.Instance.InventoryMsg.UnlockItems.ContainsKey(id))
        {
            return;
        }

        //Gold is diamond;
        if (PlayerCharacter.Instance.Gold < diamond)
        {
            MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
            args.messageText = "钻石不足";
            // The callback only closes the box, whatever button was pressed.
            args.resultCallback = OnMessageBoxResult;
            MessageBoxManager.Instance.Open("HintMessageBox", args);
            return;
        }

        // No Gold is deducted here. State changes arrive later through the unlock dictionary and
        // the reply event.
        ClientService.Instance.ServerService.UnlockItems(id, itemType, diamond);
    }

    void OnMessageBoxResult(MessageBoxResult result)
    {
        MessageBoxManager.Instance.CloseCurrentMessagebox(true);
    }
    #endregion

    #region InitialData
    //加载数据
    void LoadData()
    {
        // Each call rebuilds both collections. avatarContainer maps the avatar data key to the
        // same model instance held in the list.
        avatarList = new ObservableList<AvatarItemModel>();

        avatarContainer = new Dictionary<string, AvatarItemModel>();

        foreach(var iter in GameDataSet.Instance.avatarDataDictionary)
        {
            AvatarItemModel addModel = null;
            UnlockItem unlockItem;
            // For an avatar the player does not own, unlockItem stays null and the model is built
            // with null.
            BagManager.Instance.UnlockItemDictionary.TryGetValue(iter.Key, out unlockItem);
            addModel = new AvatarItemModel(iter.Value, unlockItem);
            if (PlayerCharacter.Instance.CurrentAvatar == iter.Key)
            {
                addModel.IsEquiped = true;
                currentEquiped = addModel;
            }
            avatarList.Add(addModel);
            avatarContainer.Add(iter.Key, addModel);
        }
        // Expects at least one avatar entry in GameDataSet.
        currentAvatarItem = avatarList[0];
    }


    /// <summary>
    /// The previous item's flag is cleared and the new one set before the server call, so the UI
    /// changes without waiting for a reply.
    /// </summary>
    void OnSelectItem(AvatarItemModel itemModel)
    {
        if(currentEquiped != null)
        {
            currentEquiped.IsEquiped = false;
            currentEquiped = itemModel;
        }
        currentEquiped = itemModel;
        currentEquiped.IsEquiped = true;
        ClientService.Instance.ServerService.SelectPlayerAvatar(itemModel.AvatarItemID);
    }

    int GetDiamondByUnlockItemID(string item)
    {
        CurrencyUnlockData currencyUnlockData = null;
        GameDataSet.Instance.currencyUnlockDataDictionary.TryGetValue(item, out currencyUnlockData);

        return currencyUnlockData.count;
    }
    #endregion

    #region SortFunction
    /// <summary>
    /// Detaches the delegates from the old view before swapping, so the old view stops calling back
    /// into this object.
    /// </summary>
    void SetAvatarCollectionView(ICollectionView value)
    {
        if (avatarCollectionView != null)
        {
            avatarCollectionView.Sort = null;
            avatarCollectionView.Filter = null;
        }

        avatarCollectionView = value;

        if (avatarCollectionView != null)
        {
            avatarCollectionView.Sort = SortItem;
            avatarCollectionView.Filter = AvartarMenuFilter;
        }

        RefreshCollectionView();

        // Selects the item whose Index is 0, not position 0. If none has it, the result is null,
        // and the bound properties then return null or false.
        currentAvatarItem = avatarList.FirstOrDefault(x => x.Index == 0);

        NotifyAllPropertiesChanged();
    }

    void RefreshCollectionView()
    {
        if (avatarCollectionView != null)
        {
            avatarCollectionView.Refresh();
        }
    }


    /// <summary>
    /// Main menu filter: keeps only items with IsUnlcok set.
    /// </summary>
    bool FilterItem(object obj)
    {
        var item = obj as AvatarItemModel;
        return item.IsUnlcok;
    }

    bool AvartarMenuFilter(object obj)
    {
        var item = obj as AvatarItemModel;
        // The skin menu needs both IsUnlcok and an IsLock value other than UnlockType.None.
        return item.IsUnlcok && item.IsLock != UnlockType.None;
    }

    int SortItem(object arg1, object arg2)
    {
        // Uses string.CompareTo, which compares culture-sensitively, so IDs are ordered as text,
        // not numerically.
        return (arg1 as AvatarItemModel).AvatarItemID.CompareTo((arg2 as AvatarItemModel).AvatarItemID);
    }

    /// <summary>
    /// Puts IsUnlcok items before the rest. Items on the same side return 0 and keep whatever order
    /// the view gives equal items.
    /// </summary>
    int MainMenuSort(object left, object right)
    {
        var avatarLeft = left as AvatarItemModel;
        var avatarRight = right as AvatarItemModel;

        if (avatarLeft.IsUnlcok && !avatarRight.IsUnlcok)
        {
            return -1;
        }
        if (!avatarLeft.IsUnlcok && avatarRight.IsUnlcok)
        {
            return 1;
        }
        return 0;
    }

    void SetMainMenuCollectionView(ICollectionView value)
    {
        if (mainMenuCollection != null)
        {
            mainMenuCollection.Filter = null;
            mainMenuCollection.Sort = null;
        }

        mainMenuCollection = value;

        // A null view leaves the old one detached and skips the equip lookup.
        if (mainMenuCollection == null)
        {
            return;
        }
        mainMenuCollection.Sort = MainMenuSort;
        mainMenuCollection.Filter = FilterItem;
        mainMenuCollection.Refresh();

        foreach (var iter in avatarList)
        {
            if (iter.IsEquiped)
            {
                EquipingIndex = iter.Index;
            }
        }
    }
    #endregion

    /// <summary>
    /// debug use only
    /// </summary>
    [ContextMenu("EnterAvatar")]
    public void EnterAvatarPanel()
    {
        // Exposed through ContextMenu so it can be run from the component's inspector menu.
        ScreenManagerEx.Instance.PushState("SkinMenu");
    }
}
