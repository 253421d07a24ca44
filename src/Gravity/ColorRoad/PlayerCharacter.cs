using UnityEngine;

namespace Gravity.ColorRoad
{
    /// <summary>
    /// The player's level and the exp gained within it.
    /// </summary>
    public class PlayerMessage
    {
        public int Level;
        public int CurrentLevelExp;
    }

    /// <summary>
    /// The player's record as the game server last sent it.
    /// </summary>
    public class PlayerCharacter
    {
        private static PlayerCharacter instance;
        public static PlayerCharacter Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerCharacter();
                }
                return instance;
            }
        }

        public string PlayerName { get; internal set; }
        public int Gold { get; internal set; }
        public string CurrentAvatar { get; internal set; }
        public int TotalExp { get; private set; }
        public PlayerMessage PlayerMsg { get; private set; }
        public int Level { get; private set; }
        public float NextLevelExp { get; private set; }

        public string GetRandomName()
        {
            var names = GameDataSet.Instance.nameDataList;
            return names[Random.Range(0, names.Count)];
        }

        /// <summary>
        /// Walks the player levels in order, taking each level's exp off the total until the rest
        /// falls short of a level: that is the current level, the rest is the exp within it and the
        /// level's exp is the next level's target.
        /// </summary>
        internal void SetTotalExp(int totalExp)
        {
            TotalExp = totalExp;
            int level = 0;
            int rest = totalExp;
            NextLevelExp = 0;
            foreach (var pair in GameDataSet.Instance.playerLevelDataDictionary)
            {
                level = pair.Key;
                if (rest < pair.Value.Experience)
                {
                    NextLevelExp = pair.Value.Experience;
                    break;
                }
                rest -= pair.Value.Experience;
            }
            Level = level;
            PlayerMsg = new PlayerMessage { Level = level, CurrentLevelExp = rest };
        }
    }
}
