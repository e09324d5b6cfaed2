/*
 * Acts as the BepInEx plugin that builds the mod's parts once and hooks them into the game.
 * Pending items are cleared when the pregame screen opens and when the title scene loads, and the
 * title-menu UI is rebuilt on each title load. At run start the server reloads profile data and
 * sets up per-player records, and each local client sends its items. At game over the stage
 * tallies are recorded.
 */
using BepInEx;
using MiniRpcLib;
using R2API.Utils;
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace FenveRia.EarnStartingItems
{
    [BepInDependency("dev.wildbook.libminirpc", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [R2APISubmoduleDependency("PrefabAPI")]
    [BepInPlugin("com.FenveRia.EarnStartingItems", "EarnStartingItems", "1.0")]
    public class EarnStartingItems : BaseUnityPlugin
    {
        /// <summary>
        /// Becomes the shared Data.data once OnceSetup calls PopulateItemCatalogues.
        /// </summary>
        private Data data = new Data();
        private UIDrawer uiDrawer = new UIDrawer();
        private UIVanilla uiVanilla = new UIVanilla();
        private Util util;
        private GameManager gameManager;
        private Resources resources = new Resources();
        public static EarnStartingItems earnStartingItems;
        private string guid = "FenveRiaEarnStartingItems";
        public MiniRpcInstance miniRPC;

        /// <summary>
        /// Catalogues are populated before SceneLoadSetup builds the UI.
        /// </summary>
        private void OnceSetup()
        {
            earnStartingItems = this;
            miniRPC = MiniRpc.CreateInstance(guid);
            util = gameObject.AddComponent<Util>();
            Util.util = util;
            gameManager = gameObject.AddComponent<GameManager>();
            resources.LoadResources();
            data.PopulateItemCatalogues();
            SceneLoadSetup();
        }

        private void Start()
        {
            OnceSetup();

            On.RoR2.PreGameController.OnEnable += (orig, preGameController) =>
            {
                gameManager.ClearItems();
                orig(preGameController);
            };

            SceneManager.sceneLoaded += (scene, mode) => {
                if (scene.name == "title")
                {
                    gameManager.ClearItems();
                    SceneLoadSetup();
                }
            };

            // orig runs first so the run exists. The server keys its records by each player's
            // netId. Dictionary.Add throws if a netId is already present, so these entries must be
            // absent when a run starts.
            On.RoR2.Run.Start += (orig, run) =>
            {
                orig(run);
                if (NetworkServer.active)
                {
                    data.RefreshInfo();

                    foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                    {
                        gameManager.status.Add(networkUser.netId.Value, new List<bool> { false, false, false });
                        gameManager.items.Add(networkUser.netId.Value, new Dictionary<int, int>());
                        gameManager.SetCharacterMaster(networkUser.netId.Value, networkUser.masterController.master);
                    }
                }

                // A host is both server and client, so it also sends its own items.
                if (NetworkClient.active)
                {
                    foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                    {
                        if (networkUser.isLocalPlayer)
                        {
                            gameManager.SendItems(networkUser.netId.Value);
                        }
                    }
                }
            };

            // Tallies are updated before the original game-over handling runs.
            On.RoR2.Run.OnClientGameOver += (orig, run, runReport) =>
            {
                data.UpdateUserStages(run, runReport);
                orig(run, runReport);
            };
        }

        private void SceneLoadSetup()
        {
            uiDrawer.CreateCanvas();
            uiVanilla.GetObjectsFromScene();
            uiVanilla.CreateMenuButton();
        }

        public void SetMenuStartingItems()
        {
            uiVanilla.menuController.SetDesiredMenuScreen(uiDrawer.startingItems);
        }

        public void SetMenuTitle()
        {
            uiVanilla.menuController.SetDesiredMenuScreen(uiVanilla.mainMenu);
        }

        /// <summary>
        /// Data is reloaded before drawing so the screen shows the current balance and purchases.
        /// </summary>
        public void OpenStartingItems()
        {
            data.RefreshInfo();
            uiDrawer.DrawUI();
        }
    }

    /// <summary>
    /// Network message for one item entry. Serialize and Deserialize must keep the same field
    /// order, itemID, itemCount, connectionID, or the fields are read into the wrong places.
    /// </summary>
    public class ItemPurchased : MessageBase
    {
        public int itemID;
        public int itemCount;
        public uint connectionID;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(this.itemID);
            writer.Write(this.itemCount);
            writer.Write(this.connectionID);
        }

        public override void Deserialize(NetworkReader reader)
        {
            this.itemID = reader.ReadInt32();
            this.itemCount = reader.ReadInt32();
            this.connectionID = reader.ReadUInt32();
        }

        /// <summary>
        /// With no arguments the message holds ID -1, count 0 and connection 0.
        /// </summary>
        public ItemPurchased(int givenItemID = -1, int givenItemCount = 0, uint givenConnectionID = 0)
        {
            this.itemID = givenItemID;
            this.itemCount = givenItemCount;
            this.connectionID = givenConnectionID;
        }

        public override string ToString()
        {
            return string.Format("ItemPurchased: {0}, {1}, {2}", this.itemID, this.itemCount, this.connectionID);
        }
    }
}
