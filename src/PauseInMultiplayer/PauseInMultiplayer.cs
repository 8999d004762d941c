/*
 * Lets players pause and resume a multiplayer run by typing in chat. On every chat change, the
 * newest log line is parsed into a sender and a text. On the server, "plspause" or "plzpause" from
 * the first listed network user toggles the pause. The shared isGamePaused flag, together with the
 * per-object changes made by freezeTime, freezes monsters, the teleporter, interactables, player
 * movement and healing according to three config switches. Hooks installed in Awake read the same
 * flag to halt the combat director, hold the run stopwatch, refuse teleporter activation and gate
 * combat shrines.
 */
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using RoR2;
using R2API.Utils;
using BepInEx;
using BepInEx.Configuration;
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using R2API;

using UnityEngine.Networking;

using UnityEngine.SceneManagement;

[module: UnverifiableCode]
#pragma warning disable CS0618

[assembly: SecurityPermission(SecurityAction.RequestMinimum, SkipVerification = true)]
namespace PauseInMultiplayer
{
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.peldadex.PauseInMultiplayer", "PauseInMultiplayer", "1.0.5")]
    [R2APISubmoduleDependency(new string[]
    {
        "Utils"
    })]
    public class PauseInMultiplayer : BaseUnityPlugin
    {
        // Cache for the chat log list fetched by reflection; it stays null until _chatlog is first
        // read.
        private static List<string> _bchatlog;
        // Reads the non-public "log" field of Chat only on the first access, then returns the
        // cached reference on every later read.
        private static List<string> _chatlog
        {
            get
            {
                if (_bchatlog != null) return _bchatlog;
                return (_bchatlog = Reflection.GetFieldValue<List<string>>(typeof(Chat), "log"));
            }
        }
        // Shared pause state. freezeTime sets it, the first stage of a run clears it, and every
        // hook reads it to decide whether to block or pass through.
        private bool isGamePaused = false;
        public static ConfigEntry<bool> FreezePlayersOnPause { get; set; }
        public static ConfigEntry<bool> DisableRegenOnPause { get; set; }

        public static ConfigEntry<bool> LockInteractablesOnPause { get; set; }

        // Binds the three switches under the "PauseInMultiplayer" section. Freezing players
        // defaults to off, while blocking regen and locking interactables default to on. This must
        // run before anything reads a .Value.
        private void loadConfigValues()
        {
            FreezePlayersOnPause = Config.Bind<bool>(
                    "PauseInMultiplayer",
                    "FreezePlayersOnPause",
                     false,
                    "Freeze player movement during the paused state.");

            DisableRegenOnPause = Config.Bind<bool>(
                     "PauseInMultiplayer",
                     "DisableRegenOnPause",
                      true,
                     "Disables health regeneration during the paused state.");

            LockInteractablesOnPause = Config.Bind<bool>(
            "PauseInMultiplayer",
            "LockInteractablesOnPause",
             true,
            "Locks all interactables while paused (Chests, Shrines, etc).");


        }

        // Coroutine that waits the given number of seconds, then broadcasts message as the base
        // token of a simple chat message.
        IEnumerator AddHelperMessage(string message, float time)
        {
            yield return new WaitForSeconds(time);
            var chatMessage = new Chat.SimpleChatMessage
            {
                baseToken = message
            };
            Chat.SendBroadcastChat(chatMessage);
        }

        // Rebuilds a user chat message from a formatted log line. The pattern captures the sender
        // name and the text between the noparse tags, so
        // "<color=#e5eefc><noparse>Player1</noparse>: <noparse>plspause</noparse></color>" yields
        // "Player1" and "plspause". Returns null when the line does not match or when no
        // NetworkUser has that trimmed name.
        static Chat.UserChatMessage ReconstructFromString(string message)
        {
            const string pattern = @"<color=#e5eefc><noparse>(.+?)<\/noparse>: <noparse>(.+?)<\/noparse><\/color>";
            var m = Regex.Match(message, pattern, RegexOptions.Compiled);
            if (!m.Success || m.Groups.Count < 3)
                return null;
            GameObject senderObject = null;
            // The first user whose name matches is taken, so duplicate names resolve to the
            // earliest entry in the list.
            foreach (var user in NetworkUser.readOnlyInstancesList)
            {
                if (user.userName != m.Groups[1].Value.Trim())
                    continue;
                senderObject = user.gameObject;
                break;
            }
            if (senderObject == null)
                return null;
            return new Chat.UserChatMessage
            {
                sender = senderObject,
                text = m.Groups[2].Value.Trim()
            };
        }
        void initChatHook()
        {

            // Runs on each chat change but looks only at the last log line, so at most one command
            // is handled per change.
            Chat.onChatChanged += () =>
            {
                if (!(_chatlog.Count > 0)) return;
                var lastLine = _chatlog.Last();
                var userMessage = ReconstructFromString(lastLine);


                if (userMessage == null)
                    return;

                // The command match ignores case. The toggle runs only when this instance is the
                // server and the current scene is not blocked.
                if ((userMessage.text.ToLower() == "plspause" || userMessage.text.ToLower() == "plzpause") && userMessage.text != null && NetworkServer.active && !isStageBlocked())
                {
                    var sender = userMessage.sender.GetComponent<NetworkUser>();
                    // The sender counts as admin only when their name equals that of the first
                    // entry in readOnlyInstancesList; any other sender gets the "not the host"
                    // message.
                    bool admin = NetworkUser.readOnlyInstancesList[0].userName == sender.userName;
                    if (admin && !isGamePaused)
                    {
                        freezeTime(true);
                        AddChatMessage(sender.userName + " has <color=red>paused</color>.");
                    }
                    else if (admin && isGamePaused)
                    {
                        freezeTime(false);
                        AddChatMessage(sender.userName + " has <color=green>unpaused</color>.");
                    }
                    else
                    {
                        AddChatMessage(sender.userName + " tried pausing but is not the host.");
                    }


                }
                else if ((userMessage.text.ToLower() == "plspause" || userMessage.text.ToLower() == "plzpause") && isStageBlocked())
                {
                    // On a blocked scene the command is refused with this message, whether or not
                    // this instance is the server.
                    AddChatMessage("Cannot <color=red>pause</color> in this realm.");
                }




            };

        }
        // Sends through the coroutine so the broadcast goes out after a delay, 0.1 seconds by
        // default.
        void AddChatMessage(string message, float time = 0.1f)
        {
            StartCoroutine(AddHelperMessage(message, time));
        }

