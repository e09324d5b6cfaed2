/*
 * Runs the starting-item economy for one profile. Every item and piece of equipment gets one
 * shared integer ID, each ID has a price by tier, and a point balance is earned, spent and
 * refunded through text files under the BepInEx config folder. PopulateItemCatalogues must run
 * once before anything else, since every lookup goes through its dictionaries and lists.
 * RefreshInfo then reloads settings, stage tallies and purchases in a fixed order. Unless the
 * credits file holds a number, the balance is recomputed from stages and then charged for saved
 * purchases. BuyItem, SellItem and ToggleEnabled change the state, write it back and ask UIDrawer
 * to redraw.
 */
using BepInEx;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;
using RoR2.Stats;

namespace FenveRia.EarnStartingItems
{
    public class Data : MonoBehaviour
    {
        /// <summary>
        /// Set to this instance by PopulateItemCatalogues so that other classes can reach the one
        /// populated instance.
        /// </summary>
        public static Data data = null;

        /// <summary>
        /// Shared ID to ItemIndex. Items take IDs 0, 1, 2… in catalogue order, and equipment IDs
        /// continue after the last item, so one int can name either kind.
        /// </summary>
        public Dictionary<int, ItemIndex> allItemIDs = new Dictionary<int, ItemIndex>();
        /// <summary>
        /// Reverse of allItemIDs, used by SortItems to turn catalogue lists back into shared IDs.
        /// </summary>
        public Dictionary<ItemIndex, int> allItemsIndexes = new Dictionary<ItemIndex, int>();
        /// <summary>
        /// ItemIndex values that ItemExists always rejects, so they never count as existing items.
        /// </summary>
        private List<ItemIndex> badItems = new List<ItemIndex>()
        {
            (ItemIndex)67,
            (ItemIndex)81,
            (ItemIndex)28,
            (ItemIndex)34,
            (ItemIndex)54,
            (ItemIndex)55,
            (ItemIndex)56
        };
        /// <summary>
        /// Filled by PopulateItemCatalogues with every item that is in none of the tier1, tier2,
        /// tier3 or lunar lists.
        /// </summary>
        public List<ItemIndex> bossItems = new List<ItemIndex>();

        /// <summary>
        /// Default prices. They are replaced only when ItemPrices.txt holds eight valid integers,
        /// and are written out as that file when it is missing.
        /// </summary>
        private int tier1Price = 40;
        private int tier2Price = 100;
        private int tier3Price = 400;
        private int bossPrice = 550;
        private int lunarPrice = 750;
        private int equipmentPrice = 350;
        private int lunarEquipmentPrice = 750;
        private int eliteEquipmentPrice = 550;
        /// <summary>
        /// Reward multipliers. defaultMultiplier applies to every stage, and each tallied stage
        /// earns difficulty multiplier times result multiplier in total (see CalculatePoints).
        /// </summary>
        private float defaultMultiplier = 1f;
        private float winMultiplier = 2f;
        private float lossMutliplier = 1f;
        private float obliterateMultiplier = 1.5f;
        private float easyMultiplier = 1f;
        private float normalMultiplier = 2f;
        private float hardMultiplier = 4f;
        /// <summary>
        /// totalStages comes from the profile's stat sheet. The nine tallies below come from
        /// UserStages.txt and grow in UpdateUserStages.
        /// </summary>
        private float totalStages = 0f;
        private float easyWinStages = 0f;
        private float normalWinStages = 0f;
        private float hardWinStages = 0f;
        private float easyLossStages = 0f;
        private float normalLossStages = 0f;
        private float hardLossStages = 0f;
        private float easyObliterateStages = 0f;
        private float normalObliterateStages = 0f;
        private float hardObliterateStages = 0f;

