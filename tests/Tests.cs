/*
 * Tests the Earn Starting Items plug-in end to end through the Host helper. Each test class
 * derives from PluginTest: its constructor starts the game around a fresh temporary config root,
 * and its Dispose restores the culture and deletes that root. Tests write the plug-in's text
 * files, open the starting items screen and press buttons by their text. They then read back
 * screen texts, files, inventories and chat. Parallel runs are turned off because every test
 * drives the same static Host, chat log and current culture.
 */
using FenveRia.EarnStartingItems;
using MiniRpcLib;
using MiniRpcLib.Action;
using RoR2;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh around a new plug-in, with the loader's root in a folder of its own.
public abstract class PluginTest : IDisposable
{
    /// <summary>
    /// A new temporary folder for each test keeps one test's config files out of the next, and
    /// Dispose deletes it recursively.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Saved so Dispose can restore the culture that a test may replace, as the credits test does
    /// with de-DE.
    /// </summary>
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;
    // The tiles' item IDs in the order the screen shows them (see Host.Start).
    protected static readonly int[] shownItems = { 1, 5, 3, 0, 2, 4, 10, 11, 12, 13 };

    protected PluginTest()
    {
        Host.Start(root);
        // The Player folder must exist before a test writes UserStages, ProfileCredits or
        // ItemsPurchased into it, ahead of opening the screen.
        Directory.CreateDirectory(ConfigFile("Player"));
    }

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        Directory.Delete(root, true);
    }

    protected string ConfigFile(string name)
    {
        // Every file the plug-in reads or writes sits under config/FenveRia/Earn Starting Items in
        // the test root, and player files sit one level deeper in Player.
        return Path.Combine(root, "config", "FenveRia", "Earn Starting Items", name);
    }

    protected static string Credits(GameObject screen)
    {
        // The credits label is the screen's first text, ahead of the toggle and Back.
        return Host.Texts(screen)[0];
    }

    // A tile's texts: its icon, price, count, Buy and Sell.
    protected static List<string> TileTexts(GameObject screen, int itemID)
    {
        return Host.Texts(Host.Tile(screen, itemID));
    }
}

public class LoadTests : PluginTest
{
    [Fact]
    public void TheTitleMenuHasOneStartingItemsButtonAfterEachTitleLoad()
    {
        // Loading the title a second time checks that a reload does not add a second button beside
        // the first.
        for (int load = 0; load < 2; ++load)
        {
            Assert.Single(Host.menuController.titleMenuScreen.gameObject.GetComponentsInChildren<Button>(), button => button.GetComponent<Text>().text == "Starting Items");
            Host.LoadTitle();
        }
    }
}

public class ScreenTests : PluginTest
{
    [Fact]
    public void TheButtonOpensTheScreenWithCreditsAndShownItemsInTierOrderAndBackReturns()
    {
        GameObject screen = Host.OpenScreen();

        Assert.Same(UIDrawer.uiDrawer.startingItems.gameObject, screen);
        // With all stages at zero and nothing bought, a fresh profile shows 450 credits.
        Assert.Equal(new[] { "Credits: 450", "Mod Enabled", "Back" }, Host.Texts(screen).Take(3));
        Assert.Equal(new[] { "texWhetstoneIcon", "texLanternIcon", "texCompassIcon", "texCrownIcon", "texHeartIcon", "texMirrorIcon", "texDrumIcon", "texLensIcon", "texEclipseIcon", "texAspectIcon" },
            shownItems.Select(itemID => TileTexts(screen, itemID)[0].Trim('[', ']')));
        Assert.Equal(new[] { "[texWhetstoneIcon]", "40", "x0", "Buy", "Sell" }, TileTexts(screen, 1));
        // Item 0 takes the third price and is drawn in the third tier colour.
        Assert.Equal(FenveRia.EarnStartingItems.Resources.resources.tierColors[2], Host.Tile(screen, 0).GetComponent<Image>().color);

        Host.Press(screen, "Back");
        // Back asks the menu controller for the title screen rather than switching to it at once.
        Assert.Same(Host.menuController.titleMenuScreen, Host.menuController.desiredMenuScreen);
    }

    [Fact]
    public void ShowAllItemsShowsLockedAndUndiscoveredItemsButNotNullIconOrBadOnes()
    {
        File.WriteAllText(ConfigFile("ShowAllItems.txt"), "yes");
        List<string> icons = Host.Texts(Host.OpenScreen()).Where(text => text.StartsWith("[")).ToList();

        Assert.Equal(new[] { "[texWhetstoneIcon]", "[texLanternIcon]", "[texFeatherIcon]", "[texCompassIcon]", "[texKettleIcon]" }, icons.Take(5));
        Assert.DoesNotContain("[texNullIcon]", icons);
        Assert.DoesNotContain("[texBrokenIcon]", icons);
    }