        // Applies or lifts the pause by passing the same flag to each helper, so a resume reverses
        // what the pause did. The config switches are read again on each call. Monsters are frozen
        // on every scene.
        void freezeTime(bool isEnabled)
        {
            isGamePaused = isEnabled;
            freezeMonsters(isEnabled);


            // Teleporter and interactable steps run only on scenes isMainStage accepts, because
            // they dereference TeleporterInteraction.instance.
            if (isMainStage())
            {
                blockTeleporterCharging(isEnabled);
                if (LockInteractablesOnPause.Value)
                {
                    lockInteractables(isEnabled);
                }
            }


            if (FreezePlayersOnPause.Value)
            {
                freezePlayers(isEnabled);
            }

            if (DisableRegenOnPause.Value)
            {
                blockHealing(isEnabled);
            }
        }
        void lockInteractables(bool isEnabled)
        {
            // Turns the teleporter's outside interactable locker on while paused and off on
            // resume.
            TeleporterInteraction.instance.outsideInteractableLocker.enabled = isEnabled;
        }
        void blockTeleporterCharging(bool isEnabled)
        {
            // While paused, chargingTeam is set to None so no team charges the holdout zone;
            // resuming restores it to Player.
            if (isEnabled)
            {
                TeleporterInteraction.instance.holdoutZoneController.chargingTeam = TeamIndex.None;
            }
            else
            {
                TeleporterInteraction.instance.holdoutZoneController.chargingTeam = TeamIndex.Player;
            }
        }
        // Adds the "Nullified" buff to each living player body on pause and removes it on resume.
        // Dead bodies are skipped in both directions.
        void freezePlayers(bool isEnabled)
        {

            var playerObjects = TeamComponent.GetTeamMembers(TeamIndex.Player);

            if (playerObjects.Count <= 0) return;

            foreach (TeamComponent player in playerObjects)
            {
                if (player.body.healthComponent.alive)
                {
                    if (isEnabled)
                    {
                        player.body.AddBuff(BuffCatalog.FindBuffIndex("Nullified"));
                    }
                    else
                    {
                        player.body.RemoveBuff(BuffCatalog.FindBuffIndex("Nullified"));
                    }
                }
            }
        }

