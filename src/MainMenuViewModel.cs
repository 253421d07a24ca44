/*
 * Supplies the main menu's bound data and commands. Start loads the scene list and the player's
 * level, star state, icon, experience bar and name, then creates the commands, registers with
 * BindingManager and subscribes to the platform's exit events, which OnDestroy undoes. Each frame,
 * Update checks for Escape to begin the exit flow and, when the last match granted a nonzero
 * reward, calls ExpAscendEffect. LoadPlayerData leaves a start value in ExpProgress and a target
 * in aimAscend, and ExpAscendEffect animates between them until isLastTimeAscendExp is set.
 */
using UnityEngine;
using System.Collections.Generic;
using Gravity.DataBinding;

using Gravity.ColorRoad;

/// <summary>
/// 主菜单的视图模型
/// </summary>
public class MainMenuViewModel : BindableMonoBehaviour
{
	public const string BindName = "MainMenuViewModel";

	public const string PlayerDefaultName = "游客";

	//进入游戏按钮点击后等待的时间
	public float waitTime = 0.2f;

	private bool clickSettingButton;

	/// <summary>
	/// Set once the experience animation reaches its target so that later frames skip it;
	/// LoadPlayerData resets it to false.
	/// </summary>
	private bool isLastTimeAscendExp;

	private LevelState currentLevelState;

	private float expProgress;

	/// <summary>
	/// Holds the bar's end value for the reward animation, written in LoadPlayerData and read by
	/// ExpAscendEffect.
	/// </summary>
	private float aimAscend;

	private string playerName;

	private string playerIcon;

	private string musicToggle;

	private string musicEffectToggle;

	private bool disableChangeName;
	/// <summary>
	/// 主菜单列表的数据
	/// </summary>
	private ObservableList<GameSceneItemModel> gameSceneList;
	public ObservableList<GameSceneItemModel> GameSceneList
	{
		get 
		{
			return gameSceneList;
		}
		set 
		{
			SetProperty<ObservableList<GameSceneItemModel>>(ref gameSceneList, value, "GameSceneList");
		}
	}


	/// <summary>
	/// 人物等级状态(有几颗星)
	/// </summary>
	public LevelState CurrentLevelState{
		get{
			return currentLevelState;
		}

		set{
			SetProperty(ref currentLevelState,value,"CurrentLevelState");
		}
	}

	/// <summary>
	/// 当前经验
	/// </summary>
	public string CurrentExp{

		get{
			// Appending string.Empty turns the number into text; no change notification is raised
			// for this property, so bindings read it only when they query it.
			return PlayerCharacter.Instance.PlayerMsg.CurrentLevelExp + string.Empty;}
	}

	/// <summary>
	/// 经验进度
	/// </summary>
	public float ExpProgress{
		get{ 
			return expProgress;
		}

		set{
			SetProperty(ref expProgress,value,"ExpProgress");
		}
	}

	/// <summary>
	/// 下一级需要经验
	/// </summary>
	public string NextLevelExp{

		get{
			return PlayerCharacter.Instance.NextLevelExp + string.Empty;}
	}

	public bool DisableChangeName
	{
		get
		{
			// True for any name other than the default guest name; the PlayerName setter raises
			// its change notification.
			return playerName != PlayerDefaultName;
		}
	}

	/// <summary>
	/// 玩家的用户名字。
	/// </summary>
	public string PlayerName
	{
		get 
		{
			return playerName;
		}
		set 
		{
			// The server call and the DisableChangeName notification run only when SetProperty
			// reports a change, so setting the same name again sends nothing.
			if(SetProperty<string>(ref playerName, value, "PlayerName"))
			{
				ClientService.Instance.ServerService.SetUsername(PlayerName);
				NotifyPropertyChanged("DisableChangeName");
			}
		}
	}

	/// <summary>
	/// 玩家的头像图片。
	/// </summary>
	public string PlayerIcon
	{
		get 
		{
			return playerIcon;
		}
		set 
		{
			SetProperty<string>(ref playerIcon, value, "PlayerIcon");
		}
	}

	/// <summary>
	/// 是否点击了设置按钮
	/// </summary>
	public bool ClickSettingButton
	{
		get 
		{
			return clickSettingButton;
		}
		set 
		{
			SetProperty<bool>(ref clickSettingButton, value, "ClickSettingButton");
		}
	}

