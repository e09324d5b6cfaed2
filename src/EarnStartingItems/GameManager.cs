/*
 * Collects each player's bought starting items on the server and gives them once both the items
 * and the player's character have arrived. SendItems refreshes Data and, when the mod is enabled,
 * sends each purchase and then a spawn request through the MiniRpc actions that Start registers.
 * Their handlers store the items and set the first status flag, and SetCharacterMaster stores the
 * character and sets the second. Whichever comes last makes SpawnItems give the items, and the
 * third flag stops a second giving. status and items need an entry for the connection beforehand,
 * and ClearItems empties all three tables.
 */
using MiniRpcLib;
using MiniRpcLib.Action;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenveRia.EarnStartingItems
{
    public class GameManager : MonoBehaviour
    {
        // Per player netId: allItemsReceived, characterMasterSet, itemsSpawned.
        public Dictionary<uint, List<bool>> status = new Dictionary<uint, List<bool>>();
        /// <summary>
        /// Per connection, maps each item ID to the count bought; the first count received for an
        /// ID is the one kept.
        /// </summary>
        public Dictionary<uint, Dictionary<int, int>> items = new Dictionary<uint, Dictionary<int, int>>();
        private Dictionary<uint, CharacterMaster> characterMasters = new Dictionary<uint, CharacterMaster>();

        /// <summary>
        /// Registered in Start, which needs EarnStartingItems.earnStartingItems and its miniRPC to
        /// exist already.
        /// </summary>
        private IRpcAction<ItemPurchased> sendItemNetwork;
        private IRpcAction<uint> spawnItemsNetwork;

        private void Start()
        {
            // The handler runs on the server and ignores the sending NetworkUser; the connection
            // to fill comes inside the message.
            sendItemNetwork = EarnStartingItems.earnStartingItems.miniRPC.RegisterAction<ItemPurchased>(Target.Server, (NetworkUser networkUser, ItemPurchased itemInfo) =>
            {
                SendItem(itemInfo);
            }, null);

            spawnItemsNetwork = EarnStartingItems.earnStartingItems.miniRPC.RegisterAction<uint>(Target.Server, (NetworkUser networkUser, uint connectionID) =>
            {
                AttemptSpawnItems(connectionID);
            }, null);
        }

        public void ClearItems()
        {
            status.Clear();
            items.Clear();
            characterMasters.Clear();
        }

        public void SetCharacterMaster(uint connectionID, CharacterMaster givenCharacterMaster)
        {
            characterMasters[connectionID] = givenCharacterMaster;
            // Throws KeyNotFoundException unless status already has a three-flag list for this
            // connection.
            status[connectionID][1] = true;

            // SpawnItems is tried both here and in AttemptSpawnItems, so the later of the two
            // arrivals triggers the giving.
            SpawnItems(connectionID);
        }

        public void SendItems(uint connectionID)
        {
            Data.data.RefreshInfo();

            // When the mod is disabled nothing is sent, not even the spawn request, so the first
            // flag stays false and the player receives nothing.
            if (Data.data.modEnabled)
            {
                foreach (int key in Data.data.itemsPurchased.Keys)
                {
                    sendItemNetwork.Invoke(new ItemPurchased(key, Data.data.itemsPurchased[key], connectionID), null);
                }

                // Sent after the purchases so that, when they are handled in that order, the items
                // are already stored when AttemptSpawnItems runs.
                spawnItemsNetwork.Invoke(connectionID, null);
            }
        }

        public void SendItem(ItemPurchased givenItem)
        {
            // ID -1 and counts of zero or below are dropped, so a purchase of (5, 0) adds nothing.
            if (givenItem.itemID != -1 && givenItem.itemCount > 0)
            {
                // A repeated ID keeps its first count, and an ID that Data.data.ItemExists rejects
                // is not stored.
                if (!items[givenItem.connectionID].ContainsKey(givenItem.itemID))
                {
                    if (Data.data.ItemExists(givenItem.itemID))
                    {
                        items[givenItem.connectionID].Add(givenItem.itemID, givenItem.itemCount);
                    }
                }
            }
        }

        public void AttemptSpawnItems(uint connectionID)
        {
            status[connectionID][0] = true;

            SpawnItems(connectionID);
        }

        public void SpawnItems(uint connectionID)
        {
            if (status[connectionID][0] && status[connectionID][1] && !status[connectionID][2])
            {
                // Set before giving, so a later SetCharacterMaster or spawn request for the same
                // connection gives nothing again.
                status[connectionID][2] = true;
                CharacterBody body = characterMasters[connectionID].GetBody();

                foreach (int itemID in items[connectionID].Keys)
                {
                    PickupIndex pickupIndex;
                    // IDs absent from allItemIDs are taken as equipment. Each one sets the single
                    // equipment slot, so only one can remain, and its count shows only in the
                    // message.
                    if (Data.data.allItemIDs.ContainsKey(itemID))
                    {
                        body.inventory.GiveItem(Data.data.allItemIDs[itemID], items[connectionID][itemID]);
                        pickupIndex = new PickupIndex(Data.data.allItemIDs[itemID]);
                    }
                    else
                    {
                        body.inventory.SetEquipmentIndex(Data.data.allEquipmentIDs[itemID]);
                        pickupIndex = new PickupIndex(Data.data.allEquipmentIDs[itemID]);
                    }

                    // The count is the stored purchase, for example 2 for two Whetstones. Counts
                    // stored through SendItem are above zero, so Convert.ToUInt32 does not throw
                    // on them.
                    Chat.AddPickupMessage(body, pickupIndex.GetPickupNameToken(), pickupIndex.GetPickupColor(), Convert.ToUInt32(items[connectionID][itemID]));
                }
            }
        }
    }
}
