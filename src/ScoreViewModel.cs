using System.Linq;
using UnityEngine;
using Gravity.DataBinding;
using Gravity.ColorRoad;

/// <summary>
/// The round's score board: one PlayerRewardModel a hole, ranked by score (equal scores keep the
/// order the holes joined in). The hole in the lead wears the medal. At the end of the round the
/// ranks are fixed and each hole's rewards are worked out from its score: exp and gold each equal
/// to the score. Once settled, the board no longer changes.
/// </summary>
public class ScoreViewModel : BindableMonoBehaviour
{
    public const string BindName = "ScoreViewModel";

    private readonly ObservableList<PlayerRewardModel> rankList = new ObservableList<PlayerRewardModel>();
    public ObservableList<PlayerRewardModel> RankList
    {
        get { return rankList; }
    }

    private int playerScore;
    public int PlayerScore
    {
        get { return playerScore; }
        set { SetProperty(ref playerScore, value); }
    }

    /// <summary>
    /// The settlement menu's button back to the main menu.
    /// </summary>
    public ICommand BackMainMenu { get; set; }

    private string playerName;
    private string leaderName;
    private bool isSettled;

    private static ScoreViewModel instance;
    public static ScoreViewModel Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<ScoreViewModel>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        BackMainMenu = new RelayCommand(() => SceneLoaderManager.LoadScene("MainMenu"));
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    public void SetPlayerInfo(string name, int score)
    {
        playerName = name;
        PlayerScore = score;
    }

    public void AddBalckHoleInfo(string name, int score)
    {
        rankList.Add(new PlayerRewardModel { PlayerName = name, Score = score });
        Rank();
    }

    /// <summary>
    /// Adds to a hole's score and ranks again; a new leader gets the medal. Nothing after the settlement.
    /// </summary>
    public void UpdateBalckHoleInfo(string name, int addScore)
    {
        var model = rankList.FirstOrDefault(item => item.PlayerName == name);
        if (model == null || isSettled)
        {
            return;
        }
        model.Score += addScore;
        if (name == playerName)
        {
            PlayerScore = model.Score;
        }
        Rank();
        var leader = rankList.First(item => item.RankNumber == 1).PlayerName;
        if (leader != leaderName)
        {
            leaderName = leader;
            LevelItemManager.Instance.UpdateTopHoleMedal(leader);
        }
    }

    /// <summary>
    /// Fixes the final ranks and rewards, and hands the player's to RewardGetter and the server.
    /// </summary>
    public void GetSettlementRank()
    {
        isSettled = true;
        Rank();
        foreach (var model in rankList)
        {
            model.ExpNumber = model.Score;
            model.RewardNumber = model.Score;
        }
        var player = rankList.FirstOrDefault(item => item.PlayerName == playerName);
        if (player == null)
        {
            return;
        }
        RewardGetter.Instance.SetRankRewardInfo(player.RankNumber, player.ExpNumber, player.RewardNumber);
        ClientService.Instance.ServerService.SettleRound(player.RankNumber, player.ExpNumber, player.RewardNumber);
    }

    private void Rank()
    {
        var ranked = rankList.OrderByDescending(item => item.Score).ToList();
        for (int i = 0; i < ranked.Count; i++)
        {
            ranked[i].RankNumber = i + 1;
        }
    }
}
