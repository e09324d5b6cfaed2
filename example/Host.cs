// The host's part, which the game and the loader play around the plug-in, kept in one place for the example and the tests.
using BepInEx;
using FenveRia.EarnStartingItems;
using RoR2;
using RoR2.Stats;
using RoR2.UI.MainMenu;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// The one profile, registered under the name "Player". AddItem and AddEquipment write into its
    /// discovered pickups, so Start must create it before any of those calls, and EndRun adds to
    /// its stats.
    /// </summary>
    public static UserProfile profile;
    /// <summary>
    /// Set by the scene callback in LoadTitle and replaced by a fresh controller on every title
    /// load, so callers must read it again after each LoadTitle.
    /// </summary>
    public static MainMenuController menuController;

    // Starts the game afresh around a new plug-in, with the loader's root folder at rootPath, and loads the title scene.
    public static EarnStartingItems Start(string rootPath)
    {
        // Destroys every live object, including ones marked DontDestroyOnLoad such as an earlier
        // BepInEx_Manager, so no previous plug-in survives. A parent destroyed first takes its
        // children with it; when the loop reaches those children, Destroy finds them already gone
        // and does nothing.
        foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
        {
            Object.Destroy(gameObject);
        }
        // Clearing the scene callback and the three game hooks drops handlers left from an earlier
        // Start, so they no longer run beside the new plug-in's.
        SceneManager.sceneLoaded = null;
        On.RoR2.PreGameController.OnEnable = null;
        On.RoR2.Run.Start = null;
        On.RoR2.Run.OnClientGameOver = null;
        // Emptied so that the pickup lines read after a run come only from this session.
        Chat.log.Clear();
        // Program later reads the player's UserStages.txt from under this root.
        Paths.BepInExRootPath = rootPath;

        // The catalogues and the profile table are emptied before they are filled again, since
        // Dictionary.Add would throw on the keys that a previous Start left.
        foreach (List<ItemIndex> list in new[] { ItemCatalog.allItems, ItemCatalog.tier1ItemList, ItemCatalog.tier2ItemList, ItemCatalog.tier3ItemList, ItemCatalog.lunarItemList })
        {
            list.Clear();
        }
        ItemCatalog.itemDefs.Clear();
        EquipmentCatalog.allEquipment.Clear();
        EquipmentCatalog.equipmentList.Clear();
        EquipmentCatalog.equipmentDefs.Clear();
        UserProfile.profiles.Clear();
        profile = new UserProfile { loggedIn = true };
        // The stat sheet counts 100 points per completed stage, so 450 * 100 = 45,000 points stand
        // for 450 stages completed before any run. EndRun adds to this total.
        profile.statSheet.values[StatDef.totalStagesCompleted] = 450 * 100;
        UserProfile.profiles.Add("Player", profile);

        // Item IDs are positions in this list: 0 Crown, 1 Whetstone, ... 9 Broken; the equipment follows from 10.
        AddItem(6, ItemCatalog.tier3ItemList, "Crown");
        // The first argument is the ItemIndex value, which is not the item's ID; Whetstone, for
        // one, has index 0.
        AddItem(0, ItemCatalog.tier1ItemList, "Whetstone");
        // With no tier list, Heart goes into allItems only.
        AddItem(7, null, "Heart");
        AddItem(4, ItemCatalog.tier2ItemList, "Compass");
        AddItem(8, ItemCatalog.lunarItemList, "Mirror");
        AddItem(1, ItemCatalog.tier1ItemList, "Lantern");
        // Feather needs the unlockable "Items.Feather", which this profile's unlockables list
        // never receives, so HasUnlockable returns false for it.
        AddItem(2, ItemCatalog.tier1ItemList, "Feather", "Items.Feather");
        // Kettle is left out of the profile's discovered pickups.
        AddItem(5, ItemCatalog.tier2ItemList, "Kettle", "", false);
        // Blank's icon sprite is renamed to texNullIcon, while every other item keeps the
        // tex-name-Icon pattern.
        AddItem(3, ItemCatalog.tier1ItemList, "Blank").pickupIconSprite.name = "texNullIcon";
        // Index 28 leaves a gap after 8, so the registered item indexes are not a contiguous
        // range.
        AddItem(28, ItemCatalog.tier1ItemList, "Broken");
        // The flags are inEquipmentList and isLunar: Eclipse is lunar, and Aspect is in
        // allEquipment but not in equipmentList.
        AddEquipment(0, true, false, "Drum");
        AddEquipment(1, true, false, "Lens");
        AddEquipment(2, true, true, "Eclipse");
        AddEquipment(3, false, false, "Aspect");

        // Both sides are marked active, since one process plays both server and client here.
        NetworkServer.active = true;
        NetworkClient.active = true;
        // Marked DontDestroyOnLoad so that LoadScene, which destroys every other root object,
        // keeps this object and the plug-in on it across title loads.
        GameObject manager = new GameObject("BepInEx_Manager");
        Object.DontDestroyOnLoad(manager);
        // The plug-in is added before LoadTitle, so whatever it sets up on being added is in place
        // when LoadScene raises sceneLoaded for the title.
        EarnStartingItems plugin = manager.AddComponent<EarnStartingItems>();
        LoadTitle();
        return plugin;
    }

    /// <summary>
    /// Registers an item under index in allItems, itemDefs and the given tier list, and returns its
    /// definition so the caller can alter it. The name gives both the token and the icon: "Crown"
    /// becomes ITEM_CROWN_NAME and texCrownIcon. When discovered is true, profile must already
    /// exist, and a repeated index throws in itemDefs.Add.
    /// </summary>
    private static ItemDef AddItem(int index, List<ItemIndex> tierList, string name, string unlockableName = "", bool discovered = true)
    {
        ItemIndex itemIndex = (ItemIndex)index;
        ItemDef itemDef = new ItemDef { nameToken = "ITEM_" + name.ToUpper() + "_NAME", unlockableName = unlockableName, pickupIconSprite = new Sprite { name = "tex" + name + "Icon" } };
        ItemCatalog.allItems.Add(itemIndex);
        ItemCatalog.itemDefs.Add(itemIndex, itemDef);
        if (tierList != null)
        {
            tierList.Add(itemIndex);
        }
        if (discovered)
        {
            profile.discoveredPickups.Add(new PickupIndex(itemIndex));
        }
        return itemDef;
    }

    /// <summary>
    /// Registers equipment the same way, with names such as EQUIPMENT_DRUM_NAME and texDrumIcon.
    /// Every equipment is marked discovered, and equipmentList receives it only when
    /// inEquipmentList is true.
    /// </summary>
    private static void AddEquipment(int index, bool inEquipmentList, bool isLunar, string name)
    {
        EquipmentIndex equipmentIndex = (EquipmentIndex)index;
        EquipmentCatalog.allEquipment.Add(equipmentIndex);
        EquipmentCatalog.equipmentDefs.Add(equipmentIndex, new EquipmentDef { nameToken = "EQUIPMENT_" + name.ToUpper() + "_NAME", isLunar = isLunar, pickupIconSprite = new Sprite { name = "tex" + name + "Icon" } });
        if (inEquipmentList)
        {
            EquipmentCatalog.equipmentList.Add(equipmentIndex);
        }
        profile.discoveredPickups.Add(new PickupIndex(equipmentIndex));
    }

    /// <summary>
    /// LoadScene first destroys the old menu along with every other root object not kept across
    /// loads. This callback then builds a fresh MainMenu with TitleMenu as its child and shows the
    /// title. sceneLoaded is raised only afterwards, so its handlers find the new menu.
    /// </summary>
    public static void LoadTitle()
    {
        SceneManager.LoadScene("title", () =>
        {
            menuController = new GameObject("MainMenu").AddComponent<MainMenuController>();
            menuController.titleMenuScreen = new GameObject("TitleMenu").AddComponent<BaseMainMenuScreen>();
            menuController.titleMenuScreen.transform.SetParent(menuController.transform);
            menuController.SetDesiredMenuScreen(menuController.titleMenuScreen);
        });
    }

    // Presses the title menu's "Starting Items" button and returns the screen that the menu then shows.
    public static GameObject OpenScreen()
    {
        // Press runs the button's listeners at once, so desiredMenuScreen already holds the screen
        // they asked for when it is read below.
        Press(menuController.titleMenuScreen.gameObject, "Starting Items");
        return menuController.desiredMenuScreen.gameObject;
    }

    // Presses the first button under root that is labelled so.
    public static void Press(GameObject root, string label)
    {
        // First throws InvalidOperationException when no button bears the label. The label is read
        // from a Text on the button's own object, which is how Util.CreateButton makes buttons.
        root.GetComponentsInChildren<Button>().First(button => button.GetComponent<Text>().text == label).onClick.Invoke();
    }

    public static GameObject Tile(GameObject screen, int itemID)
    {
        // The parent check matters because text objects are named after their text. An item
        // costing 10 would have a text child named "10" inside its tile, but only the tile itself
        // sits directly under Items.
        return screen.GetComponentsInChildren<Transform>().First(transform => transform.gameObject.name == itemID.ToString() && transform.parent.gameObject.name == "Items").gameObject;
    }

    // What root shows, in order: each text, and each icon by its sprite's name in brackets.
    public static List<string> Texts(GameObject root)
    {
        // Components come depth first, each object's own components before its children's, in the
        // order they were added. Images without a sprite, such as the tile backgrounds that carry
        // only a colour, are skipped.
        List<string> texts = new List<string>();
        foreach (Component component in root.GetComponentsInChildren<Component>())
        {
            if (component is Text)
            {
                texts.Add(((Text)component).text);
            }
            else if (component is Image && ((Image)component).sprite != null)
            {
                texts.Add("[" + ((Image)component).sprite.name + "]");
            }
        }
        return texts;
    }

    // Opens the lobby, with one local player, and starts a run.
    public static Run StartRun(DifficultyIndex difficulty)
    {
        // The lobby comes first. A player is made only when none exists, so a second StartRun
        // reuses Player 1 rather than adding another.
        new GameObject("PreGameController").AddComponent<PreGameController>();
        if (NetworkUser.readOnlyInstancesList.Count == 0)
        {
            NetworkUser networkUser = new GameObject("Player 1").AddComponent<NetworkUser>();
            networkUser.netId = new NetworkInstanceId(1);
            networkUser.isLocalPlayer = true;
        }
        // Adding the Run runs its Start at once, which through the Run.Start hook gives each
        // NetworkUser a master whose body is named after that user's object, here Player 1.
        Run run = new GameObject("Run").AddComponent<Run>();
        run.selectedDifficulty = difficulty;
        return run;
    }

    public static Inventory PlayerInventory()
    {
        // Works only after StartRun has given the first NetworkUser a master; before that,
        // masterController.master is null.
        return NetworkUser.readOnlyInstancesList[0].masterController.master.GetBody().inventory;
    }

    // Ends the run with so many stages cleared, which the game also counts in the profile's stats.
    public static void EndRun(Run run, int stagesCleared, GameResultType result)
    {
        run.stageClearCount = stagesCleared;
        // Five stages add 500 points, so 45,000 becomes 45,500. The stats are updated before the
        // game-over call so that its handlers see the new total.
        profile.statSheet.values[StatDef.totalStagesCompleted] += (ulong)(stagesCleared * 100);
        run.OnClientGameOver(new RunReport { gameResultType = result });
    }
}