        /// <summary>
        /// -1 means no stored balance, which makes CalculatePoints derive one. After RefreshInfo
        /// this holds the points left once saved purchases are charged.
        /// </summary>
        public int userPoints = -1;
        /// <summary>
        /// Shared ID to the number of copies bought.
        /// </summary>
        public Dictionary<int, int> itemsPurchased = new Dictionary<int, int>();
        /// <summary>
        /// Name of the logged-in profile. It stays empty until GetUserProfileID finds one, and it
        /// names the per-profile subfolder.
        /// </summary>
        public string userProfile = "";
        public string developerName = "FenveRia";
        public string modName = "Earn Starting Items";
        /// <summary>
        /// Set in RefreshInfo to developerName/modName before any path is built from it.
        /// </summary>
        public string modFolder;

        public Dictionary<int, EquipmentIndex> allEquipmentIDs = new Dictionary<int, EquipmentIndex>();
        public Dictionary<EquipmentIndex, int> allEquipmentIndexes = new Dictionary<EquipmentIndex, int>();
        public List<EquipmentIndex> lunarEquipment = new List<EquipmentIndex>();
        public List<EquipmentIndex> eliteEquipment = new List<EquipmentIndex>();

        /// <summary>
        /// The enabled, show-all, prices and multipliers files sit in the mod folder and are
        /// shared. The credits, purchases and stages files sit in the profile subfolder.
        /// </summary>
        private string userPointsFile = "ProfileCredits.txt";
        private string itemPricesFile = "ItemPrices.txt";
        private string itemsPurchasedFile = "ItemsPurchased.txt";
        private string showAllItemsFile = "ShowAllItems.txt";
        private string enabledFile = "Enabled.txt";
        private string rewardMultipliersFile = "RewardMultipliers.txt";
        private string userStagesFile = "UserStages.txt";

        private bool showAllItems = false;
        public bool modEnabled = true;

