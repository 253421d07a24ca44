using System.Collections.Generic;
using System;
using UnityEngine;
using Gravity.ColorRoad;

/// <summary>
/// Places the player and the enemy holes on distinct spawn points, choosing enemy prefabs by
/// weighted chance for the player's level.
/// </summary>
public class BlackHoleCreater : MonoBehaviour 
{
    [Serializable]
    public class EnemyConfig
    {
        public GameObject prefab;
        public float weight;
        internal float probability;
    }

    [Serializable]
    public class SpawnWeightConfig
    {
        public int levelMin;
        public int levelMax;
        public EnemyConfig[] enemyConfig;
    }

    public float positionYRaise = 0;
    public int enemyCount;
    public GameObject playerPrefab;     // Prefab to create player black hole
    public List<SpawnWeightConfig> enemySpawnConfig;
    public Transform[] createPositions;
    public ItemTransparent itemTransparent;     // the script for items near black hole transparent effect
    
    private List<string> nameDataList;
    private Transform createPosition;   // Black hole positon
    private int Id;
    private int endIndex;
    private int playerAvatarId;
    private int avatarIndex;
    private List<EnemyConfig> enemyPrefabs;
    
    void Start()
    {
        GameDataSet.Instance.Init();
        var list = GameDataSet.Instance.nameDataList;
        nameDataList = new List<string>();
        if (list != null)
        {
            nameDataList.AddRange(list);
        }

        endIndex = createPositions.Length - 1;
        Id = 1;
        var playerLevel = PlayerCharacter.Instance.PlayerMsg != null ? PlayerCharacter.Instance.PlayerMsg.Level : 1;
        // Config spawn rules
        var config = enemySpawnConfig.Find(x => playerLevel >= x.levelMin && playerLevel <= x.levelMax);
        var enemyArray = config.enemyConfig;
        enemyPrefabs = new List<EnemyConfig>();
        var totalWeight = 0.0f;
        foreach (var e in enemyArray)
        {
            enemyPrefabs.Add(e);
            totalWeight += e.weight;
        }
        // Turns weights into cumulative thresholds. Weights 1 and 3 give 0.25 and 1.0, so the last
        // threshold is 1.0 and covers every roll.
        var progress = 0.0f;
        foreach (var e in enemyPrefabs)
        {
            e.probability = progress + e.weight / totalWeight;
            progress = e.probability;
        }

        // Create player
        CreatePlayerBlackHole(GetRandomIndex());
        // Create enemy
        CreateEnemies();
    }

    public void CreateEnemies()
    {
        for (var i = 0; i < enemyCount; ++i)
        {
            var enemyName = GetRandomName();
            
            // The float Random.Range includes 1.0, which still matches the final threshold of 1.0.
            var roll = UnityEngine.Random.Range(0.0f, 1.0f);
            var prefab = enemyPrefabs.Find(x => roll <= x.probability).prefab;
            // Random create black hole
            CreateEnemyBlackHole(GetRandomIndex(), prefab, enemyName);

            // Add the data to score board
            ScoreViewModel.Instance.AddBalckHoleInfo(enemyName, 1);
        }
    }

    /// <summary>
    /// Create player's black hole in the game
    /// </summary>
    /// <param name="index">Index of positions</param>
    private void CreatePlayerBlackHole(int index)
    {
        Vector3 position = new Vector3(createPosition.position.x, positionYRaise, createPosition.position.z);
        PlayerController player = Instantiate<GameObject>(playerPrefab, position, Quaternion.identity).GetComponent<PlayerController>();
        player.playerName = PlayerCharacter.Instance.PlayerName;
        player.id = 0;
        // avatar
        playerAvatarId = player.InstantiateBlackHoleAvatar(PlayerCharacter.Instance.CurrentAvatar);
        //camera to itemTransparent
        player.isPlayer = true;
        itemTransparent.myCamera = player.GetComponentInChildren<Camera>();
        itemTransparent.playerTransform = player.transform.Find("TargetPosition");
        //add player black hole to score viewmodel
        ScoreViewModel.Instance.SetPlayerInfo(PlayerCharacter.Instance.PlayerName, 1);
        ScoreViewModel.Instance.AddBalckHoleInfo(PlayerCharacter.Instance.PlayerName, 1);
        FollowBlackHoleMenuViewModel.Instance.AddPlayerBalckHoleInfo(PlayerCharacter.Instance.PlayerName, PlayerCharacter.Instance.Level, GetIconBgName(), GetIconName());
        
        // Takes the player's name out of the pool so no enemy gets the same name.
        var nameIndex = nameDataList.IndexOf(player.playerName);
        if (nameIndex != -1)
        {
            nameDataList.RemoveAt(nameIndex);
        }
    }