        // Same loop as freezePlayers, but it adds both "HealingDisabled" and "HiddenInvincibility"
        // to living players while paused and removes both on resume.
        void blockHealing(bool isEnabled)
        {
            var playerObjects = TeamComponent.GetTeamMembers(TeamIndex.Player);

            if (playerObjects.Count <= 0) return;

            foreach (TeamComponent player in playerObjects)
            {
                if (player.body.healthComponent.alive)
                {
                    if (isEnabled)
                    {
                        player.body.AddBuff(BuffCatalog.FindBuffIndex("HealingDisabled"));
                        player.body.AddBuff(BuffCatalog.FindBuffIndex("HiddenInvincibility"));
                    }
                    else
                    {
                        player.body.RemoveBuff(BuffCatalog.FindBuffIndex("HealingDisabled"));
                        player.body.RemoveBuff(BuffCatalog.FindBuffIndex("HiddenInvincibility"));
                    }
                }
            }
        }
        // For each monster, turns on god mode and disables the direction, motor, body, state
        // machine and model animator components. It zeros the velocity and move vector of
        // non-kinematic rigidbodies. Each component is checked for presence before use, and
        // resuming re-enables the same set.
        void freezeMonsters(bool isEnabled)
        {
            var monsters = TeamComponent.GetTeamMembers(TeamIndex.Monster);
            if (monsters.Count <= 0) return;

            foreach (TeamComponent monster in monsters)
            {
                if (monster.gameObject.GetComponent<HealthComponent>()) monster.gameObject.GetComponent<HealthComponent>().godMode = isEnabled;
                if (monster.gameObject.GetComponent<CharacterDirection>()) monster.gameObject.GetComponent<CharacterDirection>().enabled = !isEnabled;
                if (monster.gameObject.GetComponent<CharacterMotor>()) monster.gameObject.GetComponent<CharacterMotor>().enabled = !isEnabled;
                if (monster.gameObject.GetComponent<CharacterBody>()) monster.gameObject.GetComponent<CharacterBody>().enabled = !isEnabled;
                if (monster.gameObject.GetComponent<EntityStateMachine>()) monster.gameObject.GetComponent<EntityStateMachine>().enabled = !isEnabled;
                if (monster.gameObject.GetComponent<ModelLocator>()) monster.gameObject.GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>().enabled = !isEnabled;
                if (monster.gameObject.GetComponent<Rigidbody>() && !monster.gameObject.GetComponent<Rigidbody>().isKinematic)
                {
                    monster.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    if (monster.gameObject.GetComponent<RigidbodyMotor>()) monster.gameObject.GetComponent<RigidbodyMotor>().moveVector = Vector3.zero;
                }
            }
        }
        void onCombatShrineHook()
        {
            // After the shrine's own tick, a shrine that has a purchase interaction and purchases
            // left is marked unavailable while paused and available otherwise. Spent shrines are
            // left untouched.
            On.RoR2.ShrineCombatBehavior.FixedUpdate += (orig, self) =>
            {
                orig(self);

                if (Reflection.GetFieldValue<PurchaseInteraction>(self, "purchaseInteraction"))
                {
                    if (Reflection.GetFieldValue<int>(self, "purchaseCount") < Reflection.GetFieldValue<int>(self, "maxPurchaseCount"))
                    {
                        Reflection.GetFieldValue<PurchaseInteraction>(self, "purchaseInteraction").Networkavailable = !isGamePaused;
                    }
                }
            };
        }
        void onTeleporterTriggerHook()
        {
            On.RoR2.TeleporterInteraction.OnInteractionBegin += (orig, self, activator) =>
            {
                // While paused, the original interaction is skipped and a chat message is sent
                // instead.
                if (isGamePaused) AddChatMessage("Cannot activate the <style=cDeath>Teleporter <sprite name=\"TP\" tint=1></style> while the game is <color=red>paused</color>.");
                else orig(self, activator);

            };
        }
        // Config is bound before the hooks are installed. The combat-shrine hook depends on
        // LockInteractablesOnPause as read at startup, so changing that setting later neither adds
        // nor removes the hook.
        public void Awake()
        {

            loadConfigValues();

            initChatHook();
            onStageStartHook();
            onTeleporterTriggerHook();
            if (!LockInteractablesOnPause.Value)
            {
                onCombatShrineHook();
            }

            initStopwatchHook();
            initCombatDirectorHook();
        }
        void initStopwatchHook()
        {
            On.RoR2.Run.SetRunStopwatchPaused += (orig, self, paused) =>
            {
                // ORs the pause flag into the requested state, so the stopwatch stays paused while
                // isGamePaused is true even when a caller asks to resume it. The flag takes effect
                // on the next call to SetRunStopwatchPaused.
                orig(self, isGamePaused || paused);
            };
        }

        void initCombatDirectorHook()
        {
            On.RoR2.CombatDirector.FixedUpdate += (orig, self) =>
            {
                // Skips the director's FixedUpdate entirely while paused, so its per-tick logic
                // does not run.
                if (isGamePaused) return;
                orig(self);
            };
        }

        void onStageStartHook()
        {
            On.RoR2.Run.BeginStage += (orig, self) =>
            {
                // On the first stage of a run, when no stages have been cleared, any pause left
                // over from an earlier run is cleared before the stage begins.
                if (self.stageClearCount == 0)
                {
                    isGamePaused = false;
                    Debug.Log("Resetting pause value on first stage");
                }
                orig(self);
            };
        }


        bool isInMenu()
        {
            return SceneManager.GetActiveScene().name == "lobby";
        }

        bool isMainStage()
        {
            // Listed scene names skip the teleporter and interactable steps; any other scene
            // counts as a main stage.
            switch (SceneManager.GetActiveScene().name)
            {
                case "limbo":
                case "mysteryspace":
                case "bazaar":
                case "artifactworld":
                case "goldshores":
                case "lobby":
                case "arena":
                case "moon":
                    return false;
            }
            return true;

        }
        bool isStageBlocked()
        {
            // Scenes where the pause command is refused; every other scene allows it.
            switch (SceneManager.GetActiveScene().name)
            {

                case "mysteryspace":
                case "bazaar":
                case "lobby": return true;
            }
            return false;
        }

    }
}