        /// <summary>
        /// Must be called only once, because Dictionary.Add throws on the keys a second pass would
        /// repeat. counter is not reset between the loops. With 100 items, for example, the first
        /// equipment gets ID 100.
        /// </summary>
        public void PopulateItemCatalogues()
        {
            data = this;
            int counter = 0;
            foreach (ItemIndex itemIndex in ItemCatalog.allItems)
            {
                allItemIDs.Add(counter, itemIndex);
                allItemsIndexes.Add(itemIndex, counter);

                // An item that is in none of the four tier lists becomes a boss item. Boss is
                // therefore the catch-all group for items.
                if (!ItemCatalog.tier1ItemList.Contains(itemIndex) && !ItemCatalog.tier2ItemList.Contains(itemIndex)
                    && !ItemCatalog.tier3ItemList.Contains(itemIndex) && !ItemCatalog.lunarItemList.Contains(itemIndex))
                {
                    bossItems.Add(itemIndex);
                }

                ++counter;
            }

            foreach (EquipmentIndex equipmentIndex in EquipmentCatalog.allEquipment)
            {
                allEquipmentIDs.Add(counter, equipmentIndex);
                allEquipmentIndexes.Add(equipmentIndex, counter);

                // Equipment missing from equipmentList counts as elite. Listed equipment flagged
                // lunar counts as lunar. Everything else is in neither list and is priced as
                // regular equipment.
                if (!EquipmentCatalog.equipmentList.Contains(equipmentIndex))
                {
                    eliteEquipment.Add(equipmentIndex);
                }
                else if (EquipmentCatalog.GetEquipmentDef(equipmentIndex).isLunar)
                {
                    lunarEquipment.Add(equipmentIndex);
                }

                ++counter;
            }
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so the shared mod
        /// folder exists once this returns.
        /// </summary>
        public void MakeDirectoryExist()
        {
            if (!Directory.Exists(Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile))
            {
                Directory.CreateDirectory(Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile);
            }
        }

        /// <summary>
        /// The order matters. modFolder and userProfile must be set before any path is built, and
        /// the folder must exist before files are written. Points, stages and multipliers must load
        /// before CalculatePoints. Prices must load before GetItemsPurchased, which charges each
        /// saved purchase at the current price.
        /// </summary>
        public void RefreshInfo()
        {
            modFolder = developerName + @"/" + modName;
            GetUserProfileID();
            MakeDirectoryExist();
            GetEnabled();
            GetShowAllItems();
            GetUserPoints();
            GetUserStages();
            GetRewardMultipliers();
            CalculatePoints();
            GetItemPrices();
            GetItemsPurchased();
        }

        /// <summary>
        /// If several profiles are logged in, the last one in the list wins. If none is,
        /// userProfile keeps its previous value.
        /// </summary>
        private void GetUserProfileID()
        {
            List<string> userProfileIDs = UserProfile.GetAvailableProfileNames();
            foreach (string userProfileName in userProfileIDs)
            {
                if (UserProfile.GetProfile(userProfileName).loggedIn == true)
                {
                    userProfile = userProfileName;
                }
            }
        }

        /// <summary>
        /// Any text at all in the file disables the mod, whatever it says. A missing file is
        /// created empty, which means enabled.
        /// </summary>
        private void GetEnabled()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + enabledFile;
            modEnabled = true;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    modEnabled = false;
                }
            }
            else
            {
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.Write("");
                sw.Close();
            }
        }

        /// <summary>
        /// Same rule as GetEnabled: a non-empty file turns on showAllItems, and a missing file is
        /// created empty.
        /// </summary>
        private void GetShowAllItems()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + showAllItemsFile;
            showAllItems = false;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    showAllItems = true;
                }
            }
            else
            {
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.Write("");
                sw.Close();
            }
        }

        /// <summary>
        /// Reloads the balance from the credits file, or leaves -1 so that CalculatePoints derives
        /// it.
        /// </summary>
        private void GetUserPoints()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile + @"/" + userPointsFile;
            userPoints = -1;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    // If parsing fails, TryParse writes 0, so unreadable text gives a balance of 0
                    // rather than -1. Values below -1 are raised to -1, which also triggers
                    // recalculation.
                    int.TryParse(item, out userPoints);
                    userPoints = Mathf.Max(-1, userPoints);
                }
            }
            else
            {
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.Write("");
                sw.Close();
            }
        }

        /// <summary>
        /// Loads totalStages from the profile stats and the nine per-difficulty, per-result tallies
        /// from UserStages.txt.
        /// </summary>
        private void GetUserStages()
        {
            if (userProfile != "")
            {
                ulong stagesCompleted = UserProfile.GetProfile(userProfile).statSheet.GetStatPointValue(StatDef.totalStagesCompleted);
                // The profile's completed-stage count is divided by 100 and floored. For example,
                // 1234 gives 12.
                totalStages = Mathf.FloorToInt(Convert.ToInt32(stagesCompleted) / 100f);
            }

            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile + @"/" + userStagesFile;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    string[] itemParts = item.Split(',');
                    // Exactly nine comma-separated values are required, in the order easy, normal,
                    // hard, each as win, loss, obliterate. Any other count leaves the current
                    // tallies unchanged.
                    if (itemParts.Length == 9)
                    {
                        List<int> multiplierTemp = new List<int>();
                        bool worked = true;

                        // Negatives are raised to 0. The first value that fails to parse stops the
                        // loop, leaves worked false and discards all nine.
                        foreach (string itemPart in itemParts)
                        {
                            int temp = 0;
                            worked = int.TryParse(itemPart, out temp);
                            multiplierTemp.Add(Mathf.Max(0, temp));
                            if (!worked)
                            {
                                break;
                            }
                        }

                        if (worked)
                        {
                            easyWinStages = multiplierTemp[0];
                            easyLossStages = multiplierTemp[1];
                            easyObliterateStages = multiplierTemp[2];
                            normalWinStages = multiplierTemp[3];
                            normalLossStages = multiplierTemp[4];
                            normalObliterateStages = multiplierTemp[5];
                            hardWinStages = multiplierTemp[6];
                            hardLossStages = multiplierTemp[7];
                            hardObliterateStages = multiplierTemp[8];
                        }
                    }
                }
            }
            else
            {
                // A missing file is created with the current tallies, which are zero on a fresh
                // instance.
                SaveUserStages();
            }
        }

        private void GetItemPrices()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + itemPricesFile;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    string[] itemParts = item.Split(',');
                    // Eight values are expected in the order tier1, tier2, tier3, boss, lunar,
                    // equipment, lunar equipment, elite equipment. Negatives are raised to 0, and
                    // any parse failure keeps the defaults.
                    if (itemParts.Length == 8)
                    {
                        List<int> multiplierTemp = new List<int>();
                        bool worked = true;

                        foreach (string itemPart in itemParts)
                        {
                            int temp = 0;
                            worked = int.TryParse(itemPart, out temp);
                            multiplierTemp.Add(Mathf.Max(0, temp));
                            if (!worked)
                            {
                                break;
                            }
                        }

                        if (worked)
                        {
                            tier1Price = multiplierTemp[0];
                            tier2Price = multiplierTemp[1];
                            tier3Price = multiplierTemp[2];
                            bossPrice = multiplierTemp[3];
                            lunarPrice = multiplierTemp[4];
                            equipmentPrice = multiplierTemp[5];
                            lunarEquipmentPrice = multiplierTemp[6];
                            eliteEquipmentPrice = multiplierTemp[7];
                        }
                    }
                }
            }
            else
            {
                // Writes the current prices in the same order the reader expects, so the file can
                // be edited by hand.
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.Write(tier1Price.ToString() + ',' + tier2Price.ToString() + ',' + tier3Price.ToString() + ',' + bossPrice.ToString()
                    + ',' + lunarPrice.ToString() + ',' + equipmentPrice.ToString() + ',' + lunarEquipmentPrice.ToString() + ',' + eliteEquipmentPrice.ToString());
                sw.Close();
            }
        }

        /// <summary>
        /// Each line is "ID,count", and fields after the second are ignored. A line is accepted
        /// only when the ID exists, is unlocked, has not been seen before and is affordable from
        /// what is left. For example, 500 points and "3,2" for a 40-point item charge 80 and leave
        /// 420. Rejected lines are dropped, and the next SaveItemsPurchased no longer writes them.
        /// </summary>
        private void GetItemsPurchased()
        {
            itemsPurchased.Clear();
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile + @"/" + itemsPurchasedFile;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                List<string> items = new List<string>();
                while (sr.Peek() >= 0)
                {
                    items.Add(sr.ReadLine());
                }
                sr.Close();

                foreach (string item in items)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        string[] itemParts = item.Split(',');
                        if (itemParts.Length > 1)
                        {
                            int itemID = 0;
                            int itemCount = 0;
                            bool worked1 = int.TryParse(itemParts[0], out itemID);
                            bool worked2 = int.TryParse(itemParts[1], out itemCount);
                            if (worked1 && worked2)
                            {
                                if (ItemExists(itemID))
                                {
                                    if (UnlockedItem(itemID))
                                    {
                                        // If an ID appears on several lines, only the first line
                                        // counts.
                                        if (!itemsPurchased.ContainsKey(itemID))
                                        {
                                            // The check runs against the balance left after
                                            // earlier lines, so line order decides which purchases
                                            // survive when points run short.
                                            if (userPoints >= GetItemPoints(itemID)*itemCount)
                                            {
                                                itemsPurchased.Add(itemID, itemCount);
                                                userPoints -= GetItemPoints(itemID)*itemCount;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seven values are read in the order default, win, loss, obliterate, easy, normal, hard.
        /// InvariantCulture makes "1.5" parse the same under any system locale.
        /// </summary>
        private void GetRewardMultipliers()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + rewardMultipliersFile;
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                string item = sr.ReadToEnd();
                sr.Close();
                if (!string.IsNullOrEmpty(item))
                {
                    string[] itemParts = item.Split(',');
                    // Negatives are raised to 0. Any count other than seven, or a parse failure,
                    // keeps the current multipliers.
                    if (itemParts.Length == 7)
                    {
                        List<float> multiplierTemp = new List<float>();
                        bool worked = true;

                        foreach (string itemPart in itemParts)
                        {
                            float temp = 0;
                            worked = float.TryParse(itemPart, NumberStyles.Float, CultureInfo.InvariantCulture, out temp);
                            multiplierTemp.Add(Mathf.Max(0f, temp));
                            if (!worked)
                            {
                                break;
                            }
                        }

                        if (worked)
                        {
                            defaultMultiplier = multiplierTemp[0];
                            winMultiplier = multiplierTemp[1];
                            lossMutliplier = multiplierTemp[2];
                            obliterateMultiplier = multiplierTemp[3];
                            easyMultiplier = multiplierTemp[4];
                            normalMultiplier = multiplierTemp[5];
                            hardMultiplier = multiplierTemp[6];
                        }
                    }
                }
            }
            else
            {
                // A missing file gets the current multipliers, written in InvariantCulture so that
                // the reader above accepts them.
                StreamWriter sw = new StreamWriter(filePath, false);
                sw.Write(defaultMultiplier.ToString(CultureInfo.InvariantCulture) + ',' + winMultiplier.ToString(CultureInfo.InvariantCulture) + ',' + lossMutliplier.ToString(CultureInfo.InvariantCulture) + ',' + obliterateMultiplier.ToString(CultureInfo.InvariantCulture)
                    + ',' + easyMultiplier.ToString(CultureInfo.InvariantCulture) + ',' + normalMultiplier.ToString(CultureInfo.InvariantCulture) + ',' + hardMultiplier.ToString(CultureInfo.InvariantCulture));
                sw.Close();
            }
        }

        /// <summary>
        /// Runs only when no balance was stored. Every stage first earns defaultMultiplier. Each
        /// tallied stage then adds its difficulty×result product minus the default, so its total
        /// becomes that product. With the defaults, totalStages 10 and normalWinStages 5 give 10 +
        /// 5×(2×2−1) = 25. A product smaller than the default subtracts points. The sum is floored.
        /// </summary>
        private void CalculatePoints()
        {
            if (userPoints == -1)
            {
                float points = defaultMultiplier * totalStages;

                points += easyWinStages * (easyMultiplier * winMultiplier - defaultMultiplier);
                points += easyLossStages * (easyMultiplier * lossMutliplier - defaultMultiplier);
                points += easyObliterateStages * (easyMultiplier * obliterateMultiplier - defaultMultiplier);
                points += normalWinStages * (normalMultiplier * winMultiplier - defaultMultiplier);
                points += normalLossStages * (normalMultiplier * lossMutliplier - defaultMultiplier);
                points += normalObliterateStages * (normalMultiplier * obliterateMultiplier - defaultMultiplier);
                points += hardWinStages * (hardMultiplier * winMultiplier - defaultMultiplier);
                points += hardLossStages * (hardMultiplier * lossMutliplier - defaultMultiplier);
                points += hardObliterateStages * (hardMultiplier * obliterateMultiplier - defaultMultiplier);

                userPoints = Mathf.FloorToInt(points);
            }
        }

        /// <summary>
        /// True for an item that has a pickup icon whose name is not "texNullIcon" and that is not
        /// in badItems. Equipment passes the icon test only. Unknown IDs return false.
        /// </summary>
        public bool ItemExists(int itemID)
        {
            if (allItemIDs.ContainsKey(itemID))
            {
                if (ItemCatalog.GetItemDef(allItemIDs[itemID]).pickupIconSprite != null && ItemCatalog.GetItemDef(allItemIDs[itemID]).pickupIconSprite.name != "texNullIcon")
                {
                    if (badItems.Contains(allItemIDs[itemID]) == false)
                    {
                        return true;
                    }
                }
            }
            else if (allEquipmentIDs.ContainsKey(itemID))
            {
                if (EquipmentCatalog.GetEquipmentDef(allEquipmentIDs[itemID]).pickupIconSprite != null && EquipmentCatalog.GetEquipmentDef(allEquipmentIDs[itemID]).pickupIconSprite.name != "texNullIcon")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// showAllItems bypasses the profile checks. Otherwise the profile must hold the unlockable
        /// and must also have discovered the pickup. Unknown IDs return false. userProfile must
        /// name an existing profile.
        /// </summary>
        public bool UnlockedItem(int itemID)
        {
            if (allItemIDs.ContainsKey(itemID))
            {
                if (showAllItems == true)
                {
                    return true;
                }
                else if (UserProfile.GetProfile(userProfile).HasUnlockable(ItemCatalog.GetItemDef(allItemIDs[itemID]).unlockableName) == true)
                {
                    if (UserProfile.GetProfile(userProfile).HasDiscoveredPickup(new PickupIndex(allItemIDs[itemID])) == true)
                    {
                        return true;
                    }
                }
            }
            else if (allEquipmentIDs.ContainsKey(itemID))
            {
                if (showAllItems == true)
                {
                    return true;
                }
                else if (UserProfile.GetProfile(userProfile).HasUnlockable(EquipmentCatalog.GetEquipmentDef(allEquipmentIDs[itemID]).unlockableName) == true)
                {
                    if (UserProfile.GetProfile(userProfile).HasDiscoveredPickup(new PickupIndex(allEquipmentIDs[itemID])) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The order of checks matters for equipment. Lunar equipment is also in equipmentList, so
        /// it must be tested first or it would get the regular price. IDs that match nothing fall
        /// through to 1000.
        /// </summary>
        public int GetItemPoints(int itemID)
        {
            if (allItemIDs.ContainsKey(itemID))
            {
                if (ItemCatalog.tier1ItemList.Contains(allItemIDs[itemID]))
                {
                    return tier1Price;
                }
                else if (ItemCatalog.tier2ItemList.Contains(allItemIDs[itemID]))
                {
                    return tier2Price;
                }
                else if (ItemCatalog.tier3ItemList.Contains(allItemIDs[itemID]))
                {
                    return tier3Price;
                }
                else if (bossItems.Contains(allItemIDs[itemID]))
                {
                    return bossPrice;
                }
                else if (ItemCatalog.lunarItemList.Contains(allItemIDs[itemID]))
                {
                    return lunarPrice;
                }
            }
            else if (allEquipmentIDs.ContainsKey(itemID))
            {
                if (lunarEquipment.Contains(allEquipmentIDs[itemID]))
                {
                    return lunarEquipmentPrice;
                }
                else if (EquipmentCatalog.equipmentList.Contains(allEquipmentIDs[itemID]))
                {
                    return equipmentPrice;
                }
                else if (eliteEquipment.Contains(allEquipmentIDs[itemID]))
                {
                    return eliteEquipmentPrice;
                }
            }
            return 1000;
        }

        /// <summary>
        /// Groups 0 to 5 follow the same split as GetItemPoints. Lunar items and lunar equipment
        /// share 4. All other equipment and unknown IDs get 5.
        /// </summary>
        public int GetItemTier(int givenID)
        {
            if (allItemIDs.ContainsKey(givenID))
            {
                if (ItemCatalog.tier1ItemList.Contains(allItemIDs[givenID]))
                {
                    return 0;
                }
                else if (ItemCatalog.tier2ItemList.Contains(allItemIDs[givenID]))
                {
                    return 1;
                }
                else if (ItemCatalog.tier3ItemList.Contains(allItemIDs[givenID]))
                {
                    return 2;
                }
                else if (bossItems.Contains(allItemIDs[givenID]))
                {
                    return 3;
                }
                else if (ItemCatalog.lunarItemList.Contains(allItemIDs[givenID]))
                {
                    return 4;
                }
            }
            else if (allEquipmentIDs.ContainsKey(givenID))
            {
                if (lunarEquipment.Contains(allEquipmentIDs[givenID]))
                {
                    return 4;
                }
                else
                {
                    return 5;
                }
            }
            return 5;
        }

        /// <summary>
        /// Buys one copy. If the balance is short, nothing happens. The folder is recreated before
        /// saving in case it was removed since RefreshInfo.
        /// </summary>
        public void BuyItem(int itemID)
        {
            if (userPoints >= GetItemPoints(itemID))
            {
                if (!itemsPurchased.ContainsKey(itemID))
                {
                    itemsPurchased.Add(itemID, 0);
                }

                ++itemsPurchased[itemID];
                userPoints -= GetItemPoints(itemID);
                MakeDirectoryExist();
                SaveItemsPurchased();

                UIDrawer.uiDrawer.Refresh();
            }
        }

        /// <summary>
        /// Refunds one copy at the current price, so a price changed since the purchase changes the
        /// refund. The entry is removed at zero, so only positive counts stay stored. IDs not in
        /// the dictionary are ignored.
        /// </summary>
        public void SellItem(int itemID)
        {
            if (itemsPurchased.ContainsKey(itemID))
            {
                --itemsPurchased[itemID];
                if (itemsPurchased[itemID] == 0)
                {
                    itemsPurchased.Remove(itemID);
                }

                userPoints += GetItemPoints(itemID);
                MakeDirectoryExist();
                SaveItemsPurchased();

                UIDrawer.uiDrawer.Refresh();
            }
        }

        /// <summary>
        /// Writes one "ID,count" per line, the format GetItemsPurchased reads. The trailing newline
        /// is trimmed, and an empty dictionary writes an empty file.
        /// </summary>
        private void SaveItemsPurchased()
        {
            string itemsOutput = "";
            foreach (int key in itemsPurchased.Keys)
            {
                itemsOutput += key.ToString() + ',' + itemsPurchased[key].ToString() + '\n';
            }

            if (itemsOutput.Length > 0)
            {
                itemsOutput = itemsOutput.Substring(0, itemsOutput.Length - 1);
            }

            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile + @"/" + itemsPurchasedFile;
            StreamWriter sw = new StreamWriter(filePath, false);
            sw.Write(itemsOutput);
            sw.Close();
        }

        /// <summary>
        /// Adds run.stageClearCount to one tally chosen by the run's difficulty and result type.
        /// Result 1 goes to the win tally, 0 to loss and 2 to obliterate. Other difficulties or
        /// results add nothing, but the file is still rewritten.
        /// </summary>
        public void UpdateUserStages(Run run, RunReport runReport)
        {
            if (run.selectedDifficulty == DifficultyIndex.Easy)
            {
                if (runReport.gameResultType == (GameResultType)1)
                {
                    easyWinStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)0)
                {
                    easyLossStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)2)
                {
                    easyObliterateStages += run.stageClearCount;
                }
            }
            else if (run.selectedDifficulty == DifficultyIndex.Normal)
            {
                if (runReport.gameResultType == (GameResultType)1)
                {
                    normalWinStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)0)
                {
                    normalLossStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)2)
                {
                    normalObliterateStages += run.stageClearCount;
                }
            }
            else if (run.selectedDifficulty == DifficultyIndex.Hard)
            {
                if (runReport.gameResultType == (GameResultType)1)
                {
                    hardWinStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)0)
                {
                    hardLossStages += run.stageClearCount;
                }
                else if (runReport.gameResultType == (GameResultType)2)
                {
                    hardObliterateStages += run.stageClearCount;
                }
            }

            SaveUserStages();
        }

        /// <summary>
        /// Writes the nine tallies in the order GetUserStages reads them.
        /// </summary>
        private void SaveUserStages()
        {
            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + userProfile + @"/" + userStagesFile;
            StreamWriter sw = new StreamWriter(filePath, false);

            sw.Write(easyWinStages.ToString() + ',' + easyLossStages.ToString() + ',' + easyObliterateStages.ToString() 
                + ',' + normalWinStages.ToString() + ',' + normalLossStages.ToString() + ',' + normalObliterateStages.ToString()
                + ',' + hardWinStages.ToString() + ',' + hardLossStages.ToString() + ',' + hardObliterateStages.ToString());
            sw.Close();
        }

        /// <summary>
        /// Returns the given IDs in display order: tier1, tier2, tier3, boss and lunar items, then
        /// regular, lunar and elite equipment. IDs in none of these lists are dropped, and an ID
        /// repeated in the input appears once.
        /// </summary>
        public List<int> SortItems(List<int> givenItems)
        {
            List<int> sortedItems = new List<int>();
            foreach (ItemIndex givenItem in ItemCatalog.tier1ItemList)
            {
                if (givenItems.Contains(allItemsIndexes[givenItem]))
                {
                    sortedItems.Add(allItemsIndexes[givenItem]);
                }
            }
            foreach (ItemIndex givenItem in ItemCatalog.tier2ItemList)
            {
                if (givenItems.Contains(allItemsIndexes[givenItem]))
                {
                    sortedItems.Add(allItemsIndexes[givenItem]);
                }
            }
            foreach (ItemIndex givenItem in ItemCatalog.tier3ItemList)
            {
                if (givenItems.Contains(allItemsIndexes[givenItem]))
                {
                    sortedItems.Add(allItemsIndexes[givenItem]);
                }
            }
            foreach (ItemIndex givenItem in bossItems)
            {
                if (givenItems.Contains(allItemsIndexes[givenItem]))
                {
                    sortedItems.Add(allItemsIndexes[givenItem]);
                }
            }
            foreach (ItemIndex givenItem in ItemCatalog.lunarItemList)
            {
                if (givenItems.Contains(allItemsIndexes[givenItem]))
                {
                    sortedItems.Add(allItemsIndexes[givenItem]);
                }
            }

            foreach (EquipmentIndex givenItem in EquipmentCatalog.equipmentList)
            {
                // Lunar equipment is skipped here so that it appears only in its own group below.
                if (givenItems.Contains(allEquipmentIndexes[givenItem]) && !lunarEquipment.Contains(givenItem))
                {
                    sortedItems.Add(allEquipmentIndexes[givenItem]);
                }
            }
            foreach (EquipmentIndex givenItem in lunarEquipment)
            {
                if (givenItems.Contains(allEquipmentIndexes[givenItem]))
                {
                    sortedItems.Add(allEquipmentIndexes[givenItem]);
                }
            }
            foreach (EquipmentIndex givenItem in eliteEquipment)
            {
                if (givenItems.Contains(allEquipmentIndexes[givenItem]))
                {
                    sortedItems.Add(allEquipmentIndexes[givenItem]);
                }
            }

            return sortedItems;
        }

        /// <summary>
        /// Flips the flag, writes it to disk and redraws the UI.
        /// </summary>
        public void ToggleEnabled()
        {
            modEnabled = !modEnabled;
            SaveEnabled();
            UIDrawer.uiDrawer.Refresh();
        }

        /// <summary>
        /// Writes "false" when disabled and an empty file when enabled, matching GetEnabled's
        /// non-empty rule.
        /// </summary>
        private void SaveEnabled()
        {
            string saveText = "";
            if (modEnabled == false)
            {
                saveText = "false";
            }

            string filePath = Paths.BepInExRootPath + @"/config/" + modFolder + @"/" + enabledFile;
            StreamWriter sw = new StreamWriter(filePath, false);
            sw.Write(saveText);
            sw.Close();
        }
    }
}
