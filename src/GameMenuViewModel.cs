using UnityEngine;
using System.Text;
using Gravity.DataBinding;

using Gravity.ColorRoad;

/// <summary>
/// 游戏菜单视图模型。
/// </summary>
public class GameMenuViewModel : BindableMonoBehaviour
{
	const string BindName = "GameMenuViewModel";

	/// <summary>
	/// Pads minutes and seconds to two digits, e.g. 3 and 7 become "03:07".
	/// </summary>
	const string TimeFormat = "{0:00}:{1:00}";

	private int eatCount;
	private string roundTime;
	private int deathTime;
	private string killerName;
	/// <summary>
	/// One reused builder, so the round timer creates no new builder on each update.
	/// </summary>
	private StringBuilder timerBuilder = new StringBuilder();

	private int readyTime;
	private bool isReady;

	private string alarmTime;

	private MenuSwitch menuSwitcher;

	//资源加载状态
	public bool IsReady { get { return isReady; }
		set { SetProperty(ref isReady, value, "IsReady"); }
	}

	public MenuSwitch MenuSwitcher { get { return menuSwitcher; }
		set { SetProperty(ref menuSwitcher, value, "MenuSwitcher"); }
	}

	/// <summary>
	/// 当前菜单吃的次数
	/// </summary>
	/// <value>The eat count.</value>
	public int EatCount { get { return eatCount; }
		set { SetProperty(ref eatCount, value, "EatCount"); }
	}

	/// <summary>
	/// 当前局还剩余时间
	/// </summary>
	/// <value>The round time.</value>
	public string RoundTime { get { return roundTime; }
		set { SetProperty(ref roundTime, value, "RoundTime"); }
	}

	/// <summary>
	/// 死亡菜单倒计时
	/// </summary>
	/// <value>The death time.</value>
	public int DeathTime { get { return deathTime; }
		// The particles restart only when the number changes, so repeating the same second does
		// not replay the effect.
		set { if(SetProperty(ref deathTime, value, "DeathTime"))
			{
				deathParticle.Stop();
				deathParticle.Play();
			}
		}
	}

	/// <summary>
	/// 显示死亡菜单
	/// </summary>
	/// <value>The name of the killer.</value>
	public string KillerName { get { return killerName; }
		set { SetProperty(ref killerName, value, "KillerName"); }
	}

	/// <summary>
	/// Gets or sets准备菜单的倒计时
	/// </summary>
	/// <value>The ready time.</value>
	public int ReadyTime { get { return readyTime; }
		set { 
			if(SetProperty(ref readyTime, value, "ReadyTime"))
			{
				readyParticle.Stop();
				readyParticle.Play();
			}
		}
	}

	public UnityEngine.ParticleSystem readyParticle;
	public UnityEngine.ParticleSystem deathParticle;
	public UnityEngine.ParticleSystem alarmParticle;


	public string AlarmTime { get { return alarmTime; }
		set { 
			if(SetProperty(ref alarmTime, value, "AlarmTime")) {
				alarmParticle.Stop();
				alarmParticle.Play();
			}
		}
	}

