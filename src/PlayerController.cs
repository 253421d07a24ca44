/*
 * A hole that the player or an AI drives: it moves from joystick input, swallows items and smaller
 * holes to gain experience, grows with each level, and dies and revives on a timer. Start wires
 * the sensor events, reads the collider radius as the base size, loads level-one data and
 * registers with LevelItemManager. Each frame, Update waits for GameMenuViewModel.IsReady and then
 * runs OnUpdate, which also waits for RoundTimer to start and stops at game over. The target
 * sensor moves items onto targetLayer so they start falling, and the destroy sensor awards their
 * experience and kills them. OnTriggerStay eats lower-level holes. ExpUp uses GameDataSet hole
 * data to rescale the visuals, collider and camera.
 */
using Gravity;
using Gravity.ColorRoad;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour, IHole, IEatableTarget
{
    [Tag]
    public string[] targetTags;
    
    public float acceleration;
    public int defaultLayer;
    public int targetLayer;
    public float repairPositionY;
    public float moveSpeed;
    public float deadTime;

    internal string playerName;
    internal int id;
    internal bool isPlayer;


    public SensorController targetSensor;
    public SensorController destroySensor;

    public GameObject blackHolePic;
    public GameObject currentCamera;
    public Image expImage;
    public GameObject directionFlag;

    public ParticleSystem levelUpEffect;


    public GameObject avatarObj;
    public Transform medalPivot;
    public Animator scoreAnimator;
    public float scoreTextShowTime;
    public Transform pipe;

    protected RoundTimer roundTimer;
    /// <summary>
    /// Cached once in Start, including colliders on child objects, so that ItemDie and ItemRevive
    /// can switch them all off and back on.
    /// </summary>
    protected Collider[] colliderComponentsInThisObject;
    protected float deadTimer;
    protected MeshRenderer[] meshRender;

    protected HoleItemData holeItemData;
    protected int blackHoleCurrentExp;
    protected int currentLevel;
    protected bool isDead;

    public bool IsDead
    {
        get { return isDead; }
    }

    public Vector3 TargetPosition
    {
        get
        {
            return transform.position;
        }
    }

    /// <summary>
    /// holeSize is the live collider radius. originalHoleSize is the unscaled radius read in Start,
    /// and every rescale multiplies from it, so growth never compounds.
    /// </summary>
    protected float holeSize;
    protected float originalHoleSize;
    protected SphereCollider holeCollider;

    public float HoleSize
    {
        get { return holeSize; }
    }

    #region

    /// <summary>
    /// Cumulative experience threshold at which the current level began. It stays 0 until the first
    /// level-up and is the lower bound of the progress-bar fill.
    /// </summary>
    private int levelInitExp;
    private Vector3 direction;
    private Vector3 previousPos;

    private string killerName;

    /// <summary>
    /// A static buffer shared by every controller, so one sphere cast reports at most five wall
    /// hits and sharing it adds no allocation per frame.
    /// </summary>
    private static RaycastHit[] translationRaycasts = new RaycastHit[5];
    private AnimatorStateInfo animatorInfo;
    private float animatorTimer;
    private bool animationIsPlaying;

    private float scoreTextShowTimer;
    private bool isScoreTextShow;
    private float currentSpeed;
    #endregion

    private void Start()
    {
        targetSensor.TriggerEnter += targetSensor_TriggerEnter;
        targetSensor.TriggerExit += targetSensor_TriggerExit;
        targetSensor.TriggerStay += targetSensor_TriggerStay;
        destroySensor.TriggerEnter += destroySensor_TriggerEnter;

        // The hole needs a SphereCollider on the same object, and its starting radius becomes the
        // base for every size change.
        holeCollider = GetComponent<SphereCollider>();
        holeSize = holeCollider.radius;
        originalHoleSize = holeSize;

        GameInput.Instance.Joysticker = GameInput.JoystickerMode.Floating;

        roundTimer = FindObjectOfType<RoundTimer>();

        colliderComponentsInThisObject = gameObject.GetComponentsInChildren<Collider>();

        isDead = false;
        deadTimer = 0f;

        meshRender = GetComponentsInChildren<MeshRenderer>();

        if (scoreAnimator != null)
        {
            animatorInfo = scoreAnimator.GetCurrentAnimatorStateInfo(0);
        }

        animatorTimer = 0;
        animationIsPlaying = false;

        isScoreTextShow = false;
        scoreTextShowTimer = 0f;

        // Level data is loaded before OnStart so overrides already see level-one sizes, and the
        // hole registers last, once it is fully set up.
        InitilizeLevelInfo();

        OnStart();

        LevelItemManager.Instance.RegisterHole(this);
    }

    protected virtual void InitilizeLevelInfo()
    {
        currentLevel = 1;

        expImage.fillAmount = 0;
        levelUpEffect.Stop();

        holeItemData = GameDataSet.Instance.GetHoleData(currentLevel);
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
        currentCamera.transform.position += -direction * holeItemData.CameraUpRate;
        // The 0.67 factor matches the pipe scale. For example, a base radius of 1 and a HoleScale
        // of 3 give a collider radius of 1 × 3 × 0.67 = 2.01.
        holeSize = originalHoleSize * holeItemData.HoleScale*0.67f;
        holeCollider.radius = holeSize;
    }

    protected virtual void OnStart()
    {

    }


    protected virtual void OnUpdate()
    {
        if (!roundTimer.isStart) { return; }

        if (roundTimer.isGameOver) { return; }

        if (isScoreTextShow)
        {
            scoreTextShowTimer += Time.deltaTime;
            if (scoreTextShowTimer >= scoreTextShowTime)
            {
                // The text is reset to "0" before it is hidden, so the next display never starts
                // from stale content.
                FollowBlackHoleMenuViewModel.Instance.ShowScoreTextInfo("0");
                FollowBlackHoleMenuViewModel.Instance.HideScoreTextInfo();

                isScoreTextShow = false;
                scoreTextShowTimer = 0f;
            }
        }

        if (animationIsPlaying)
        {
            animatorTimer += Time.deltaTime;

            // The ScoreUp animator value is held for 0.2 seconds after a swallow and then cleared
            // back to 0.
            if (animatorTimer >= 0.2f)
            {
                if (scoreAnimator)
                {
                    scoreAnimator.SetInteger("ScoreUp", 0);
                }

                animatorTimer = 0f;
                animationIsPlaying = false;
            }
        }

        // Horizontal input maps to world -x and vertical input to world -z, so the hole moves
        // opposite to the raw world axes. Both vectors have zero y.
        var x = GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.Horizontal) * Vector3.left;
        var y = GameInput.Instance.GetButtonRaw(GameInput.VirtualButton.Vertical) * Vector3.back;
        direction = (x + y).normalized;
        direction.y = 0;

        if(direction.sqrMagnitude>0)
        {
            directionFlag.transform.forward = -direction;
            // Speed ramps up by acceleration per second up to moveSpeed and drops to 0 as soon as
            // input stops. For example, acceleration 10 and moveSpeed 5 reach full speed after 0.5
            // seconds.
            currentSpeed = Mathf.Min(moveSpeed, currentSpeed + acceleration  * Time.deltaTime);
            UpdateMotion(direction);
        }
        else
        {
            currentSpeed = 0;
        }


        if (!isDead) { return; }

        GameMenuViewModel.Instance.ShowDeathMenu(killerName);
        // Both values are truncated before subtraction, so with deadTime 5 and deadTimer 1.7 the
        // menu shows 4.
        GameMenuViewModel.Instance.UpdateDeathTime((int)deadTime - (int)deadTimer);

        deadTimer += Time.deltaTime;
        if (deadTimer >= deadTime)
        {
            GameMenuViewModel.Instance.HideDeathMenu();
            ItemRevive();
            deadTimer = 0f;
        }
    }

    void Update()
    {
        // RoundTimer sets IsReady when the ready countdown ends and clears it at game over, so
        // nothing here runs outside a live round.
        if (!GameMenuViewModel.Instance.IsReady) { return; }

        OnUpdate();
    }

    protected virtual void UpdateMotion(Vector3 direction)
    {
       // delta holds only direction times frame time. currentSpeed scales it both in the cast
       // distance and in the final move.
       var delta = direction*Time.deltaTime;
        var size = transform.localScale;
        var raycastDistance = size.x * 0.4f;
        // Only colliders on the "Wall" layer block movement, and the cast radius is 0.4 of the
        // object's x scale.
        int count = Physics.SphereCastNonAlloc(transform.position, raycastDistance, direction, translationRaycasts, delta.magnitude* currentSpeed, LayerMask.GetMask("Wall"));
        if (count > 0)
        {

            for (int i = 0; i < count; i++)
            {
                var hit = translationRaycasts[i];
                // Each hit strips the component of delta that points into that wall's normal, so
                // the hole slides along walls instead of entering them.
                delta = Vector3.ProjectOnPlane(delta, hit.normal);
            }
        }
        transform.position += delta * currentSpeed;
        // This extra step runs only when the projections left delta nonzero but with a squared
        // length below float.Epsilon, and only if a straight ray in the input direction finds no
        // wall.
        if (delta.sqrMagnitude > 0&& delta.sqrMagnitude<float.Epsilon)
        {
            if(!Physics.Raycast(transform.position, direction, raycastDistance, LayerMask.GetMask("Wall")))
                transform.position += delta * Time.deltaTime * currentSpeed;
        }
    }


    public void SetKillerName(string name)
    {
        killerName = name;
    }

    public int GetRewardExp()
    {
        return holeItemData.RewardExp;
    }

    public int GetItemLevel()
    {
        return currentLevel;
    }

    public bool GetItemState()
    {
        return isDead;
    }

    /// <summary>
    /// The next level's data is looked up first. When there is none, the method returns before
    /// adding experience, so the hole stops gaining experience at the top level. One call raises
    /// the level by at most one, even if the experience passes several thresholds.
    /// </summary>
    public void ExpUp(int exp)
    {
        int nextLevel = currentLevel + 1;
        var holedata = GameDataSet.Instance.GetHoleData(nextLevel);

        if (holedata == null)
        {
            return;
        }

        if (levelUpEffect.isPlaying)
        {
            levelUpEffect.Stop();
        }
        blackHoleCurrentExp += exp;

        // ExpData is compared with the running total, which is never reset, so each level's
        // threshold is cumulative.
        if (blackHoleCurrentExp >= holeItemData.ExpData)
        {
            if (isPlayer)
            {
                GameAudioManager.Instance.PlaySingleAudio("Upgrade");
            }
            currentLevel++;
            levelUpEffect.Play();
            blackHolePic.transform.localScale = Vector3.one * holedata.HoleScale;
            pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
            holeSize = originalHoleSize * holedata.HoleScale * 0.67f;
            holeCollider.radius = holeSize;

            if (currentCamera != null)
            {
                // The camera moves back along the line from the camera to the hole by
                // CameraUpRate, which widens the view as the hole grows.
                Vector3 cameraToHole = Vector3.Normalize(transform.position - currentCamera.transform.position);
                currentCamera.transform.position += -cameraToHole * holedata.CameraUpRate;
            }

            // The old threshold is saved before holeItemData switches to the new level, so the
            // bar's lower bound is where the new level began.
            levelInitExp = holeItemData.ExpData;
            holeItemData = holedata;
        }

        // At level 10 the bar is shown full and the ratio below is skipped.
        if (currentLevel == 10)
        {
            expImage.fillAmount = 1;
            return;
        }

        // For example, with 150 total exp, 100 at the start of the level and a next threshold of
        // 300, the fill is 50/200, 0.25.
        var expInLevel = blackHoleCurrentExp - levelInitExp;
        var expOfLevel = holeItemData.ExpData - levelInitExp;
        expImage.fillAmount = (float)expInLevel / expOfLevel;
    }

    /// <summary>
    /// Switching colliders off stops this hole from sensing or being sensed. OnUpdate runs the
    /// revive countdown while isDead is set.
    /// </summary>
    public virtual void ItemDie()
    {
        for (int i = 0; i < colliderComponentsInThisObject.Length; i++)
        {
            colliderComponentsInThisObject[i].enabled = false;
        }

        blackHolePic.transform.localScale = Vector3.zero;
        isDead = true;
        deadTimer = 0f;
    }

    /// <summary>
    /// Revival keeps the current level and its size, and only resets the height to repairPositionY.
    /// </summary>
    public void ItemRevive()
    {
        for (int i = 0; i < colliderComponentsInThisObject.Length; i++)
        {
            colliderComponentsInThisObject[i].enabled = true;
        }
        blackHolePic.transform.localScale = holeItemData.HoleScale * Vector3.one;
        pipe.transform.localScale = blackHolePic.transform.localScale * 0.67f;
        transform.position = new Vector3(transform.position.x, repairPositionY, transform.position.z);
        isDead = false;
        deadTimer = 0f;
        holeSize = originalHoleSize * holeItemData.HoleScale * 0.67f;
        holeCollider.radius = holeSize;
    }

    public void UpdateExpImage()
    {

    }

    /// <summary>
    /// The avatar prefab is loaded by name from Resources under "BlackHoles/BlackHole/" and placed
    /// at the avatar pivot with no offset. The value returned is this hole's id.
    /// </summary>
    public int InstantiateBlackHoleAvatar(string avatarId)
    {
        var avatarInfo = GameDataSet.Instance.GetAvatarData(avatarId);
        var _avatarPrefab = Resources.Load<GameObject>("BlackHoles/BlackHole/" + avatarInfo.InGameAssetName);
        var _avatar = Instantiate(_avatarPrefab);
        _avatar.transform.SetParent(avatarObj.transform);
        _avatar.transform.localPosition = Vector3.zero;
        _avatar.transform.localScale = Vector3.one;
        return id;
    }


    /// <summary>
    /// The hole is unregistered before the object is destroyed, so the manager does not keep a
    /// destroyed hole.
    /// </summary>
    public virtual void Kill()
    {
        LevelItemManager.Instance.UnregisterHole(this);
        Destroy(gameObject);
    }

    public void AttachMedal(GameObject medal)
    {
        medal.transform.SetParent(medalPivot);
        medal.transform.localPosition = Vector3.zero;
        medal.transform.localRotation = Quaternion.identity;
        medal.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Only objects tagged Player or Enemy with a strictly lower level can be eaten, and only once
    /// the victim's centre lies within holeSize minus its size, so the smaller hole is fully
    /// inside. For example, sizes 2 and 0.5 allow a centre distance up to 1.5, compared as squares.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {

        if (!other.CompareTag("Player") && !other.CompareTag("Enemy")) { return; }

        var otherAreaItem = other.GetComponent<IHole>();

        if (otherAreaItem.GetItemLevel() >= currentLevel) { return; }

        float r = holeSize - otherAreaItem.HoleSize;

        float sqrDistance = (otherAreaItem.TargetPosition - transform.position).sqrMagnitude;
        if (sqrDistance > r * r) { return; }

        var expAmount = otherAreaItem.GetRewardExp();
        ExpUp(expAmount);
        otherAreaItem.ItemDie();
        // The victim must also carry a PlayerController, which stores the name later shown on its
        // death menu.
        other.GetComponent<PlayerController>().SetKillerName(playerName);
        // Score text, score table, eat count and sound are updated only for the human player's
        // hole.
        if (!isPlayer)
        {
            return;
        }

        FollowBlackHoleMenuViewModel.Instance.SetScoreText(expAmount.ToString());
        string content = string.Format("吞食对手获得{0}分", expAmount.ToString());
        FollowBlackHoleMenuViewModel.Instance.ShowScoreTextInfo(content);
        isScoreTextShow = true;
        ScoreViewModel.Instance.UpdateBalckHoleInfo(playerName, expAmount);
        GameMenuViewModel.Instance.AddEatCount();
        GameAudioManager.Instance.PlaySingleAudio("MonsterBorn1");
    }

    #region trigger callback
    /// <summary>
    /// The score animation starts for any object with a target tag, before the item's level is
    /// checked.
    /// </summary>
    private void destroySensor_TriggerEnter(Collider obj)
    {
        if (obj == null) { return; }

        if (!Tag.CheckTag(obj, targetTags)) { return; }

        if (scoreAnimator)
        {
            scoreAnimator.SetInteger("ScoreUp", 1);
        }
        animationIsPlaying = true;

        if (obj.CompareTag("Item"))
        {
            var itemInfo = obj.GetComponentInParent<IItemsDataInfo>();

            if (itemInfo == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            // Items above the hole's level are skipped. Equal or lower levels give their
            // experience and are then killed.
            if (itemInfo.GetItemLevel() > currentLevel)
            {
                return;
            }

            if (isPlayer)
            {
                GameAudioManager.Instance.PlaySingleAudio("MonsterBorn1");
            }

            var expAmount = itemInfo.GetRewardExp();
            ExpUp(expAmount);
            FollowBlackHoleMenuViewModel.Instance.SetScoreText(expAmount.ToString());
            ScoreViewModel.Instance.UpdateBalckHoleInfo(playerName, expAmount);
            itemInfo.Kill();
        }
    }

    private void targetSensor_TriggerStay(Collider obj)
    {
        if (roundTimer.isGameOver || !roundTimer.isStart) { return; }
        if (isDead) { return; }

        // Checking the layer keeps an item that is already falling from calling StartFallDown
        // again on every stay event. The layer changes only when StartFallDown accepts.
        if (obj.CompareTag("Item") && obj.gameObject.layer!=targetLayer)
        {
            var itemInfo = obj.GetComponentInParent<ItemInfo>();
            if (itemInfo == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }
            if (itemInfo.GetItemLevel() > currentLevel) { return; }
            if (!itemInfo.StartFallDown(targetLayer)) { return; }
            obj.gameObject.layer = targetLayer;
        }
    }

    /// <summary>
    /// Same as the stay handler, but it also filters by targetTags before acting.
    /// </summary>
    private void targetSensor_TriggerEnter(Collider obj)
    {
        if (roundTimer.isGameOver || !roundTimer.isStart) { return; }
        if (isDead) { return; }

        if (!Tag.CheckTag(obj, targetTags)) { return; }

        if (obj.CompareTag("Item"))
        {
            var itemInfo = obj.GetComponentInParent<ItemInfo>();

            if (itemInfo == null)
            {
                Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
            }

            if (itemInfo.GetItemLevel() > currentLevel) { return; }
            if (!itemInfo.StartFallDown(targetLayer)) { return; }
            obj.gameObject.layer = targetLayer;
        }
    }

    /// <summary>
    /// On exit the item is always returned to defaultLayer and told to stop falling, whatever its
    /// level and whatever the round or death state.
    /// </summary>
    private void targetSensor_TriggerExit(Collider obj)
    {
        if (obj == null) { return; }

        if (!Tag.CheckTag(obj, targetTags)) { return; }

        if (!obj.CompareTag("Item")) { return; }

        var itemInfo = obj.GetComponentInParent<ItemInfo>();
        if (itemInfo == null)
        {
            Debug.LogError("Invalid hierarchy design , collider must set as the child of itemInfo script");
        }
        obj.gameObject.layer = defaultLayer;
        itemInfo.StopFallDown(defaultLayer);
    }
    #endregion
}
