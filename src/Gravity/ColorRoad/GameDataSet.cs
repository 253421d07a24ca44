/*
 * Loads the game's tables from one JSON text asset in Resources the first time Instance is read,
 * and serves them as lists and dictionaries keyed by level or ID. Init parses the text into the
 * private DataFile shape and copies each list into a field. The getters then search those fields.
 * Instance calls Init right after constructing, so the tables are filled before any getter can
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gravity.ColorRoad
{
    /// <summary>
    /// The game's data tables, read once from the data file Resources/GameData.
    /// </summary>
    public class GameDataSet
    {
        public const string DataPath = "GameData";

        private static GameDataSet instance;
        public static GameDataSet Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameDataSet();
                    instance.Init();
                }
                return instance;
            }
        }

        public List<string> nameDataList;
        public Dictionary<int, PlayerLevelData> playerLevelDataDictionary;
        public Dictionary<string, AvatarData> avatarDataDictionary;
        public Dictionary<string, AssetsData> assetsDataDictionary;
        public Dictionary<string, CurrencyUnlockData> currencyUnlockDataDictionary;
        public Dictionary<string, GameSceneData> gameSceneDataDictionary;

        private List<HoleItemData> holeDataList;
        private List<AdvertisementItem> advertisementList;

        [Serializable]
        private class DataFile
        {
            public List<string> names;
            public List<HoleItemData> holeLevels;
            public List<PlayerLevelData> playerLevels;
            public List<AvatarData> avatars;
            public List<AssetsData> assets;
            public List<CurrencyUnlockData> unlockPrices;
            public List<GameSceneData> gameScenes;
            public List<AdvertisementItem> ads;
        }

        /// <summary>
        /// Loads the data file; later calls keep what was loaded.
        /// </summary>
        public void Init()
        {
            // holeDataList doubles as the loaded flag, so a second call returns before parsing the
            // file again.
            if (holeDataList != null)
            {
                return;
            }
            var data = JsonUtility.FromJson<DataFile>(Resources.Load<TextAsset>(DataPath).text);
            nameDataList = data.names;
            holeDataList = data.holeLevels;
            // Kept in level order, the order MainMenuViewModel walks the levels in.
            playerLevelDataDictionary = data.playerLevels.OrderBy(row => row.Level).ToDictionary(row => row.Level);
            // ToDictionary throws on a repeated ID, so every ID in each table must be unique.
            avatarDataDictionary = data.avatars.ToDictionary(row => row.ID);
            assetsDataDictionary = data.assets.ToDictionary(row => row.ID);
            currencyUnlockDataDictionary = data.unlockPrices.ToDictionary(row => row.ID);
            gameSceneDataDictionary = data.gameScenes.ToDictionary(row => row.ID);
            advertisementList = data.ads;
        }

        /// <summary>
        /// Null past the last level.
        /// </summary>
        public HoleItemData GetHoleData(int level)
        {
            // A linear search over the rows; if two rows share a level, the first in file order
            // wins.
            return holeDataList.Find(row => row.Level == level);
        }

        public AvatarData GetAvatarData(string id)
        {
            AvatarData data;
            // For an unknown id TryGetValue leaves data at null, so the method returns null
            // instead of throwing.
            avatarDataDictionary.TryGetValue(id, out data);
            return data;
        }

        public AdvertisementItem GetAdvertisementItemData(AdCategory category)
        {
            // The first ad row of that category in file order, or null when none has it.
            return advertisementList.Find(row => row.Category == category);
        }
    }
}
