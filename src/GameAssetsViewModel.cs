using UnityEngine;
using System.Collections.Generic;
using Gravity.DataBinding;
using Gravity.ColorRoad;

/// <summary>
/// 游戏仓库视图模型。
/// </summary>
public class GameAssetsViewModel : BindableMonoBehaviour
{
	/// <summary>
	/// Binding key under which this view model is registered with BindingManager in Start and
	/// removed in OnDestroy.
	/// </summary>
	public const string BindName = "GameAssetsViewModel";

	private GameAssetState currentState;

	private GameAsstesItemModel currentItemModel;

	private ICollectionView collectionView;

	private ObservableList<GameAsstesItemModel> gameAssetsList;

	/// <summary>
	/// 当前状态
	/// </summary>
	public GameAssetState CurrentState
	{
		get
		{
			return currentState;
		}
		set 
		{
			// The collection view is refreshed only when the state actually changes, so FilterItem
			// reruns against the new category.
			if(SetProperty<GameAssetState>(ref currentState, value, "CurrentState"))
			{
				if(collectionView != null)
				{
					collectionView.Refresh();
				}
			}
		}	
	}

	/// <summary>
	/// 资产的名称。
	/// </summary>
	public string AssetName
	{
		get
		{
			if(currentItemModel == null)
			{
				return null;
			}

			else
			{
				return currentItemModel.AssetName;
			}
		}
	}

	/// <summary>
	/// 大图的名称。
	/// </summary>
	public string BigAssetImageName
	{
		get
		{
			if(currentItemModel == null)
			{
				return null;
			}
			
			else
			{
				return currentItemModel.BigImageName;
			}
		}
	}

	/// <summary>
	/// 资产的说明。
	/// </summary>
	public string AssetInfo
	{
		get
		{
			if(currentItemModel == null)
			{
				return null;
			}

			else
			{
				return currentItemModel.AssetInfo;

			}
		}
	}

	/// <summary>
	/// 影子图片的名称。
	/// </summary>
	public string ShadowAssetName
	{
		get
		{
			if(currentItemModel == null)
			{
				return null;
			}

			else
			{
				return currentItemModel.ShadowImageName;
				
			}
		}
	}

	/// <summary>
	/// 解锁资产需要的金票数。
	/// </summary>
	public string UnlockDiamond
	{
		get
		{
			if(currentItemModel == null)
			{
				return null;
			}

			else
			{
				// Shows the price looked up from the unlock data table followed by the unlock
				// label, e.g. a count of 50 gives "50 解锁".
				return GetDiamondByUnlockItemID(currentItemModel.UnlockItemID) + " 解锁";
			}

		}
	}

	/// <summary>
	/// 资产是否解锁。
	/// </summary>
	/// <value><c>true</c> if is asset unlock; otherwise, <c>false</c>.</value>
	public bool IsAssetUnlock
	{
		get
		{
			if(currentItemModel != null)
			{
				return currentItemModel.IsUnlock;
			}

			return false;
		}
	}

	/// <summary>
	/// 游戏仓库的列表。
	/// </summary>
	public ObservableList<GameAsstesItemModel> GameAssetsList
	{
		get 
		{
			return gameAssetsList;
		}
		set 
		{
			SetProperty<ObservableList<GameAsstesItemModel>>(ref gameAssetsList, value, "GameAssetsList");
		}
	}

	/// <summary>
	/// 浏览器视图，设置它时，会对本地变量列表的 Filter 或 Sort 进行初始化。
	/// </summary>
	/// <value>The catalog browser collection view.</value>
	public ICollectionView CollectionView
	{
		// Write-only: assigning a view swaps the filter from the previous view to the new one and
		// refreshes it.
		set
		{
			SetGameAssetsCollectionView(value);
		}
	}

	/// <summary>
	/// 解锁资产道具的按钮。
	/// </summary>
	/// <value>The unlock assets.</value>
	public ICommand UnlockAssets { get; set; }

	/// <summary>
	/// 返回主页面的按钮
	/// </summary>
	/// <value>The back main menu.</value>
	public ICommand BackMainMenu { get; set; }

	/// <summary>
	/// 点击建筑物切换按钮
	/// </summary>
	/// <value>The on click building toggle.</value>
	public ICommand OnClickBuildingToggle { get; set; }

	/// <summary>
	/// 点击植物切换按钮
	/// </summary>
	/// <value>The on click plant toggle.</value>
	public ICommand OnClickPlantToggle { get; set; }

	/// <summary>
	/// 点击汽车切换按钮
	/// </summary>
	/// <value>The on click car toggle.</value>
	public ICommand OnClickCarToggle { get; set; }

	/// <summary>
	/// 点击人物切换按钮
	/// </summary>
	/// <value>The on click people toggle.</value>
	public ICommand OnClickPeopleToggle { get; set; }