    [Fact]
    public void CreditsComeFromStagesAtTheirMultipliersOrFromProfileCreditsLessWhatIsBought()
    {
        // The multipliers are written and read with a point, also where the system writes 1.5 as 1,5.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        GameObject screen = Host.OpenScreen();
        // Opening the screen creates nine zero stage slots and the default multipliers, and the
        // multipliers keep points even under de-DE.
        Assert.Equal("0,0,0,0,0,0,0,0,0", File.ReadAllText(ConfigFile("Player/UserStages.txt")));
        Assert.Equal("1,2,1,1.5,1,2,4", File.ReadAllText(ConfigFile("RewardMultipliers.txt")));

        // 450 stages at 1, then easy won 1 * (1 * 2 - 1), normal lost 2 * (2 * 1 - 1), hard obliterated 2 * (4 * 1.5 - 1).
        File.WriteAllText(ConfigFile("Player/UserStages.txt"), "1,0,0,0,2,0,0,0,2");
        Host.Press(screen, "Back");
        screen = Host.OpenScreen();
        Assert.Equal("Credits: 463", Credits(screen));

        // Only the first multiplier changes to 2, and the same stages now give 908.
        File.WriteAllText(ConfigFile("RewardMultipliers.txt"), "2,2,1,1.5,1,2,4");
        Host.Press(screen, "Back");
        Assert.Equal("Credits: 908", Credits(Host.OpenScreen()));

        File.WriteAllText(ConfigFile("Player/ProfileCredits.txt"), "1000");
        // Bought lines take the form "itemID,count". From 1000, two of item 1 at 40 and one of
        // item 10 at 350 leave 570.
        File.WriteAllText(ConfigFile("Player/ItemsPurchased.txt"), "1,2\n10,1");
        Host.Press(screen, "Back");
        Assert.Equal("Credits: 570", Credits(Host.OpenScreen()));
    }

    [Fact]
    public void BuyAndSellMoveCreditsCountsAndTheFileAndTooFewCreditsBuyNothing()
    {
        GameObject screen = Host.OpenScreen();

        // Each Buy costs the tile's price, so 450 - 2 * 40 = 370, and the file keeps one line per
        // item holding its count.
        Host.Press(Host.Tile(screen, 1), "Buy");
        Host.Press(Host.Tile(screen, 1), "Buy");
        Assert.Equal("Credits: 370", Credits(screen));
        Assert.Equal("x2", TileTexts(screen, 1)[2]);
        Assert.Equal("1,2", File.ReadAllText(ConfigFile("Player/ItemsPurchased.txt")));
        // Buying twice must not duplicate the tile's Buy button; tiles are named by their item ID.
        Assert.Single(screen.GetComponentsInChildren<Button>(), button => button.gameObject.name == "Buy" && button.transform.parent.gameObject.name == "1");

        Host.Press(Host.Tile(screen, 1), "Sell");
        // Sell refunds the price: 370 + 40 = 410.
        Assert.Equal("Credits: 410", Credits(screen));
        Assert.Equal("x1", TileTexts(screen, 1)[2]);
        Assert.Equal("1,1", File.ReadAllText(ConfigFile("Player/ItemsPurchased.txt")));

        // Item 12 costs 750, more than the 410 held, so the press changes nothing.
        Host.Press(Host.Tile(screen, 12), "Buy");
        Assert.Equal("Credits: 410", Credits(screen));
        Assert.Equal("x0", TileTexts(screen, 12)[2]);
        Assert.Equal("1,1", File.ReadAllText(ConfigFile("Player/ItemsPurchased.txt")));
    }

    [Fact]
    public void ABoughtLineTheCreditsCannotPayForIsDroppedOnOpening()
    {
        File.WriteAllText(ConfigFile("Player/ProfileCredits.txt"), "100");
        // With 100 credits, "1,1" costs 40 and leaves 60, so "0,1" at 400 can't be paid and is
        // dropped.
        File.WriteAllText(ConfigFile("Player/ItemsPurchased.txt"), "1,1\n0,1");
        GameObject screen = Host.OpenScreen();

        Assert.Equal("Credits: 60", Credits(screen));
        Assert.Equal("x1", TileTexts(screen, 1)[2]);
        Assert.Equal("x0", TileTexts(screen, 0)[2]);
    }

    [Fact]
    public void ItemPricesSetTheEightPricesAndALineOfAnotherCountIsIgnored()
    {
        GameObject screen = Host.OpenScreen();
        Assert.Equal("40,100,400,550,750,350,750,550", File.ReadAllText(ConfigFile("ItemPrices.txt")));

        File.WriteAllText(ConfigFile("ItemPrices.txt"), "1,2,3,4,5,6,7,8");
        Host.Press(screen, "Back");
        screen = Host.OpenScreen();
        // The ten tiles share eight prices: items 1 and 5 take the first, and items 10 and 11 take
        // the seventh.
        Assert.Equal(new[] { "1", "1", "2", "3", "4", "5", "6", "6", "7", "8" }, shownItems.Select(itemID => TileTexts(screen, itemID)[1]));

        // Three values are not eight, so the line is ignored and the previous prices stay.
        File.WriteAllText(ConfigFile("ItemPrices.txt"), "9,9,9");
        Host.Press(screen, "Back");
        screen = Host.OpenScreen();
        Assert.Equal(new[] { "1", "1", "2", "3", "4", "5", "6", "6", "7", "8" }, shownItems.Select(itemID => TileTexts(screen, itemID)[1]));
    }

