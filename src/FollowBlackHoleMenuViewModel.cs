/*
 * Holds the bindable state for the follow-black-hole menu: a score line, a black-hole score line
 * with a visibility flag, and a list of FollowBlackHoleItemModel rows. Game code reaches it
 * through Instance and calls the public methods, which go through the property setters so bindings
 * registered under BindName in Start are notified. The list is created in Awake, so rows can be
 * added before Start.
 */
using UnityEngine;
using Gravity.DataBinding;

public class FollowBlackHoleMenuViewModel : BindableMonoBehaviour {

    private const string BindName = "FollowBlackHoleMenuViewModel";

    //获得数据显示
    private string scoreText;
    public string ScoreText
    {
        get
        {
            return scoreText;
        }
        set
        {
            SetProperty(ref scoreText, value);
        }
    }

    //黑洞吞噬玩家后得分数显示
    private string blackHoleScoreText;
    public string BlackHoleScoreText
    {
        get
        {
            return blackHoleScoreText;
        }
        set
        {
            SetProperty(ref blackHoleScoreText, value);
        }
    }

    //黑洞吞噬玩家后得分是否显示
    private bool isShowBlackHoleScore;
    public bool IsShowBlackHoleScore
    {
        get
        {
            return isShowBlackHoleScore;
        }
        set
        {
            SetProperty(ref isShowBlackHoleScore, value);
        }
    }

    private ObservableList<FollowBlackHoleItemModel> playersItemList;
    public ObservableList<FollowBlackHoleItemModel> PlayersItemList
    {
        get
        {
            return playersItemList;
        }
    }

    private static FollowBlackHoleMenuViewModel instance = null;

    public static FollowBlackHoleMenuViewModel Instance
    {
        get
        {
            // Falls back to a scene search when the cache is empty, and logs when none is found.
            // The result can then be null.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(FollowBlackHoleMenuViewModel)) as FollowBlackHoleMenuViewModel;
                if (!instance)
                {
                    Debug.Log("Can not find FollowBlackHoleMenuViewModel instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        // Created here rather than in Start, so callers that run before Start can add rows.
        playersItemList = new ObservableList<FollowBlackHoleItemModel>();
    }

    // Use this for initialization
    void Start () {
        BindingManager.Instance.AddSource(this, BindName);
    }

    //置空
    void OnDisable()
    {
        instance = null;
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    public void SetScoreText(string score)
    {
        // Prefixes the given text, so "120" becomes "+ 120".
        ScoreText = "+ " + score;
    }

    /// <summary>
    /// 添加玩家被黑洞吞噬之后的进度信息
    /// </summary>
    public void AddPlayerBalckHoleInfo(string blackHoleName, int blackHoleLevel, string blackHoleIconBg, int starCount)
    {
        FollowBlackHoleItemModel item = new FollowBlackHoleItemModel
        {
            BlackHoleName = blackHoleName,
            BlackHoleLevel = blackHoleLevel,
            BlackHoleIconBg = blackHoleIconBg,
            StarCount = starCount
        };

        // Rows are only appended in this file and nothing here removes them.
        playersItemList.Add(item);
    }

    public void ShowScoreTextInfo(string scoreInfo)
    {
        // The flag is raised before the text changes.
        IsShowBlackHoleScore = true;
        BlackHoleScoreText = scoreInfo;
    }

    public void HideScoreTextInfo()
    {
        IsShowBlackHoleScore = false;
    }
}
