/*
 * Bindable row for one player's round result: score, rank, experience, reward, name and icon
 * names. Each setter goes through SetProperty. RankNumber also fires OnRankChanged and re-notifies
 * ShowIcon, which is derived from it.
 */
using UnityEngine;
using System;
using Gravity.DataBinding;

public class PlayerRewardModel : BindableObject {

	public enum Rank {
		None = 0,
		First,
		Second,
		Third,
	}

	public Rank ShowIcon {
		get {
			// Ranks 1 to 3 map to First, Second and Third. 0, negative values and anything above 3
			// give None.
			switch (RankNumber) {
				case 1:
					return Rank.First;	
				case 2:
					return Rank.Second;
				case 3:
					return Rank.Third;
				default:
					return Rank.None;
				
			}
		}
	}

	private int score;
	public int Score {
		get { return score; }
		set { SetProperty(ref score, value);}
	}

	private int rankNumber;
	public int RankNumber {
		get { return rankNumber; }
		set { 
			// Runs only on a real change. The callback fires before the ShowIcon notification.
			if(SetProperty(ref rankNumber, value)) {
				if(OnRankChanged != null) {
					OnRankChanged();
				}
				NotifyPropertyChanged("ShowIcon");
			}
		}
	}
	// 排名变化事件
	internal Action OnRankChanged;

	
	private int expNumber;
	public int ExpNumber {
		get { return expNumber; }
		set { SetProperty(ref expNumber, value);}
	}

	
	private int rewardNumber;
	public int RewardNumber {
		get { return rewardNumber; }
		set { SetProperty(ref rewardNumber, value);}
	}

	
	private string playerName;
	public string PlayerName {
		get { return playerName; }
		set { SetProperty(ref playerName, value);}
	}

	
	
	private string rankIcon;
	public string RankIcon {
		get { return rankIcon; }
		set { SetProperty(ref rankIcon, value);}
	}

	
	private string expIcon;
	public string ExpIcon {
		get { return expIcon; }
		set { SetProperty(ref expIcon, value);}
	}

	
	
	private string rewardBg;
	public string RewardBg {
		get { return rewardBg; }
		set { SetProperty(ref rewardBg, value);}
	}

	
	private bool isShowIcon;
}
