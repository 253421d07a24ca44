using System;

namespace Gravity.ColorRoad
{
    /// <summary>
    /// The client's link to the game server: requests go out through ServerService, and each reply
    /// is applied to PlayerCharacter and BagManager before any reply event is raised.
    /// </summary>
    public class ClientService
    {
        private static ClientService instance;
        public static ClientService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ClientService();
                }
                return instance;
            }
        }

        public ServerService ServerService { get; private set; }

        public event Action<InventoryResult> ReplyUnlockItemsEvent;

        /// <summary>
        /// Connects to the server and takes the player's record from it.
        /// </summary>
        public void Login(GameServer server)
        {
            ServerService = new ServerService(server, this);
            Apply(server.Login());
        }

        internal void Apply(PlayerRecord record)
        {
            var player = PlayerCharacter.Instance;
            player.PlayerName = record.name;
            player.Gold = record.gold;
            player.CurrentAvatar = record.avatar;
            player.SetTotalExp(record.exp);
            foreach (var itemId in record.unlockedItems)
            {
                BagManager.Instance.AddUnlockItem(itemId);
            }
        }

        internal void ReplyUnlockItems(InventoryResult result, PlayerRecord record)
        {
            Apply(record);
            if (ReplyUnlockItemsEvent != null)
            {
                ReplyUnlockItemsEvent(result);
            }
        }
    }

    /// <summary>
    /// The requests the client sends to the game server.
    /// </summary>
    public class ServerService
    {
        private readonly GameServer server;
        private readonly ClientService client;

        internal ServerService(GameServer server, ClientService client)
        {
            this.server = server;
            this.client = client;
        }

        public void SetUsername(string name)
        {
            client.Apply(server.SetUsername(name));
        }

        public void UnlockItems(string itemId, ItemType itemType, int price)
        {
            PlayerRecord record;
            var result = server.UnlockItem(itemId, itemType.ToString(), price, out record);
            client.ReplyUnlockItems((InventoryResult)Enum.Parse(typeof(InventoryResult), result), record);
        }

        public void SelectPlayerAvatar(string avatarId)
        {
            client.Apply(server.SelectAvatar(avatarId));
        }

        /// <summary>
        /// The player's rank and rewards at the end of a round.
        /// </summary>
        public void SettleRound(int rank, int exp, int gold)
        {
            client.Apply(server.AddRoundResult(rank, exp, gold));
        }
    }
}
