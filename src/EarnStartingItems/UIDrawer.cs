/*
 * Builds the Starting Items screen once and redraws its contents from Data.data. CreateCanvas
 * makes a canvas holding a credits text, an enable toggle, a Back button and an empty Items
 * container. DrawUI, also reached through Refresh, rewrites the labels, empties Items and adds one
 * tile per item that exists and is unlocked, in SortItems order. Each tile holds a tier-coloured
 * background, the icon, cost and count texts, and Buy and Sell buttons wired to Data. CreateCanvas
 * must run first, since DrawUI uses the fields it sets.
 */
using RoR2;
using RoR2.UI.MainMenu;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace FenveRia.EarnStartingItems
{
    public class UIDrawer : MonoBehaviour
    {
        public static UIDrawer uiDrawer = null;

        public BaseMainMenuScreen startingItems;
        private Text creditsText;
        private Text enabledText;
        private GameObject itemsArea;

        public void CreateCanvas()
        {
            uiDrawer = this;
            GameObject canvasObject = new GameObject("Starting Items");
            canvasObject.AddComponent<Canvas>();
            startingItems = canvasObject.AddComponent<BaseMainMenuScreen>();

            creditsText = Util.util.CreateText(canvasObject.transform, "");
            // GetComponent<Text> works because CreateButton puts the Button on the text's own
            // object.
            enabledText = Util.util.CreateButton(canvasObject.transform, "", () => Data.data.ToggleEnabled()).GetComponent<Text>();
            Util.util.CreateButton(canvasObject.transform, "Back", () => EarnStartingItems.earnStartingItems.SetMenuTitle());

            itemsArea = new GameObject("Items");
            itemsArea.transform.SetParent(canvasObject.transform);
        }

        public void DrawUI()
        {
            creditsText.text = "Credits: " + Data.data.userPoints.ToString();
            enabledText.text = Data.data.modEnabled ? "Mod Enabled" : "Mod Disabled";

            // Walks from the last child down. Destroy unparents a child at once in this engine,
            // shifting the later children down, so going upward from 0 would skip every other
            // child.
            for (int i = itemsArea.transform.childCount - 1; i >= 0; --i)
            {
                Destroy(itemsArea.transform.GetChild(i).gameObject);
            }

            List<int> shownItems = new List<int>();
            // Items come before equipment, and only IDs that pass both checks are kept for
            // sorting.
            foreach (int itemID in Data.data.allItemIDs.Keys.Concat(Data.data.allEquipmentIDs.Keys))
            {
                if (Data.data.ItemExists(itemID) && Data.data.UnlockedItem(itemID))
                {
                    shownItems.Add(itemID);
                }
            }

            foreach (int itemID in Data.data.SortItems(shownItems))
            {
                DrawItem(itemID);
            }
        }

        private void DrawItem(int itemID)
        {
            // Named by its ID so that Host.Tile can find it directly under Items.
            GameObject tile = new GameObject(itemID.ToString());
            tile.transform.SetParent(itemsArea.transform);
            // GetItemTier must return 0 to 5, the six entries of tierColors.
            tile.AddComponent<Image>().color = Resources.resources.tierColors[Data.data.GetItemTier(itemID)];

            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(tile.transform);
            // IDs missing from allItemIDs are taken as equipment.
            if (Data.data.allItemIDs.ContainsKey(itemID))
            {
                icon.AddComponent<Image>().sprite = ItemCatalog.GetItemDef(Data.data.allItemIDs[itemID]).pickupIconSprite;
            }
            else
            {
                icon.AddComponent<Image>().sprite = EquipmentCatalog.GetEquipmentDef(Data.data.allEquipmentIDs[itemID]).pickupIconSprite;
            }

            // Items not yet bought show x0.
            int itemCount = Data.data.itemsPurchased.ContainsKey(itemID) ? Data.data.itemsPurchased[itemID] : 0;
            Util.util.CreateText(tile.transform, Data.data.GetItemPoints(itemID).ToString());
            Util.util.CreateText(tile.transform, "x" + itemCount.ToString());
            // Each lambda captures this call's itemID, so every tile's buttons act on their own
            // item.
            Util.util.CreateButton(tile.transform, "Buy", () => Data.data.BuyItem(itemID));
            Util.util.CreateButton(tile.transform, "Sell", () => Data.data.SellItem(itemID));
        }

        public void Refresh()
        {
            DrawUI();
        }
    }
}