    /// <summary>
    /// BG
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <returns></returns>
    private string GetIconBgName(bool isPlayer = true)
    {
        if (!isPlayer)
        {
            return null;
        }
        // Selects one background for every 3 levels: levels 1 to 3 give 01, levels 4 to 6 give 02,
        // and so on up to level 15. Above 15 the result is null.
        var count = (PlayerCharacter.Instance.Level - 1) / 3;
        switch (count)
        {
            case 0:
                return "ICON_dengji_01";
            case 1:
                return "ICON_dengji_02";
            case 2:
                return "ICON_dengji_03";
            case 3:
                return "ICON_dengji_04";
            case 4:
                return "ICON_dengji_05";
            default:
                return null;
        }
    }

    /// <summary>
    /// WX ICON
    /// </summary>
    /// <param name="isPlayer"></param>
    /// <returns></returns>
    private int GetIconName(bool isPlayer = true)
    {
        if (!isPlayer)
        {
            return -1;
        }
        // Cycles 0, 1, 2 as the level rises within each group of 3; level 4 gives 0.
        var count = (PlayerCharacter.Instance.Level - 1) % 3;
        return count;
    }

    /// <summary>
    /// Create prefab enemy BlackHole by position index
    /// </summary>
    /// <param name="index">position index</param>
    private void CreateEnemyBlackHole(int index, GameObject prefab, string enemyName)
    {
        Vector3 position = new Vector3(createPosition.position.x, positionYRaise, createPosition.position.z);

        GameObject enemy = Instantiate<GameObject>(prefab, position, Quaternion.identity);

        BaseRobot enemyController = enemy.GetComponent<BaseRobot>();
        enemyController.playerName = enemyName;
        enemyController.id = Id;
        Id++;
        // Skips the avatar id the player already wears, so no enemy looks the same as the player.
        if (avatarIndex == playerAvatarId)
        {
            avatarIndex++;
        }
        enemyController.InstantiateBlackHoleAvatar(avatarIndex);
        avatarIndex++;
    }

    /// <summary>
    /// Get a spare position of black hole random.
    /// Swap a random unused position to the end of the unused range and take it
    /// </summary>
    /// <returns>Position index of Array</returns>
    private int GetRandomIndex()
    {
        // A partial Fisher-Yates shuffle. Each call takes one unused point, so createPositions
        // needs at least enemyCount + 1 entries. The returned index is the slot from before the
        // swap; the chosen point itself goes into createPosition.
        var index = UnityEngine.Random.Range(0, endIndex + 1);
        var temp = createPositions[index];
        createPositions[index] = createPositions[endIndex];
        createPositions[endIndex] = temp;
        createPosition = temp;
        endIndex--;
        return index;
    }

    /// <summary>
    /// Get a random name from name data set
    /// </summary>
    /// <returns></returns>  
    private string GetRandomName()
    {
        // Without a name left, the enemy's id keeps the fallback name unique.
        if (nameDataList == null || nameDataList.Count == 0)
        {
            return "Debug Name " + Id;
        }
        // Names are removed once they are used, so every enemy name is unique. Once the pool is
        // empty, the fallback above names the rest.
        var index = UnityEngine.Random.Range(0, nameDataList.Count);
        var name = nameDataList[index];
        nameDataList.RemoveAt(index);
        return name;
    }
    
    void setAvatar()
    {
    }
}