	/// <summary>
	/// 玩家换装的按钮。
	/// </summary>
	/// <value>The enter avatar panel.</value>
	public ICommand EnterAvatarPanel{ get; set; }

	/// <summary>
	/// 进入主菜单的游戏的按钮
	/// </summary>
	/// <value>The enter game.</value>
	public ICommand EnterGame{ get; set; }

	/// <summary>
	/// 进入游戏仓库的按钮
	/// </summary>
	/// <value>The enter assets panel.</value>
	public ICommand EnterAssetsPanel{ get; set; }

	/// <summary>
	/// 设置启动音乐音效开关的按钮
	/// </summary>
	/// <value>The on click setting.</value>
	public ICommand OnClickSetting { get; set; }

	/// <summary>
	/// 点击关闭设置启动音乐音效开关的按钮
	/// </summary>
	/// <value>The on close setting.</value>
	public ICommand OnCloseSetting { get; set; }

	/// <summary>
	/// Ons the click else.
	/// </summary>
	/// <value>The on click else.</value>
	public ICommand OnClickElse { get; set; }

	/// <summary>
	/// 随机名字按钮
	/// </summary>
	/// <value>The random name button.</value>
	public ICommand RandomNameButton { get; set; }

	/// <summary>
	/// 点击选择当前头像的按钮
	/// </summary>
	/// <value>The choose current avatar.</value>
	public ICommand ChooseCurrentAvatar{ get; set;}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
		//载入主场景列表数据
		LoadGameSceneData();

		//载入玩家信息
		LoadPlayerData();

		//点击玩家头像按钮事件
		EnterAvatarPanel = new RelayCommand(() =>
		{
			ScreenManagerEx.Instance.PushState("SkinMenu");
		});

		//游戏主场景按钮事件
		EnterGame = new RelayCommand(() =>
		                             {
			SceneLoaderManager.LoadScene("City");
		});

		//仓库按钮事件
		EnterAssetsPanel = new RelayCommand(() =>
		                                    {
			ScreenManagerEx.Instance.PushState("GameAssetsMenu");
		});

		//点击开启音乐音效菜单
		OnClickSetting = new RelayCommand(OnClikSettingButton);

		//点击关闭音乐音效菜单
		OnCloseSetting = new RelayCommand(OnCloseSettingButton);

		//点击其它地方关闭音乐音效菜单
		OnClickElse = new RelayCommand(OnCloseSettingButton);

		//点击随机换玩家名字
		RandomNameButton = new RelayCommand(() =>
		                                    {
			// Guarded by CanChangeName, so a random name can be drawn only while the player still
			// has the default name.
			PlayerName = PlayerCharacter.Instance.GetRandomName();
		}, CanChangeName);

		// Registration comes after every command is assigned, so the source is exposed with its
		// commands already set.
		BindingManager.Instance.AddSource(this, BindName);
	

		Gravity.Platform.ServiceProviderManager gameServiceProvider = Gravity.Platform.ServiceProviderManager.Instance;

