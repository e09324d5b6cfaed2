/*
 * Gathers a client's purchased starting items on the server and gives them to that player's
 * character once both the item list and the character master are known. Start registers two
 * MiniRpc server actions: one records a single item into playerItems, the other marks the list as
 * complete. The client with authority refreshes Data.data, sends each purchased item, then sends
 * the completion call. SpawnItems runs from both the completion handler and SetCharacterMaster, so
 * whichever comes last does the grant, and itemsSpawned keeps it to one run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using RoR2;
using Facepunch;
using MiniRpcLib;
using MiniRpcLib.Action;

namespace FenveRia
{
    namespace EarnStartingItems
    {
        public class Player : NetworkBehaviour
        {
            public NetworkConnection networkConnection;
            private Vector3 itemPosition;
            private Vector3 itemVelocity;

            /// <summary>
            /// Maps item ID to purchased count; only the first entry for an ID is kept, so later
            /// duplicates are dropped.
            /// </summary>
            private Dictionary<int, int> playerItems = new Dictionary<int, int>();
            private bool itemsSpawned = false;
            private bool spawnTransformSet = false;
            private bool characterMasterSet = false;
            private bool allItemsReceived = false;

            private CharacterMaster characterMaster;

            /// <summary>
            /// Every Player component creates its MiniRpc instance under this same fixed
            /// identifier, and both actions are registered on it in Start.
            /// </summary>
            private string guid = "FenveRiaEarnStartingItemsPlayer";
            private MiniRpcInstance miniRPC;

            private IRpcAction<ItemPurchased> sendItemNetwork;
            private IRpcAction<int> spawnItemsNetwork;

            private void OnDestroy()
            {
                print("a");
            }

            private void Start()
            {
                print("test");
                print(Facepunch.Steamworks.Client.Instance.Lobby.CurrentLobby.ToString());
                miniRPC = MiniRpc.CreateInstance(guid);

                sendItemNetwork = miniRPC.RegisterAction<ItemPurchased>(Target.Server, (NetworkUser networkUser, ItemPurchased itemInfo) =>
                {
                    // Server handlers run on every Player component, so the sender's connection is
                    // compared with this player's to keep items from landing on another player's
                    // record.
                    if (networkUser.connectionToClient == networkConnection)
                    {
                        SendItem(itemInfo);
                    }
                }, null);

                spawnItemsNetwork = miniRPC.RegisterAction<int>(Target.Server, (NetworkUser networkUser, int filler) =>
                {
                    if (networkUser.connectionToClient == networkConnection)
                    {
                        AttemptSpawnItems(filler);
                    }
                }, null);

                if (NetworkClient.active && gameObject.GetComponent<NetworkIdentity>().hasAuthority)
                {
                    SendItems();
                }
            }

            public override void OnStartAuthority()
            {
                base.OnStartAuthority();

                // SendItems is tried from both Start and OnStartAuthority; the null check skips
                // the call when the actions have not been registered yet.
                if (NetworkServer.active && sendItemNetwork != null && gameObject.GetComponent<NetworkIdentity>().hasAuthority)
                {
                    SendItems();
                }
            }

            public void SetTransform(Transform givenTransform)
            {
                itemPosition = givenTransform.position;
                itemVelocity = givenTransform.forward * 0;
                spawnTransformSet = true;

                SpawnItems();       
            }

            public void SetCharacterMaster(CharacterMaster givenCharacterMaster)
            {
                characterMaster = givenCharacterMaster;
                characterMasterSet = true;

                SpawnItems();
            }

            public void SendItems()
            {
                if (NetworkClient.active && gameObject.GetComponent<NetworkIdentity>().hasAuthority)
                {
                    Data.data.RefreshInfo();

                    foreach (int key in Data.data.itemsPurchased.Keys)
                    {
                        // Each purchase goes as its own RPC, with 0u as the third field; all of
                        // them are sent before the completion call.
                        sendItemNetwork.Invoke(new ItemPurchased(key, Data.data.itemsPurchased[key], 0u), null);
                    }

                    // The int payload carries no meaning; AttemptSpawnItems ignores its value and
                    // only sets allItemsReceived.
                    spawnItemsNetwork.Invoke(0, null);
                }
            }

            public void SendItem(ItemPurchased givenItem)
            {
                // Rejects ID -1 and counts of zero or less, and keeps only IDs that Data.data
                // recognises.
                if (givenItem.itemID != -1 && givenItem.itemCount > 0)
                {
                    if (!playerItems.ContainsKey(givenItem.itemID))
                    {
                        if (Data.data.ItemExists(givenItem.itemID))
                        {
                            playerItems.Add(givenItem.itemID, givenItem.itemCount);
                        }
                    }
                }
            }

            public void AttemptSpawnItems(int filler)
            {
                allItemsReceived = true;

                SpawnItems();
            }

            public void SpawnItems()
            {
                // Both flags must be set, so the grant waits for the item list and the character
                // master in either order; the spawn transform is not checked here.
                if (allItemsReceived && characterMasterSet)
                {
                    if (!itemsSpawned)
                    {
                        itemsSpawned = true;

                        // Each ID is looked up first as an item and then as equipment; equipment
                        // ignores the count, and a later equipment ID replaces an earlier one.
                        foreach (int itemID in playerItems.Keys)
                        {
                            if (Data.data.allItemIDs.ContainsKey(itemID))
                            {
                                characterMaster.GetBody().inventory.GiveItem(Data.data.allItemIDs[itemID], playerItems[itemID]);
                            }
                            else if (Data.data.allEquipmentIDs.ContainsKey(itemID))
                            {
                                characterMaster.GetBody().inventory.SetEquipmentIndex(Data.data.allEquipmentIDs[itemID]);
                            }

                            // The pickup index repeats the same lookup; an ID found in neither map
                            // gets nothing and no chat message.
                            PickupIndex pickupIndex = new PickupIndex();

                            bool exists = false;

                            if (Data.data.allItemIDs.ContainsKey(itemID))
                            {
                                exists = true;
                                pickupIndex = new PickupIndex(Data.data.allItemIDs[itemID]);
                            }
                            else if (Data.data.allEquipmentIDs.ContainsKey(itemID))
                            {
                                exists = true;
                                pickupIndex = new PickupIndex(Data.data.allEquipmentIDs[itemID]);
                            }

                            if (exists)
                            {
                                // The stored count is converted to uint for the message, so a
                                // purchase of 3 is announced as 3.
                                Chat.AddPickupMessage(characterMaster.GetBody(), pickupIndex.GetPickupNameToken(), pickupIndex.GetPickupColor(), Convert.ToUInt32(playerItems[itemID]));
                            }
                        }
                    }
                }
            }
        }
    }
}
