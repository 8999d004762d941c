// Stand-in for Risk of Rain 2's game assembly: only the members the plugin and the example host use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex
    {
        None = -1,
        Neutral,
        Player,
        Monster
    }

    public enum BuffIndex
    {
        None = -1
    }

    public abstract class ChatMessageBase
    {
        public abstract string ConstructChatString();
    }

    public static class Chat
    {
        private static List<string> log = new List<string>();

        public static event Action onChatChanged;

        /// <summary>
        /// Appends the text to a local log and raises onChatChanged, with nothing sent over a
        /// network as the game does.
        /// </summary>
        public static void SendBroadcastChat(ChatMessageBase message)
        {
            log.Add(message.ConstructChatString());
            onChatChanged?.Invoke();
        }

        public class SimpleChatMessage : ChatMessageBase
        {
            public string baseToken;

            public override string ConstructChatString() => baseToken;
        }

        public class UserChatMessage : ChatMessageBase
        {
            public GameObject sender;
            public string text;

            public override string ConstructChatString() => $"<color=#e5eefc><noparse>{sender.GetComponent<NetworkUser>().userName}</noparse>: <noparse>{text}</noparse></color>";
        }
    }

    public class NetworkUser : MonoBehaviour
    {
        public static List<NetworkUser> readOnlyInstancesList = new List<NetworkUser>();
        public string userName;

        private void Awake() => readOnlyInstancesList.Add(this);
    }

    public class TeamComponent : MonoBehaviour
    {
        private static readonly List<TeamComponent> all = new List<TeamComponent>();
        public TeamIndex teamIndex = TeamIndex.None;

        public CharacterBody body => GetComponent<CharacterBody>();

        public static List<TeamComponent> GetTeamMembers(TeamIndex teamIndex) => all.Where(member => member.teamIndex == teamIndex).ToList();

        private void Awake() => all.Add(this);
    }

    public static class BuffCatalog
    {
        private static readonly string[] names = { "Nullified", "HealingDisabled", "HiddenInvincibility" };

        public static BuffIndex FindBuffIndex(string name) => (BuffIndex)Array.IndexOf(names, name);
    }

    public class CharacterBody : MonoBehaviour
    {
        private readonly Dictionary<BuffIndex, int> buffs = new Dictionary<BuffIndex, int>();

        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        public int GetBuffCount(BuffIndex buffIndex) => buffs.TryGetValue(buffIndex, out var count) ? count : 0;

        public void AddBuff(BuffIndex buffIndex)
        {
            if (buffIndex != BuffIndex.None)
            {
                buffs[buffIndex] = GetBuffCount(buffIndex) + 1;
            }
        }

        public void RemoveBuff(BuffIndex buffIndex)
        {
            if (GetBuffCount(buffIndex) > 0)
            {
                buffs[buffIndex]--;
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public bool alive = true;
        public bool godMode;
    }

    public class CharacterDirection : MonoBehaviour
    {
    }

    public class CharacterMotor : MonoBehaviour
    {
    }

    public class EntityStateMachine : MonoBehaviour
    {
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class RigidbodyMotor : MonoBehaviour
    {
        public Vector3 moveVector;
    }

    public class Interactor : MonoBehaviour
    {
    }

    public class PurchaseInteraction : MonoBehaviour
    {
        public bool Networkavailable;
    }

    public class HoldoutZoneController : MonoBehaviour
    {
        public TeamIndex chargingTeam;
    }

    public class OutsideInteractableLocker : MonoBehaviour
    {
    }

    public class TeleporterInteraction : MonoBehaviour
    {
        public static TeleporterInteraction instance;

        public bool isCharging { get; private set; }

        public HoldoutZoneController holdoutZoneController => GetComponent<HoldoutZoneController>();

        public OutsideInteractableLocker outsideInteractableLocker => GetComponent<OutsideInteractableLocker>();

        public void OnInteractionBegin(Interactor activator) => On.RoR2.TeleporterInteraction.Call(this, activator, (self, _) => self.isCharging = true);

        private void Awake() => instance = this;
    }

    public class ShrineCombatBehavior : MonoBehaviour
    {
        private PurchaseInteraction purchaseInteraction;
        private int purchaseCount;
        private int maxPurchaseCount = 1;

        /// <summary>
        /// The game's own update has an empty body here, so only hooks act; in the game it spawns
        /// the shrine's monsters after a purchase.
        /// </summary>
        public void FixedUpdate() => On.RoR2.ShrineCombatBehavior.Call(this, self => { });

        private void Awake() => purchaseInteraction = GetComponent<PurchaseInteraction>();
    }

    public class CombatDirector : MonoBehaviour
    {
        public float monsterCredit;

        /// <summary>
        /// Each call adds exactly one credit, where the game's director gains credit over elapsed
        /// time, so a single tick shows whether a hook let the original run.
        /// </summary>
        public void FixedUpdate() => On.RoR2.CombatDirector.Call(this, self => self.monsterCredit++);
    }

    public class Run : MonoBehaviour
    {
        public int stageClearCount;

        public bool isRunStopwatchPaused { get; private set; }

        /// <summary>
        /// Empty body: beginning a stage here does nothing but run the hooks, while the game sets
        /// up the stage.
        /// </summary>
        public void BeginStage() => On.RoR2.Run.CallBeginStage(this, self => { });

        public void SetRunStopwatchPaused(bool isPaused) => On.RoR2.Run.CallSetRunStopwatchPaused(this, isPaused, (self, paused) => self.isRunStopwatchPaused = paused);
    }
}