	/// <summary>
	/// 视图模型的单例。
	/// </summary>
	private static GameAssetsViewModel instance;
	public static GameAssetsViewModel Instance
	{
		get
		{
			// The Unity null check is true both for a never-set field and for a destroyed object,
			// so a scene search then refills the cache.
			if(!instance)
			{
				instance = GameObject.FindObjectOfType(typeof(GameAssetsViewModel)) as GameAssetsViewModel;
			}
			
			return instance;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Awake runs before any Start, so other scripts can reach Instance without the scene
		// search.
		instance = this;
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// Cleared when disabled, so the next Instance call searches the scene again.
		instance = null;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// The list is built before the commands and the binding source are registered, so the
		// first binding pass sees filled data.
		LoadGameAssetsData();

		//点击解锁资产按钮事件
		UnlockAssets = new RelayCommand(UnlockAsstesItem, CanUnlockAsstes);

		//点击返回主页菜单事件
		BackMainMenu = new RelayCommand(() =>
		                {
			// Leaving the screen resets the category to Building, deselects the item and re-points
			// the detail panel at the first entry before popping the screen state.
			CurrentState = GameAssetState.Building;
			currentItemModel.IsSelect = false;
			ReturnInitialState();
			ScreenManagerEx.Instance.PopState();
		});

		//点击建筑物切换按钮
		OnClickBuildingToggle = new RelayCommand(() =>
		                                         {
			CurrentState = GameAssetState.Building;
		});

		//点击汽车切换按钮
		OnClickCarToggle = new RelayCommand(() =>
		                                    {
			CurrentState = GameAssetState.Car;
		});

		//点击植物切换按钮
		OnClickPlantToggle = new RelayCommand(() =>
		                                      {
			CurrentState = GameAssetState.Plant;
		});

		//点击人物切换按钮
		OnClickPeopleToggle = new RelayCommand(() =>
		                                       {
			CurrentState = GameAssetState.People;
		});

		// Unsubscribed in OnDestroy; both calls must stay paired or the handler keeps this object
		// referenced after it is destroyed.
		ClientService.Instance.ReplyUnlockItemsEvent += Instance_ReplyUnlockItemsEvent;

		BindingManager.Instance.AddSource(this, BindName);
	}

	/// <summary>
	/// 回到初始状态
	/// </summary>
	private void ReturnInitialState()
	{
		// Needs at least one entry; an empty list throws here.
		currentItemModel = gameAssetsList[0];
		NotifyRelatedPropertyChanged();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		ClientService.Instance.ReplyUnlockItemsEvent -= Instance_ReplyUnlockItemsEvent;

		BindingManager.Instance.RemoveSource(this);
	}

	/// <summary>
	/// Instance_s the reply unlock items event.
	/// </summary>
	/// <param name="result">Result.</param>
	private void Instance_ReplyUnlockItemsEvent(InventoryResult result)
	{
		//如果服务器返回
		if(result == InventoryResult.Success)
		{
			// On success only the price text and unlock flag are refreshed; the item model was
			// already marked unlocked when the request was sent.
			NotifyPropertyChanged("UnlockDiamond");
			NotifyPropertyChanged("IsAssetUnlock");
		}

		//服务器返回购买过这个物品
		else if(result == InventoryResult.AlreadyBought)
		{
			Debug.Log("have bought.");
		}
	}

	#region 加载游戏市场模块数据

	/// <summary>
	/// 加载游戏仓库数据。
	/// </summary>
	private void LoadGameAssetsData()
	{
		// Set through the field, not the property, so no refresh or change notice fires before a
		// view is bound.
		currentState = GameAssetState.Building;

		gameAssetsList = new ObservableList<GameAsstesItemModel>();
		foreach (KeyValuePair<string, AssetsData> pair in GameDataSet.Instance.assetsDataDictionary)
		{
			GameAsstesItemModel itemModel = new GameAsstesItemModel(pair.Value);

			//如果是解锁状态
			if(BagManager.Instance.UnlockItemDictionary.ContainsKey(pair.Key))
			{
				itemModel.IsUnlock = true;
				itemModel.SetColor = "Unlock";
			}

			//如果是未解锁状态
			else
			{
				itemModel.IsUnlock = false;
			}

			itemModel.BgImageName = "Btn_tujian_weixuanzhong";
			itemModel.AssetImageName = pair.Value.IconName;

			// The lambda captures this loop's own itemModel, so each entry selects itself.
			itemModel.SelectCommand = new RelayCommand(() =>
			                                           {
				OnSelectItem(itemModel);
			});

			gameAssetsList.Add(itemModel);

			// Runs on every pass but always picks the first entry; with an empty dictionary
			// currentItemModel stays unset.
			currentItemModel = gameAssetsList[0];
		}
	}

	/// <summary>
	/// 当仓库列表选中项被改变时触发
	/// </summary>
	private void OnSelectItem(GameAsstesItemModel itemModel)
	{
		// The previous selection is cleared first so at most one entry shows as selected.
		if(currentItemModel != null)
		{
			currentItemModel.IsSelect = false;
		}

		currentItemModel = itemModel;
		currentItemModel.IsSelect = true;
		NotifyRelatedPropertyChanged();
	}


	/// <summary>
	/// 通知当前选中项相关的属性已改变
	/// </summary>
	private void NotifyRelatedPropertyChanged()
	{
		// These names must match the property names exactly, or bound views keep showing the old
		// item.
		NotifyPropertyChanged("AssetName");
		NotifyPropertyChanged("AssetInfo");
		NotifyPropertyChanged("BigAssetImageName");
		NotifyPropertyChanged("ShadowAssetName");
		NotifyPropertyChanged("UnlockDiamond");
		NotifyPropertyChanged("IsAssetUnlock");
	}

	/// <summary>
	/// Gets the diamond by unlock item I.
	/// </summary>
	/// <returns>The diamond by unlock item I.</returns>
	/// <param name="item">Item.</param>
	int GetDiamondByUnlockItemID(string item)
	{
		CurrencyUnlockData data = null;
		GameDataSet.Instance.currencyUnlockDataDictionary.TryGetValue(item, out data);
		// If the unlock ID has no entry in the table, data stays null and this line throws.
		return data.count;
	}

	#endregion

	/// <summary>
	/// Unlocks the asstes item.
	/// </summary>
	private void UnlockAsstesItem()
	{
		string itemID = currentItemModel.AssetItemID;

		//道具类型
		ItemType itemType = currentItemModel.ItemState;

		//需要解锁该物品需要的金币数
		int goldCount = GetDiamondByUnlockItemID(currentItemModel.UnlockItemID);

		//如果不能解锁资产
		if(!currentItemModel.IsCanUnlock
		   //如果金币不够解锁不了
		   || PlayerCharacter.Instance.Gold < goldCount
		   //如果背包里面已经有这个物品
		   || BagManager.Instance.InventoryMsg.UnlockItems.ContainsKey(itemID))
		{
			return;
		}

		//播放资产解锁粒子特效
		ParticleController.Instance.PlayUnlockAssetsfx();

		//播放“拆开卡包”音效
		GameAudioManager.Instance.PlaySingleAudio("UnlockStory");

		//发送服务器解锁资产请求
		ClientService.Instance.ServerService.UnlockItems(itemID, itemType, goldCount);
		// Marked unlocked locally as soon as the request is sent, without waiting for the server
		// reply.
		currentItemModel.IsUnlock = true;
		currentItemModel.SetColor = "Unlock";
	}

	/// <summary>
	/// 解锁按钮是否能被点击。
	/// </summary>
	/// <returns><c>true</c>, if can unlock asstes was ised, <c>false</c> otherwise.</returns>
	private bool CanUnlockAsstes()
	{
		return true;
	}

	#region 游戏市场相关方法

	/// <summary>
	/// 设置浏览器视图，如果设置过程中需要对本地变量列表的 Filter 或 Sort 进行初始化。
	/// </summary>
	/// <param name="value">Value.</param>
	private void SetGameAssetsCollectionView(ICollectionView value)
	{
		// Filter and sort are removed from the old view so it no longer calls back into this
		// object.
		if(collectionView != null)
		{
			collectionView.Sort = null;
			collectionView.Filter = null;
		}
		
		collectionView = value;
		
		if(collectionView != null)
		{
			//过滤方法
			collectionView.Filter = new System.Predicate<object>(FilterItem);
		}
		RefreshCollectionView();
	}
	
	/// <summary>
	/// 刷新浏览器视图。
	/// </summary>
	private void RefreshCollectionView()
	{
		if (collectionView != null)
		{
			collectionView.Refresh();
		}
	}
	
	/// <summary>
	/// 过滤方法
	/// </summary>
	/// <returns><c>true</c>, if asstesItem was ismed, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	private bool FilterItem(object obj)
	{
		GameAsstesItemModel itemModel = obj as GameAsstesItemModel;
		bool result = false;

		// Plant shows items of type Equipment; any state not listed here matches nothing.
		switch(currentState)
		{
		case GameAssetState.Building:
			if(itemModel.ItemState == ItemType.Building)
			{
				result = true;
			}
			break;
		case GameAssetState.Car:
			if(itemModel.ItemState == ItemType.Car)
			{
				result = true;
			}
			break;	
		case GameAssetState.Plant:
			if(itemModel.ItemState == ItemType.Equipment)
			{
				result = true;
			}
			break;
		case GameAssetState.People:
			if(itemModel.ItemState == ItemType.Person)
			{
				result = true;
			}
			break;
		}
		
		return result;
	}
	
	#endregion
}
