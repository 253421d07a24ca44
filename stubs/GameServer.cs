// Stand-in for the game server (not rebuilt): one player record held in memory. It answers the
// client's requests from that record and prints what it was asked and what it answered.
using System;
using System.Collections.Generic;

/// <summary>
/// The server's record of the player. The field values are a new player's.
/// </summary>
public class PlayerRecord
{
    public string name;
    public int gold = 300;
    public int exp;
    public string avatar = "avatar_01";
    public List<string> unlockedItems = new List<string> { "avatar_01", "building_01", "car_01", "tree_01", "person_01" };

    public PlayerRecord Copy()
    {
        var copy = (PlayerRecord)MemberwiseClone();
        copy.unlockedItems = new List<string>(unlockedItems);
        return copy;
    }
}

public class GameServer
{
    private readonly PlayerRecord record;

    public GameServer(PlayerRecord start)
    {
        record = start.Copy();
    }

    /// <summary>
    /// A copy of the record, as the server sends it.
    /// </summary>
    public PlayerRecord Login()
    {
        return Reply("Login", "gold " + record.gold + ", exp " + record.exp);
    }

    public PlayerRecord SetUsername(string name)
    {
        record.name = name;
        return Reply("SetUsername " + name, "stored");
    }

    /// <summary>
    /// Refused with "AlreadyBought" for an owned item and "NotEnoughGold" when the price is more
    /// than the gold; otherwise the price is taken, the item added and "Success" answered.
    /// </summary>
    public string UnlockItem(string itemId, string itemType, int price, out PlayerRecord reply)
    {
        string result;
        if (record.unlockedItems.Contains(itemId))
        {
            result = "AlreadyBought";
        }
        else if (record.gold < price)
        {
            result = "NotEnoughGold";
        }
        else
        {
            record.gold -= price;
            record.unlockedItems.Add(itemId);
            result = "Success";
        }
        reply = Reply("UnlockItem " + itemId + " (" + itemType + ") for " + price, result + ", gold " + record.gold);
        return result;
    }

    public PlayerRecord SelectAvatar(string avatarId)
    {
        record.avatar = avatarId;
        return Reply("SelectAvatar " + avatarId, "stored");
    }

    public PlayerRecord AddRoundResult(int rank, int exp, int gold)
    {
        record.exp += exp;
        record.gold += gold;
        return Reply("RoundResult rank " + rank + ", exp +" + exp + ", gold +" + gold, "exp " + record.exp + ", gold " + record.gold);
    }

    private PlayerRecord Reply(string request, string answer)
    {
        Console.WriteLine("[server] " + request + " -> " + answer);
        return record.Copy();
    }
}
