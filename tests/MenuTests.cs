/*
 * Drives the main menu and its panels through their bound view models: the profile's level
 * display, naming, settings, warehouse and skin-shop purchases, the escape box, UI raycasts,
 * entering the city, property-change notifications and unlock checks. Each test boots with a
 * PlayerRecord, then presses named bindings through World.Press and reads view-model properties,
 * the bag, and the server and ads lines written to World.Output. The helpers open a panel with a
 * press and one step, then fetch that panel's view model by its bind name; Changes records every
 * property name a source raises from the moment it is attached.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Gravity.ColorRoad;
using Gravity.DataBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The pool that a random player name must be drawn from.
    /// </summary>
    static readonly string[] Names = { "Nova", "Orbit", "Comet", "Pulsar", "Quasar", "Nebula", "Eclipse", "Zenith", "Vortex", "Aurora", "Meteor", "Photon" };

    static MainMenuViewModel Menu()
    {
        return World.Source<MainMenuViewModel>(MainMenuViewModel.BindName);
    }

    static GameObject Screen(string name)
    {
        return ScreenManagerEx.Instance.screens.Single(s => s.name == name);
    }

    static string[] Children(Transform parent)
    {
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).name).ToArray();
    }

    static string[] Tap(float x, float y)
    {
        var results = new List<RaycastResult>();
        // Raycasts every event-system raycaster at one screen point; the test expects the names
        // topmost first.
        EventSystem.RaycastAll(new PointerEventData { position = new Vector2(x, y) }, results);
        return results.Select(r => r.gameObject.name).ToArray();
    }

    static List<string> Changes(INotifyPropertyChanged source)
    {
        var names = new List<string>();
        // The handler stays attached, so the list keeps growing with each name raised after this
        // call, in order.
        source.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
        return names;
    }

    static AvatarViewModel OpenSkinShop()
    {
        World.Press(Menu(), "EnterAvatarPanel");
        // One step after the press, before the panel's source is read.
        Host.Step();
        return World.Source<AvatarViewModel>(AvatarViewModel.BindName);
    }

    static GameAssetsViewModel OpenWarehouse()
    {
        World.Press(Menu(), "EnterAssetsPanel");
        Host.Step();
        return World.Source<GameAssetsViewModel>(GameAssetsViewModel.BindName);
    }

    [Fact]
    public void ProfileShowsLevelFromExpAndNewPlayerGetsRandomNameOnServer()
    {
        World.Boot(new PlayerRecord { exp = 260, name = null });
        var menu = Menu();

        // 260 - 100 - 150 = 10 left in level 3, whose target is 200.
        Assert.Equal("ICON_dengji_01", menu.PlayerIcon);
        Assert.Equal(LevelState.ThreeStar, menu.CurrentLevelState);
        Assert.Equal("10", menu.CurrentExp);
        Assert.Equal("200", menu.NextLevelExp);
        // 10 over 200 is 0.05.
        Assert.Equal(0.05f, menu.ExpProgress, 4);
        Assert.Contains(menu.PlayerName, Names);
        // A record with no name gets a random one, which is sent to the server and stored on
        // PlayerCharacter.
        Assert.Contains("[server] SetUsername " + menu.PlayerName + " ->", World.Output.ToString());
        Assert.Equal(menu.PlayerName, PlayerCharacter.Instance.PlayerName);
    }

    [Theory]
    [InlineData(0, "ICON_dengji_01", LevelState.OneStar, "0", "100")]
    [InlineData(100, "ICON_dengji_01", LevelState.TwoStar, "0", "150")]
    [InlineData(549, "ICON_dengji_02", LevelState.OneStar, "99", "250")]
    public void LevelWalkPicksIconStarsAndProgress(int exp, string icon, LevelState stars, string current, string next)
    {
        World.Boot(new PlayerRecord { exp = exp, name = "Nova" });
        var menu = Menu();

        Assert.Equal(icon, menu.PlayerIcon);
        Assert.Equal(stars, menu.CurrentLevelState);
        Assert.Equal(current, menu.CurrentExp);
        Assert.Equal(next, menu.NextLevelExp);
        // Progress is current over next: 549 - 100 - 150 - 200 leaves 99 of 250, about 0.396, on
        // the second icon with one star.
        Assert.Equal(float.Parse(current) / float.Parse(next), menu.ExpProgress, 4);
    }

    [Fact]
    public void RandomNameOnlyWhileDefaultName()
    {
        World.Boot(new PlayerRecord { name = MainMenuViewModel.PlayerDefaultName });
        var menu = Menu();
        Assert.False(menu.DisableChangeName);

        Assert.True(World.Press(menu, "RandomNameButton"));

        Assert.Contains(menu.PlayerName, Names);
        Assert.Contains("[server] SetUsername " + menu.PlayerName + " ->", World.Output.ToString());
        Assert.True(menu.DisableChangeName);
        // Once the name is no longer the default, the button's press returns false.
        Assert.False(World.Press(menu, "RandomNameButton"));
    }

    [Fact]
    public void SettingsPanelOpensAndCloses()
    {
        World.Boot();
        var panel = Screen("SettingMessageBox");

        World.Press(Menu(), "OnClickSetting");
        Assert.True(panel.activeSelf);

        World.Press(Menu(), "OnCloseSetting");
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void WarehouseFiltersByCategoryUnlocksWithGoldAndGoesBack()
    {
        World.Boot(new PlayerRecord { gold = 300 });
        var assets = OpenWarehouse();
        Assert.True(Screen("GameAssetsMenu").activeSelf);
        // The CollectionView wraps the full list and is handed to the view model, which filters it
        // by category.
        var view = new CollectionView(assets.GameAssetsList);
        assets.CollectionView = view;
        // The default category shows the three buildings.
        Assert.Equal(new[] { "building_01", "building_02", "building_03" }, view.Cast<GameAsstesItemModel>().Select(i => i.AssetItemID));

        World.Press(assets, "OnClickPlantToggle");
        Assert.Equal(new[] { "tree_01", "tree_02", "tree_03" }, view.Cast<GameAsstesItemModel>().Select(i => i.AssetItemID));

        // Index 7 of the full list is the pine.
        World.Press(assets, "GameAssetsList.7.SelectCommand");
        Assert.Equal("Pine", assets.AssetName);
        Assert.Equal("100 解锁", assets.UnlockDiamond);
        Assert.False(assets.IsAssetUnlock);
        Assert.True(World.Press(assets, "UnlockAssets"));

        // 300 gold minus the 100 price leaves 200.
        Assert.Contains("[server] UnlockItem tree_02 (Equipment) for 100 -> Success, gold 200", World.Output.ToString());
        Assert.Equal(200, PlayerCharacter.Instance.Gold);
        Assert.True(assets.IsAssetUnlock);
        Assert.True(BagManager.Instance.UnlockItemDictionary.ContainsKey("tree_02"));

        World.Press(assets, "BackMainMenu");
        Assert.False(Screen("GameAssetsMenu").activeSelf);
        // Going back resets the category to Building.
        Assert.Equal(GameAssetState.Building, assets.CurrentState);
    }

    [Theory]
    [InlineData(99, 1, "building_02")]   // price 100
    [InlineData(300, 0, "building_01")]  // owned from the start
    public void WarehouseUnlockRefusedWithoutAskingServer(int gold, int position, string id)
    {
        World.Boot(new PlayerRecord { gold = gold });
        var assets = OpenWarehouse();
        bool owned = BagManager.Instance.UnlockItemDictionary.ContainsKey(id);
        World.Press(assets, "GameAssetsList." + position + ".SelectCommand");

        World.Press(assets, "UnlockAssets");

        // Too little gold, or an item already owned, is refused before any UnlockItem call reaches
        // the server.
        Assert.DoesNotContain("UnlockItem", World.Output.ToString());
        Assert.Equal(gold, PlayerCharacter.Instance.Gold);
        Assert.Equal(owned, assets.IsAssetUnlock);
        Assert.Equal(owned, BagManager.Instance.UnlockItemDictionary.ContainsKey(id));
    }

    [Fact]
    public void SkinShopBuysEquipsAndRoundWearsSkin()
    {
        World.Boot(new PlayerRecord { gold = 200 });
        var shop = OpenSkinShop();
        var view = new CollectionView(shop.AvatarList);
        shop.AvatarCollectionView = view;
        // The view shows no skins at first and only avatar_02 after the purchase.
        Assert.Empty(view);

        shop.SelectedIndex = 3; // Galaxy, 600
        World.Press(shop, "BuyAvatarCommand");
        var box = MessageBoxManager.Instance.CurrentMessagebox;
        Assert.Equal("HintMessageBox", box.name);
        Assert.Equal("钻石不足", box.GetComponentInChildren<UnityEngine.UI.Text>().text);
        // OK closes the hint box and leaves the current box null.
        MessageBoxManager.Instance.OnButtonClick(MessageBoxResult.OK);
        Assert.Null(MessageBoxManager.Instance.CurrentMessagebox);
        Assert.False(box.activeSelf);
        Assert.DoesNotContain("UnlockItem", World.Output.ToString());

        shop.SelectedIndex = 1; // Flame, 150
        World.Press(shop, "BuyAvatarCommand");
        // 200 gold minus 150 leaves 50.
        Assert.Contains("[server] UnlockItem avatar_02 (Avatar) for 150 -> Success, gold 50", World.Output.ToString());
        Assert.True(shop.IsBuyThisAvatar);
        var reopened = new CollectionView(shop.AvatarList);
        shop.AvatarCollectionView = reopened;
        Assert.Equal(new[] { "avatar_02" }, reopened.Cast<AvatarItemModel>().Select(a => a.AvatarItemID));

        shop.EquipedIndex = 1;
        // Setting EquipedIndex sends SelectAvatar and moves IsEquiped from index 0 to index 1.
        Assert.Contains("[server] SelectAvatar avatar_02 ->", World.Output.ToString());
        Assert.True(shop.AvatarList.Single(a => a.Index == 1).IsEquiped);
        Assert.False(shop.AvatarList.Single(a => a.Index == 0).IsEquiped);

        World.EnterCity();
        Host.Step(2);
        var player = Object.FindObjectsOfType<PlayerController>().Single(p => p.isPlayer);
        // In the city, the player's AvatarPivot holds only the equipped skin's model.
        Assert.Equal(new[] { "Avatar1(Clone)" }, Children(player.transform.Find("AvatarPivot")));
    }

    [Fact]
    public void AvatarPreviewShowsSelectedSkinModel()
    {
        World.Boot();
        var shop = OpenSkinShop();
        var model = Screen("SkinMenu").transform.Find("AvatarPreview/Model");
        Assert.Equal(new[] { "Classic(Clone)" }, Children(model));

        shop.SelectedIndex = 3;
        // A step lets the binder swap the preview model.
        Host.Step();

        Assert.Equal(new[] { "Galaxy(Clone)" }, Children(model));

        // Content outside the binder: the new model takes its layer.
        var stand = new GameObject("Stand") { layer = 5 };
        model.GetComponent<PrefabInstantiateBinder>().content = stand.transform;
        shop.SelectedIndex = 2;
        Host.Step();
        Assert.Equal(new[] { "Ocean(Clone)" }, Children(stand.transform));
        // The new model lands under stand and takes stand's layer, 5.
        Assert.Equal(5, stand.transform.GetChild(0).gameObject.layer);
    }

    [Fact]
    public void EscapeOpensExitAdAndBoxNoStaysYesQuits()
    {
        World.Boot();
        int quits = 0;
        // Counts quits through Application.quitting.
        Application.quitting += () => quits++;

        Host.PressKey(KeyCode.Escape);
        // Two steps after Escape, before the ad and the exit box are checked.
        Host.Step(2);
        Assert.Contains("[ads] open interstitial_exit", World.Output.ToString());
        Assert.Equal("ExitMessagebox", MessageBoxManager.Instance.CurrentMessagebox.name);
        // No closes the box without quitting; the second Escape's Yes quits once.
        MessageBoxManager.Instance.OnButtonClick(MessageBoxResult.No);
        Assert.Null(MessageBoxManager.Instance.CurrentMessagebox);
        Assert.Equal(0, quits);

        Host.PressKey(KeyCode.Escape);
        Host.Step(2);
        MessageBoxManager.Instance.OnButtonClick(MessageBoxResult.Yes);
        Assert.Equal(1, quits);
    }

    [Fact]
    public void TapHitsVisibleGraphicsTopmostFirst()
    {
        World.Boot();
        // The label over the button is hit first, then the button, then the background.
        Assert.Equal(new[] { "PlayLabel", "PlayButton", "Background" }, Tap(960, 200));

        MessageBoxManager.Instance.Open("HintMessageBox", new MessageBoxManager.MessageBoxArgs());
        Host.Step();
        // While the hint box is open it blocks the play button; after OK only the background is
        // hit.
        Assert.Equal(new[] { "HintMessageBoxText", "HintMessageBoxPanel", "Background" }, Tap(960, 600));
        MessageBoxManager.Instance.OnButtonClick(MessageBoxResult.OK);
        Host.Step();
        Assert.Equal(new[] { "Background" }, Tap(960, 600));

        // A point where nothing is hit.
        Assert.Empty(Tap(2500, 200));
    }

    [Fact]
    public void EnterGameLoadsCityAndKeepsRewardGetter()
    {
        World.Boot();
        var getter = RewardGetter.Instance;

        World.EnterCity();

        Assert.NotNull(World.Source<GameMenuViewModel>("GameMenuViewModel"));
        Assert.Null(World.Source<MainMenuViewModel>(MainMenuViewModel.BindName));
        // Unity's bool conversion of the getter: it still exists after the scene change, and it is
        // the same instance with its record.
        Assert.True(getter);
        Assert.Same(getter, RewardGetter.Instance);
        Assert.NotNull(getter.rankInfoRecord);
        Assert.Empty(Host.exceptions);
    }

    [Fact]
    public void EqualNameRaisesNothingAndIsNotSent()
    {
        World.Boot(new PlayerRecord { name = "Nova" });
        var menu = Menu();
        var changes = Changes(menu);

        menu.PlayerName = "Nova";
        // Assigning the current name raises no change and sends nothing.
        Assert.Empty(changes);
        Assert.DoesNotContain("SetUsername", World.Output.ToString());

        menu.PlayerName = "Orbit";
        // A new name raises PlayerName and then DisableChangeName, and is sent.
        Assert.Equal(new[] { "PlayerName", "DisableChangeName" }, changes);
        Assert.Contains("[server] SetUsername Orbit ->", World.Output.ToString());
    }

    [Theory]
    [InlineData(0, PlayerRewardModel.Rank.None)]
    [InlineData(1, PlayerRewardModel.Rank.First)]
    [InlineData(2, PlayerRewardModel.Rank.Second)]
    [InlineData(3, PlayerRewardModel.Rank.Third)]
    [InlineData(4, PlayerRewardModel.Rank.None)]
    public void RankNumberGivesShowIcon(int rank, PlayerRewardModel.Rank icon)
    {
        var model = new PlayerRewardModel();
        var changes = Changes(model);

        model.RankNumber = rank;

        Assert.Equal(icon, model.ShowIcon);
        // A new model already has RankNumber 0, so setting 0 raises nothing; any other rank raises
        // RankNumber and then ShowIcon.
        Assert.Equal(rank == 0 ? new string[0] : new[] { "RankNumber", "ShowIcon" }, changes);
    }

    [Fact]
    public void SkinUnlockedWhileShopOpenFlipsItsItem()
    {
        World.Boot(new PlayerRecord { gold = 1000 });
        var shop = OpenSkinShop();
        var galaxy = shop.AvatarList.Single(a => a.AvatarItemID == "avatar_04");
        Assert.False(galaxy.IsUnlcok);
        var events = new List<NotifyCollectionChangedEventArgs>();
        BagManager.Instance.UnlockItemDictionary.CollectionChanged += (sender, e) => events.Add(e);
        var changes = Changes(shop);

        // Unlocks directly through the server service, bypassing the shop's commands.
        ClientService.Instance.ServerService.UnlockItems("avatar_04", ItemType.Avatar, 600);

        var added = Assert.Single(events);
        Assert.Equal(NotifyCollectionChangedAction.Add, added.Action);
        // The bag's single Add event carries one key-value pair for avatar_04, marked as unlocked.
        var pair = (KeyValuePair<string, UnlockItem>)Assert.Single(added.NewItems.Cast<object>());
        Assert.Equal("avatar_04", pair.Key);
        Assert.True(pair.Value.IsUnlock);
        Assert.True(galaxy.IsUnlcok);
        // The shop raises a change with an empty property name.
        Assert.Contains("", changes);
    }

    [Theory]
    [InlineData(null, false, true)]
    [InlineData("fountain_01", false, true)]
    [InlineData("building_03", false, false)]
    [InlineData("building_03", true, true)]
    public void CheckUnlockFollowsAssetsTableAndBag(string itemId, bool unlockFirst, bool unlocked)
    {
        World.Boot(new PlayerRecord { gold = 300 });
        if (unlockFirst)
        {
            // Puts building_03 into the bag before the check.
            ClientService.Instance.ServerService.UnlockItems(itemId, ItemType.Building, 250);
        }
        var item = new GameObject("Item").AddComponent<ItemInfo>();

        // null and fountain_01 count as unlocked; building_03 counts only after it is unlocked
        // first.
        Assert.Equal(unlocked, item.CheckUnlock(itemId));
    }
}
