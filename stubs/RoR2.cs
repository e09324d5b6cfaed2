// Stand-in for the game (namespace RoR2): catalogues and a profile that the host fills, a run, the lobby and the
// title menu, with only the members that the plug-in, the example and the tests call.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RoR2.Stats;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum ItemIndex
    {
        None = -1
    }

    public enum EquipmentIndex
    {
        None = -1
    }

    public enum DifficultyIndex
    {
        Easy,
        Normal,
        Hard
    }

    public enum GameResultType
    {
        Lost,
        Won,
        Unknown
    }

    public class ItemDef
    {
        public string nameToken;
        public string unlockableName = "";
        public Sprite pickupIconSprite;
    }

    public class EquipmentDef
    {
        public string nameToken;
        public string unlockableName = "";
        public Sprite pickupIconSprite;
        public bool isLunar;
    }

    public static class ItemCatalog
    {
        public static readonly List<ItemIndex> allItems = new List<ItemIndex>(), tier1ItemList = new List<ItemIndex>(),
            tier2ItemList = new List<ItemIndex>(), tier3ItemList = new List<ItemIndex>(), lunarItemList = new List<ItemIndex>();
        public static readonly Dictionary<ItemIndex, ItemDef> itemDefs = new Dictionary<ItemIndex, ItemDef>();

        public static ItemDef GetItemDef(ItemIndex itemIndex)
        {
            return itemDefs[itemIndex];
        }
    }

    public static class EquipmentCatalog
    {
        public static readonly List<EquipmentIndex> allEquipment = new List<EquipmentIndex>(), equipmentList = new List<EquipmentIndex>();
        public static readonly Dictionary<EquipmentIndex, EquipmentDef> equipmentDefs = new Dictionary<EquipmentIndex, EquipmentDef>();

        public static EquipmentDef GetEquipmentDef(EquipmentIndex equipmentIndex)
        {
            return equipmentDefs[equipmentIndex];
        }
    }

    public struct PickupIndex
    {
        private readonly ItemIndex itemIndex;
        private readonly EquipmentIndex equipmentIndex;

        public PickupIndex(ItemIndex itemIndex)
        {
            this.itemIndex = itemIndex;
            equipmentIndex = EquipmentIndex.None;
        }

        public PickupIndex(EquipmentIndex equipmentIndex)
        {
            itemIndex = ItemIndex.None;
            this.equipmentIndex = equipmentIndex;
        }

        public string GetPickupNameToken()
        {
            return itemIndex != ItemIndex.None ? ItemCatalog.GetItemDef(itemIndex).nameToken : EquipmentCatalog.GetEquipmentDef(equipmentIndex).nameToken;
        }

        public Color GetPickupColor()
        {
            // Always white here, unlike the game, where the colour follows the pickup's tier.
            return new Color(1f, 1f, 1f);
        }
    }

    public class UserProfile
    {
        public static readonly Dictionary<string, UserProfile> profiles = new Dictionary<string, UserProfile>();
        public bool loggedIn;
        public StatSheet statSheet = new StatSheet();
        public List<string> unlockables = new List<string>();
        public List<PickupIndex> discoveredPickups = new List<PickupIndex>();

        public static List<string> GetAvailableProfileNames()
        {
            return profiles.Keys.ToList();
        }

        public static UserProfile GetProfile(string name)
        {
            UserProfile profile;
            profiles.TryGetValue(name, out profile);
            return profile;
        }

        // An item with no unlockable name needs none.
        public bool HasUnlockable(string unlockableName)
        {
            return string.IsNullOrEmpty(unlockableName) || unlockables.Contains(unlockableName);
        }

        public bool HasDiscoveredPickup(PickupIndex pickupIndex)
        {
            return discoveredPickups.Contains(pickupIndex);
        }
    }

    public static class Chat
    {
        // The lines said, kept so that they can be read.
        public static readonly List<string> log = new List<string>();

        public static void AddPickupMessage(CharacterBody body, string pickupToken, Color pickupColor, uint pickupQuantity)
        {
            log.Add(string.Format("{0} picked up {1} ({2})", body.name, pickupToken, pickupQuantity));
        }
    }

    public class Inventory
    {
        private readonly Dictionary<ItemIndex, int> itemStacks = new Dictionary<ItemIndex, int>();
        private EquipmentIndex equipmentIndex = EquipmentIndex.None;

        /// <summary>
        /// There is no server check here, while the game's GiveItem gives nothing when
        /// NetworkServer.active is false.
        /// </summary>
        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            itemStacks[itemIndex] = GetItemCount(itemIndex) + count;
        }

        public int GetItemCount(ItemIndex itemIndex)
        {
            int count;
            itemStacks.TryGetValue(itemIndex, out count);
            return count;
        }

        public void SetEquipmentIndex(EquipmentIndex newEquipmentIndex)
        {
            equipmentIndex = newEquipmentIndex;
        }

        public EquipmentIndex GetEquipmentIndex()
        {
            return equipmentIndex;
        }
    }

    public class CharacterBody
    {
        public string name;
        public Inventory inventory = new Inventory();
    }

    public class CharacterMaster
    {
        private readonly CharacterBody body;

        public CharacterMaster(string bodyName)
        {
            body = new CharacterBody { name = bodyName };
        }

        /// <summary>
        /// Never null here, since the body is made together with the master; the game's GetBody
        /// returns null while no body is spawned.
        /// </summary>
        public CharacterBody GetBody()
        {
            return body;
        }
    }

    public class PlayerCharacterMasterController
    {
        public CharacterMaster master;
    }

    public class NetworkUser : NetworkBehaviour
    {
        private static readonly List<NetworkUser> instancesList = new List<NetworkUser>();
        public static readonly ReadOnlyCollection<NetworkUser> readOnlyInstancesList = instancesList.AsReadOnly();
        public PlayerCharacterMasterController masterController = new PlayerCharacterMasterController();

        private void OnEnable()
        {
            instancesList.Add(this);
        }

        private void OnDestroy()
        {
            instancesList.Remove(this);
        }
    }

    public class PreGameController : MonoBehaviour
    {
        private void OnEnable()
        {
            On.RoR2.Hooks.Call(On.RoR2.PreGameController.OnEnable, this, self => { });
        }
    }

    public class RunReport
    {
        public GameResultType gameResultType;
    }

    public class Run : MonoBehaviour
    {
        public DifficultyIndex selectedDifficulty;
        public int stageClearCount;

        // As the game has them by the first stage, each player has a master with a body.
        private void Start()
        {
            On.RoR2.Hooks.Call(On.RoR2.Run.Start, this, self =>
            {
                foreach (NetworkUser networkUser in NetworkUser.readOnlyInstancesList)
                {
                    networkUser.masterController.master = new CharacterMaster(networkUser.gameObject.name);
                }
            });
        }

        public void OnClientGameOver(RunReport runReport)
        {
            On.RoR2.Run.CallOnClientGameOver(this, runReport, (self, report) => { });
        }
    }
}

namespace RoR2.Stats
{
    public class StatDef
    {
        public static readonly StatDef totalStagesCompleted = new StatDef();
    }

    // The game scores a stage completed at 100 points.
    public class StatSheet
    {
        public readonly Dictionary<StatDef, ulong> values = new Dictionary<StatDef, ulong>();

        public ulong GetStatPointValue(StatDef statDef)
        {
            ulong value;
            values.TryGetValue(statDef, out value);
            return value;
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public class BaseMainMenuScreen : MonoBehaviour
    {
    }

    public class MainMenuController : MonoBehaviour
    {
        public BaseMainMenuScreen titleMenuScreen;
        // The screen last asked for, for the host to read.
        public BaseMainMenuScreen desiredMenuScreen;

        public void SetDesiredMenuScreen(BaseMainMenuScreen newDesiredMenuScreen)
        {
            desiredMenuScreen = newDesiredMenuScreen;
        }
    }
}