	/// <summary>
	/// 游戏菜单模型的单例。
	/// </summary>
	private static GameMenuViewModel instance;
	public static GameMenuViewModel Instance
	{
		get
		{
			if(!instance)
			{
				// If no instance exists in the scene, this logs and returns null, and callers must
				// handle that.
				instance = GameObject.FindObjectOfType(typeof(GameMenuViewModel)) as GameMenuViewModel;
				if (!instance)
				{
					Debug.Log("Can not find GameMenuViewModel instance");
				}
			}

			return instance;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake() 
	{
		instance = this;
	}

	private Gravity.Platform.Android.WBServiceProvider wbProvider; 

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
		wbProvider = Gravity.Platform.Android.WBServiceProvider.Instance;
		// Set through the field, so no change notice fires before the binding source is registered
		// on the next line.
		eatCount = 0;
		BindingManager.Instance.AddSource(this, BindName);

		//游戏底部开banner
		OpenBanner();
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		instance = null;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		BindingManager.Instance.RemoveSource(this);
	}
	
	#region 游戏菜单相关方法

	/// <summary>
	/// 当前局吃的次数加1
	/// </summary>
	public void AddEatCount()
	{
		EatCount = this.eatCount + 1;
	}

	/// <summary>
	/// 更新按钮菜单的界面。
	/// </summary>
	/// <param name="minute">Minute.</param>
	/// <param name="second">Second.</param>
	public void UpdateRoundTime(int minute, int second)
	{
		// The builder is emptied before formatting, or each call would append to the previous
		// time.
		timerBuilder.Remove(0, timerBuilder.Length);
		timerBuilder.AppendFormat(TimeFormat, minute, second);
		RoundTime = timerBuilder.ToString();
	}

	#endregion

	#region 死亡菜单相关方法

	/// <summary>
	/// Shows the death menu.
	/// </summary>
	/// <param name="name">Name.</param>
	public void ShowDeathMenu(string name)
	{
		MenuSwitcher = MenuSwitch.DeathMenu;
		KillerName = name + " 吞食了你";
	}

	/// <summary>
	/// Updates the death time.
	/// </summary>
	/// <param name="second">Second.</param>
	public void UpdateDeathTime(int second)
	{
		DeathTime = second;
	}

	/// <summary>
	/// Hides the death menu.
	/// </summary>
	public void HideDeathMenu()
	{
		deathParticle.Stop();
		MenuSwitcher = MenuSwitch.None;
	}

	#endregion

	#region 游戏菜单相关方法

	/// <summary>
	/// 显示游戏菜单。
	/// </summary>
	public void ShowGamingMenu()
	{

	}

	#endregion

	#region 准备菜单相关方法

	/// <summary>
	/// 显示准备菜单
	/// </summary>
	public void ShowReadyMenu()
	{
		MenuSwitcher = MenuSwitch.ReadyMenu;
	}

	/// <summary>
	/// 更新准备菜单的倒计时
	/// </summary>
	/// <param name="second">Second.</param>
	public void UpdateReadyTime(int second)
	{
		ReadyTime = second;
	}

	/// <summary>
	/// 隐藏准备菜单
	/// </summary>
	public void HideReadyMenu()
	{
		readyParticle.Stop();
		MenuSwitcher = MenuSwitch.None;
	}

	#endregion

	#region 报警菜单相关方法

	/// <summary>
	/// 显示报警菜单的倒计时
	/// </summary>
	/// <param name="second">报警菜单的倒计时</param>
	public void ShowAlarmTimeMenu(int second)
	{
		AlarmTime = second.ToString() + "秒倒计时";
		// The text is set before the menu switch so the alarm panel shows its countdown when it
		// appears.
		MenuSwitcher = MenuSwitch.AlarmMenu;
	}

	/// <summary>
	/// 隐藏报警菜单的倒计时
	/// </summary>
	public void HideAlarmTimeMenu()
	{
		alarmParticle.Stop();
		MenuSwitcher = MenuSwitch.None;
	}

	#endregion

	#region  结算菜单相关

	public void ShowSettlementMenu()
	{
		// The bottom banner is closed and the win-level ad shown; passing false picks the WinLevel
		// category.
		MenuSwitcher = MenuSwitch.GameOverMenu;

		CloseBanner();

		OpenLevelAd(false);
	}

	public void ShowWinnerEffect()
	{
		MenuSwitcher = MenuSwitch.WinnerEffect;
	}

	#endregion

	#region 开关游戏广告

	void OpenBanner()
	{
		AdvertisementItem itemData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
		wbProvider.OpenAds(itemData.AdSceneID);
	}

	void CloseBanner()
	{
		// wbProvider is set in Start; the check covers a call that comes before Start has run.
		if(wbProvider != null)
		{
			AdvertisementItem itemData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.MainMenuBanner);
			wbProvider.CloseAds(itemData.AdSceneID);
		}
	}

	/// <summary>
	/// 开启战败的游戏广告
	/// </summary>
	void OpenBackGameAd()
	{
		Gravity.Platform.Android.WBServiceProvider wbProvider = Gravity.Platform.Android.WBServiceProvider.Instance;
		AdvertisementItem itemData = GameDataSet.Instance.GetAdvertisementItemData(AdCategory.BackGame);
			wbProvider.OpenAds(itemData.AdSceneID);
	}

	/// <summary>
	/// 开启关卡的广告
	/// </summary>
	/// <param name="isFail">If set to <c>true</c> is fail.</param>
	void OpenLevelAd(bool isFail)
	{
		Gravity.Platform.Android.WBServiceProvider wbProvider = Gravity.Platform.Android.WBServiceProvider.Instance;
		AdvertisementItem itemData = GameDataSet.Instance.GetAdvertisementItemData(isFail?AdCategory.FailLevel:AdCategory.WinLevel);
		wbProvider.OpenAds(itemData.AdSceneID);
	}

	#endregion
}