    [Fact]
    public void TheToggleWritesEnabledAndChangesItsText()
    {
        GameObject screen = Host.OpenScreen();

        Host.Press(screen, "Mod Enabled");
        Assert.Equal("Mod Disabled", Host.Texts(screen)[1]);
        // Disabling writes "false", and the button's text flips to show the new state.
        Assert.Equal("false", File.ReadAllText(ConfigFile("Enabled.txt")));

        Host.Press(screen, "Mod Disabled");
        Assert.Equal("Mod Enabled", Host.Texts(screen)[1]);
        Assert.Equal("", File.ReadAllText(ConfigFile("Enabled.txt")));
    }
}

public class RunTests : PluginTest
{
    [Fact]
    public void ARunStartsWithTheBoughtItemsOnceAlsoAfterTheLobbyOpensAgain()
    {
        GameObject screen = Host.OpenScreen();
        Host.Press(Host.Tile(screen, 1), "Buy");
        Host.Press(Host.Tile(screen, 1), "Buy");
        Host.Press(Host.Tile(screen, 10), "Buy");

        for (int run = 1; run <= 2; ++run)
        {
            // Each pass starts a new run, and the bought items must arrive once per run, so the
            // chat grows by exactly two lines a pass.
            Host.StartRun(DifficultyIndex.Normal);
            Inventory inventory = Host.PlayerInventory();
            // Item ID 1 arrives as item index 0 with its bought count of 2, and item ID 10 as
            // equipment index 0.
            Assert.Equal(2, inventory.GetItemCount((ItemIndex)0));
            Assert.Equal((EquipmentIndex)0, inventory.GetEquipmentIndex());
            Assert.Equal(2 * run, Chat.log.Count);
        }
        // One pickup line is written per bought item, naming the player and the count.
        Assert.Equal(new[] { "Player 1 picked up ITEM_WHETSTONE_NAME (2)", "Player 1 picked up EQUIPMENT_DRUM_NAME (1)" }, Chat.log.Take(2));
    }

    [Fact]
    public void ARunStartsWithNothingWhenThePluginIsDisabled()
    {
        File.WriteAllText(ConfigFile("Player/ItemsPurchased.txt"), "1,2\n10,1");
        File.WriteAllText(ConfigFile("Enabled.txt"), "false");

        Host.StartRun(DifficultyIndex.Normal);

        // With Enabled.txt set to false, the bought file is left unused: no items, no equipment
        // and no chat lines.
        Assert.Equal(0, Host.PlayerInventory().GetItemCount((ItemIndex)0));
        Assert.Equal(EquipmentIndex.None, Host.PlayerInventory().GetEquipmentIndex());
        Assert.Empty(Chat.log);
    }

    /// <summary>
    /// Stage slots come three to a difficulty, in the order won, lost, other. So easy won is slot
    /// 0, normal unknown slot 5 and hard lost slot 7, and each run ends after 3 stages.
    /// </summary>
    [Theory]
    [InlineData(DifficultyIndex.Easy, GameResultType.Won, "3,0,0,0,0,0,0,0,0", 456)]
    [InlineData(DifficultyIndex.Normal, GameResultType.Unknown, "0,0,0,0,0,3,0,0,0", 459)]
    [InlineData(DifficultyIndex.Hard, GameResultType.Lost, "0,0,0,0,0,0,0,3,0", 462)]
    public void ARunsEndAddsItsStagesToTheSlotOfItsDifficultyAndResultAndToTheCredits(DifficultyIndex difficulty, GameResultType result, string userStages, int credits)
    {
        Host.EndRun(Host.StartRun(difficulty), 3, result);
        Assert.Equal(userStages, File.ReadAllText(ConfigFile("Player/UserStages.txt")));

        // Credits are read again only on a fresh title load, so the title is loaded before the
        // screen reopens.
        Host.LoadTitle();
        Assert.Equal("Credits: " + credits, Credits(Host.OpenScreen()));
    }

    [Fact]
    public void AnItemPurchasedComesThroughTheNetworkUnchanged()
    {
        ItemPurchased received = null;
        // Registers a server action on the plug-in's MiniRpc instance whose handler keeps the
        // message it receives.
        IRpcAction<ItemPurchased> action = EarnStartingItems.earnStartingItems.miniRPC.RegisterAction<ItemPurchased>(Target.Server, (networkUser, itemPurchased) => received = itemPurchased);
        // Extreme values in each field check that the encoding keeps the sign and the full range.
        ItemPurchased sent = new ItemPurchased(-1, int.MaxValue, uint.MaxValue);

        action.Invoke(sent);

        // A distinct object with equal text shows the message was serialized and read back rather
        // than passed along by reference.
        Assert.NotSame(sent, received);
        Assert.Equal(sent.ToString(), received.ToString());
    }
}
