/*
 * Holds the in-game score as a bindable property and registers itself with BindingManager under
 * BindName on Start, removing itself on destroy. Instance returns the object set in Awake, or
 * searches the scene when that reference is missing.
 */
using Gravity.DataBinding;
using UnityEngine;

public class InGameManager : BindableMonoBehaviour
{
    private const string BindName = "InGameManager";
    // data to bind
    private int score;
    public int Score
    {
        get { return score; }
        set { SetProperty(ref score, value, "Score"); }
    }

    private static InGameManager instance;
    public static InGameManager Instance
    {
        get
        {
            // Unity's bool test on objects treats a destroyed instance as missing too, so such an
            // instance is searched for again.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(InGameManager)) as InGameManager;
                if (!instance)
                    Debug.Log("Can not find InGameManager instance");
            }
            return instance;
        }
    }
    void Awake()
    {
        instance = this;
    }
    void OnDisable()
    {
        // Clearing on disable makes the next Instance call search the scene again.
        instance = null;
    }

    void Start()
    {
        BindingManager.Instance.AddSource(this, BindName);
    }

    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }

    // Test logic
    [ContextMenu("AddTestA")]
    private void AddScoreA()
    {
        Score++;
    }

    [ContextMenu("AddTestB")]
    private void AddScoreB()
    {
        // test
        score++;
        // Since the field was changed directly and not through the Score setter, the change is
        // announced by hand.
        NotifyPropertyChanged("Score");
    }
}
