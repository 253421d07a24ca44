/*
 * Keeps the player's last rank and rewards. PlayerRankInfoRecord holds rank, experience and
 * currency. RewardGetter is a singleton that survives scene loads, stores one record, overwrites
 * it in SetRankRewardInfo and hands that same record out in GetRankRewardInfo.
 */
using UnityEngine;

public class PlayerRankInfoRecord
{
    public int rankNumber;
    public int rankExpReward;
    public int rankCurrencyReward;

    public PlayerRankInfoRecord()
    {
        rankNumber = 0;
        rankExpReward = 0;
        rankCurrencyReward = 0;
    }
}
public class RewardGetter : MonoBehaviour {

	 public PlayerRankInfoRecord rankInfoRecord;
	
	//获取实例变量
	private static RewardGetter instance = null;
	
	//实例属性，用于返回实例变量值
	public static RewardGetter Instance {
		get {
			if (!instance)
			{
				//提示目前场景没有场景控制器
				instance = FindObjectOfType(typeof(RewardGetter)) as RewardGetter;
				//如果场景控制器为空，提示没找到场景控制器
				if (!instance)
					Debug.Log("Can not find RewardGetter instance");       
			}
			//返回实例
			return instance;
		}
	}
	
	
	void Awake()
	{
		instance = this;        
		// Kept across scene loads, so the last round's record reaches the main menu.
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start () 
	{
		// The record exists only after Start, so SetRankRewardInfo must not be called before it.
		rankInfoRecord = new PlayerRankInfoRecord();
	}
	
	//置空
	void OnDisable()
    {
		instance = null;
	}

    public void SetRankRewardInfo(int rank, int exp, int currency)
    {
        rankInfoRecord.rankNumber = rank;
        rankInfoRecord.rankExpReward = exp;
        rankInfoRecord.rankCurrencyReward = currency;
    }

    public PlayerRankInfoRecord GetRankRewardInfo()
    {
        // Returns the stored instance itself, so a later SetRankRewardInfo call also changes what
        // earlier callers hold.
        return rankInfoRecord;
    }
}