		if(gameServiceProvider != null)
		{
			// These handlers receive the platform's answer to ExitGame in GameExit and are
			// detached in OnDestroy.
			gameServiceProvider.OnGameExitComplete+=OnGameExitComplete;
			gameServiceProvider.OnShowGameExitComplete += OnShowGameExitComplete;
		}

	}

	/// <summary>
	/// Cans the index of the change.
	/// </summary>
	/// <returns><c>true</c>, if change was caned, <c>false</c> otherwise.</returns>
	bool CanChangeName()
	{
		return playerName == PlayerDefaultName;
	}
	
	bool pressEscapeKey = false;
	void Update()
	{
		// GetKeyUp fires only in the frame the key is released, so holding Escape starts the exit
		// flow once.
		if(Input.GetKeyUp(KeyCode.Escape) && !pressEscapeKey)
			GameExit();
		
		//没有取得进入结算界面的经验时不增加
		if(RewardGetter.Instance.rankInfoRecord == null)
			return;
		
		//因为如果没有取得经验值，那么RewardGetter.Instance.rankInfoRecord = new PlayerRankInfoRecord();
		if(RewardGetter.Instance.rankInfoRecord.rankCurrencyReward == 0)
			return;
		
		// Reached only when a reward record exists and its reward is nonzero.
		ExpAscendEffect();
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		BindingManager.Instance.RemoveSource(this);

		Gravity.Platform.ServiceProviderManager gameServiceProvider = Gravity.Platform.ServiceProviderManager.Instance;

		if(gameServiceProvider != null)
		{
			gameServiceProvider.OnGameExitComplete -= OnGameExitComplete;
			gameServiceProvider.OnShowGameExitComplete -= OnShowGameExitComplete;
		}
	}

	#region 加载游戏市场模块数据

	/// <summary>
	/// 加载游戏场景数据。
	/// </summary>
	private void LoadGameSceneData()
	{
		// One item per scene entry, in the dictionary's enumeration order.
		gameSceneList = new ObservableList<GameSceneItemModel>();
		foreach (KeyValuePair<string, GameSceneData> pair in GameDataSet.Instance.gameSceneDataDictionary)
		{

			GameSceneItemModel itemModel = new GameSceneItemModel(pair.Value);
			gameSceneList.Add(itemModel);
			
		}
	}


	#endregion

	#region 加载个人信息

	/// <summary>
	/// 加载个人信息。
	/// </summary>
	private void LoadPlayerData()
	{
		isLastTimeAscendExp = false;

		//下一级需要的经验值
		float nextLevelExp = 0;

		//玩家等级数据列表
		Dictionary<int, PlayerLevelData> playerLevelList = GameDataSet.Instance.playerLevelDataDictionary;

		//获得当前Exp
		float currentTotalExp = PlayerCharacter.Instance.TotalExp;


		//当前等级
		int currentLevel = 0;

		// Subtracts each level's requirement until the remainder falls short. With levels {1:100,
		// 2:200} and 150 total: 150 is at least 100, leaving 50; 50 is below 200, so nextLevelExp
		// is 200, currentLevel is 2 and progress is 0.25. If every level is passed, nextLevelExp
		// stays 0 and progress becomes 1.
		foreach (KeyValuePair<int, PlayerLevelData> pair in playerLevelList)
		{
			//获得下一级需要的经验值
			int exp = pair.Value.Experience;
			
			//获得当前pair的等级
			currentLevel = pair.Key;

			//如果玩家当前经验小于当前等级需要的经验值，就跳出循环
			//“比如玩家当前经验为0，没到第二级吧中的100的经验吧”
			if(currentTotalExp < exp)
			{
				//赋下一级所需要的
				nextLevelExp = exp ;
				
				break;
			}
			
			//减去刚刚的那一级需要的经验，在加进度条里面
			currentTotalExp -= pair.Value.Experience;
		}


		// With no reward the bar is set straight to its final value; otherwise the animation path
		// below runs.
		if(RewardGetter.Instance.rankInfoRecord.rankCurrencyReward == 0)
		{
			//计算玩家的经验进度
			ExpProgress = nextLevelExp > 0 ? currentTotalExp/nextLevelExp : 1;


		}
		else
		{
            ParticleController.Instance.PlayGoldFx();

			ExpProgress = (PlayerCharacter.Instance.PlayerMsg.CurrentLevelExp)/PlayerCharacter.Instance.NextLevelExp;

			// Example: 60 of 200 experience gives 0.3; a reward of 40 is 0.2 of the level, so the
			// bar starts at 0.1 and aimAscend becomes 0.3, the value held before the subtraction.
			aimAscend = RewardGetter.Instance.rankInfoRecord.rankCurrencyReward/PlayerCharacter.Instance.NextLevelExp;
			float lastProgress = ExpProgress;
			ExpProgress = ExpProgress-aimAscend;
			aimAscend = lastProgress;
		}

		//根据自己的等级显示对应的图片
		UpdatePlayerIcon(currentLevel);

	

		// An existing name is written to the field directly, skipping the setter's server call; a
		// missing one goes through the setter, which also sends the name and notifies
		// DisableChangeName.
		if(PlayerCharacter.Instance.PlayerName != null)
		{
			playerName = PlayerCharacter.Instance.PlayerName;
		}
		//没有就给一个默认的值
		else
		{
			PlayerName = PlayerCharacter.Instance.GetRandomName();

			ClientService.Instance.ServerService.SetUsername(PlayerName);
		}
	}

	/// <summary>
	/// 根据等级显示不同等级图片与等级状态。
	/// </summary>
	private void UpdatePlayerIcon(int figureLevel)
	{
		//得到任意图片*3 的余数
		int modNum = figureLevel % 3;

		//得到任意图片*3 的商
		int iconIndex = (figureLevel-1) / 3;


		//显示等级状态
		switch (modNum) 
		{
		// Stars come from level modulo 3: level 4 gives 1 (OneStar), level 5 gives 2 (TwoStar),
		// level 6 gives 0 (ThreeStar).
		case 0:
			CurrentLevelState = LevelState.ThreeStar;
			break;
		case 1:
			CurrentLevelState = LevelState.OneStar;
			break;
		case 2:
			CurrentLevelState = LevelState.TwoStar;
			break;
		}

		//显示对应的等级图片
		switch(iconIndex)
		{
		// The icon index is (level - 1) / 3: levels 1 to 3 use icon 01 and 4 to 6 use icon 02.
		// Level 0 also gives index 0 because integer division truncates toward zero, and levels
		// above 15 match no case, so the icon is left unchanged.
		case 0:
			PlayerIcon = "ICON_dengji_01";
			break;
		case 1:
			PlayerIcon = "ICON_dengji_02";
			break;
		case 2:
			PlayerIcon = "ICON_dengji_03";
			break;
		case 3:
			PlayerIcon = "ICON_dengji_04";
			break;
		case 4:
			PlayerIcon = "ICON_dengji_05";
			break;
		}
	}
	#endregion

	#region 音乐音效开关

	/// <summary>
	/// 切换开启/关闭音乐音效。
	/// </summary>
	private void OnClikSettingButton()
	{
		ScreenManagerEx.Instance.OpenPanel("SettingMessageBox");
	}

	/// <summary>
	/// 切换关闭音乐音效。
	/// </summary>
	private void OnCloseSettingButton()
	{
		ScreenManagerEx.Instance.ClosePanel("SettingMessageBox");
	}
	#endregion 


	#region 游戏市场相关方法

	/// <summary>
	/// 设置浏览器视图，如果设置过程中需要对本地变量列表的 Filter 或 Sort 进行初始化。
	/// </summary>
	/// <param name="value">Value.</param>
	private void SetGameAssetsCollectionView(ICollectionView value)
	{
		
		
	}
	#endregion
	/// <summary>
	/// 为点击进入游戏做的经验值提升处理
	/// </summary>
	void ExpAscendEffect()
	{
		if(isLastTimeAscendExp)
			return;
		
		//玩家下一级需要的经验
		float nextLevelExp = PlayerCharacter.Instance.NextLevelExp;
		
		// Stops once the bar is within 0.01 of the target, plays the experience effect and sets
		// the flag so the effect plays only once.
		if(aimAscend - ExpProgress < 0.01f)
		{
			ParticleController.Instance.PlayExpFx();
		isLastTimeAscendExp = true;
			return;
		}
			
		// Moves a frame-rate-scaled fraction of the remaining gap each frame, so the bar slows as
		// it nears the target.
		ExpProgress = Mathf.Lerp(ExpProgress, aimAscend, Time.deltaTime * 4);
	}
	
	
	#region 退出游戏
	
	/// <summary>
	/// 点击esc退出游戏
	/// </summary>
	void GameExit()
	{
		// The exit ad is opened before the platform exit request; the platform answers through
		// OnGameExitComplete or OnShowGameExitComplete.
		OpenExitGameAd();

		Gravity.Platform.ServiceProviderManager.Instance.ExitGame();
		pressEscapeKey = false;
	}
	
	void OnGameExitComplete(bool isExit)
	{
		// Quits only when the platform reports that the exit was confirmed.
		if(isExit)
			Application.Quit();

		pressEscapeKey = false;

	}

	void OnShowGameExitComplete()
	{
		pressEscapeKey = false;

		MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
		// Only a Yes result quits; any other result leaves the game running.
		args.resultCallback = delegate(MessageBoxResult result)
		{
			//点击左侧按钮
			if(result == MessageBoxResult.Yes)
			{
				Application.Quit();

			}
			
			
		};

		MessageBoxManager.Instance.Open("ExitMessagebox" , args);
	}

	void OpenExitGameAd()
	{
		Gravity.Platform.Android.WBServiceProvider wbProvider = Gravity.Platform.Android.WBServiceProvider.Instance;
		AdvertisementItem itemData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.ExitGame);
		wbProvider.OpenAds(itemData.AdSceneID);
	}
	
	#endregion
}
