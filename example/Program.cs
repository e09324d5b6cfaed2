// The start: plays the host's part around the plug-in, then uses it as a player would and prints what it shows.
using RoR2;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

// Without an argument the root is BepInEx under the working directory. It is made absolute so that
// the printed path and the later file read agree.
string root = Path.GetFullPath(args.Length > 0 ? args[0] : "BepInEx");
Host.Start(root);
Console.WriteLine("Loader root: " + root);
Console.WriteLine("Title menu: " + string.Join(" | ", Host.Texts(Host.menuController.titleMenuScreen.gameObject)));

GameObject screen = Host.OpenScreen();
Print("Pressed Starting Items", screen);
// The tile is looked up again before each press, because DrawUI replaces every tile whenever it
// runs.
Host.Press(Host.Tile(screen, 1), "Buy");
Host.Press(Host.Tile(screen, 1), "Buy");
Host.Press(Host.Tile(screen, 10), "Buy");
Print("Pressed Buy twice on item 1 (Whetstone) and once on item 10 (Drum)", screen);

Run run = Host.StartRun(DifficultyIndex.Normal);
Inventory inventory = Host.PlayerInventory();
Console.WriteLine("Run started on Normal. Player 1's inventory:");
foreach (ItemIndex itemIndex in ItemCatalog.allItems.Where(itemIndex => inventory.GetItemCount(itemIndex) > 0))
{
    Console.WriteLine("  " + ItemCatalog.GetItemDef(itemIndex).nameToken + " x" + inventory.GetItemCount(itemIndex));
}
EquipmentIndex equipment = inventory.GetEquipmentIndex();
Console.WriteLine("  equipment: " + (equipment == EquipmentIndex.None ? "none" : EquipmentCatalog.GetEquipmentDef(equipment).nameToken));
Console.WriteLine("Chat:");
foreach (string line in Chat.log)
{
    Console.WriteLine("  " + line);
}

// Five stages add 500 points to the profile's stats before the game-over call. The file is then
// read from under the loader root for the profile "Player".
Host.EndRun(run, 5, GameResultType.Won);
Console.WriteLine("Run won on Normal with 5 stages cleared. UserStages.txt: " + File.ReadAllText(Path.Combine(root, "config/FenveRia/Earn Starting Items/Player/UserStages.txt")));
Host.LoadTitle();
Print("Title loaded again, pressed Starting Items", Host.OpenScreen());

// Joins the screen's texts with spaces, then breaks the line before each bracketed icon name, so
// each tile prints as one line: its icon followed by its texts.
static void Print(string step, GameObject screen)
{
    Console.WriteLine(step + ". The screen shows:");
    Console.WriteLine("  " + string.Join(" ", Host.Texts(screen)).Replace(" [", "\n  ["));
}
