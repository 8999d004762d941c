// Example host: loads the plugin as BepInEx would and plays a run of the stand-in game from typed lines.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API.Utils;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

// Builds a scene by hand from one player per command-line argument, a walking and a flying
// monster, a teleporter, a combat shrine, a director and a run, then adds the plugin and begins
// the first stage. Each line read from standard input is echoed after "> " and handled as a
// player's chat, a teleporter activation, a tick, or a stage or run change. The state of every
// object is printed once at start and again after each line. Chat reaches the console through the
// onChatChanged handler as each message is sent.
NetworkServer.active = true;
SceneManager.LoadScene("golemplains");
// The stub Chat keeps its lines in a private static list; reading that list by reflection lets the
// handler below print each new line once, with printed as the index of the next unprinted line.
var chatLog = Reflection.GetFieldValue<List<string>>(typeof(Chat), "log");
var printed = 0;
Chat.onChatChanged += () =>
{
    while (printed < chatLog.Count)
    {
        Console.WriteLine("chat: " + chatLog[printed++]);
    }
};

// Each body gets team, health and interactor components alongside its CharacterBody, and the first
// player's Interactor is the one the teleporter command passes as activator.
var players = args.Select(name =>
{
    var user = new GameObject().AddComponent<NetworkUser>();
    user.userName = name;
    var body = new GameObject();
    body.AddComponent<TeamComponent>().teamIndex = TeamIndex.Player;
    body.AddComponent<HealthComponent>();
    body.AddComponent<Interactor>();
    return (user, body: body.AddComponent<CharacterBody>());
}).ToList();

GameObject AddMonster(bool flying)
{
    var monster = new GameObject();
    monster.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
    monster.AddComponent<HealthComponent>();
    monster.AddComponent<CharacterDirection>();
    monster.AddComponent<CharacterBody>();
    monster.AddComponent<EntityStateMachine>();
    var model = new GameObject();
    model.AddComponent<Animator>();
    monster.AddComponent<ModelLocator>().modelTransform = model.AddComponent<Transform>();
    // The flyer starts with non-zero velocity and moveVector so the printout shows whether
    // anything changed them; the walker has neither component, so both print as blank through the
    // null-conditional reads.
    if (flying)
    {
        monster.AddComponent<Rigidbody>().velocity = new Vector3(0, 1, 2);
        monster.AddComponent<RigidbodyMotor>().moveVector = new Vector3(1, 0, 0);
    }
    else
    {
        monster.AddComponent<CharacterMotor>();
    }
    return monster;
}
var monsters = new[] { ("walker", AddMonster(false)), ("flyer", AddMonster(true)) };

var teleporterObject = new GameObject();
teleporterObject.AddComponent<HoldoutZoneController>().chargingTeam = TeamIndex.Player;
teleporterObject.AddComponent<OutsideInteractableLocker>().enabled = false;
var teleporter = teleporterObject.AddComponent<TeleporterInteraction>();
var shrineObject = new GameObject();
var shrine = shrineObject.AddComponent<PurchaseInteraction>();
shrine.Networkavailable = true;
var shrineBehavior = shrineObject.AddComponent<ShrineCombatBehavior>();
var director = new GameObject().AddComponent<CombatDirector>();
var run = new GameObject().AddComponent<Run>();

// The plugin is added only after every scene object exists and before the first BeginStage, so the
// first stage already runs through any hooks it has added.
new GameObject().AddComponent<PauseInMultiplayer.PauseInMultiplayer>();
run.BeginStage();
PrintState();

string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    var words = line.Split(' ', 2);
    // A line counts as chat when it starts with a player's name followed by ": ", so "Alice:
    // plspause" sends "plspause" from Alice; with no match FirstOrDefault gives a tuple whose user
    // is null, which the bool conversion treats as false.
    var speaker = players.FirstOrDefault(player => line.StartsWith(player.user.userName + ": "));
    if (speaker.user)
    {
        Chat.SendBroadcastChat(new Chat.UserChatMessage { sender = speaker.user.gameObject, text = line.Substring(speaker.user.userName.Length + 2) });
    }
    else if (line == "teleporter")
    {
        teleporter.OnInteractionBegin(players[0].body.GetComponent<Interactor>());
    }
    else if (line == "tick")
    {
        // A tick steps the director and the shrine once and then asks the run to unpause its
        // stopwatch, each call passing through its hook chain.
        director.FixedUpdate();
        shrineBehavior.FixedUpdate();
        run.SetRunStopwatchPaused(false);
    }
    else if (words.Length == 2 && (words[0] == "stage" || words[0] == "run"))
    {
        SceneManager.LoadScene(words[1]);
        // "stage" counts one more cleared stage while "run" resets the count to zero; the scene
        // name is set before BeginStage so hooks see the new scene.
        run.stageClearCount = words[0] == "stage" ? run.stageClearCount + 1 : 0;
        run.BeginStage();
    }
    else
    {
        Console.WriteLine("not understood: " + line);
    }
    PrintState();
}

void PrintState()
{
    // Prints "-" when the component is absent, so a missing component is told apart from a
    // disabled one.
    string Enabled(Behaviour behaviour) => behaviour ? behaviour.enabled.ToString() : "-";
    foreach (var (name, monster) in monsters)
    {
        Console.WriteLine($"{name}: godMode={monster.GetComponent<HealthComponent>().godMode} direction={Enabled(monster.GetComponent<CharacterDirection>())} motor={Enabled(monster.GetComponent<CharacterMotor>())} body={Enabled(monster.GetComponent<CharacterBody>())} stateMachine={Enabled(monster.GetComponent<EntityStateMachine>())} animator={Enabled(monster.GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>())} velocity={monster.GetComponent<Rigidbody>()?.velocity} moveVector={monster.GetComponent<RigidbodyMotor>()?.moveVector}");
    }
    foreach (var (user, body) in players)
    {
        // Only these three buffs are reported, joined by commas in this order, and an empty list
        // prints as "buffs=".
        var buffs = new[] { "Nullified", "HealingDisabled", "HiddenInvincibility" }.Where(buff => body.GetBuffCount(BuffCatalog.FindBuffIndex(buff)) > 0);
        Console.WriteLine($"player {user.userName}: buffs={string.Join(",", buffs)}");
    }
    Console.WriteLine($"teleporter: chargingTeam={teleporter.holdoutZoneController.chargingTeam} locker={teleporter.outsideInteractableLocker.enabled} charging={teleporter.isCharging}");
    Console.WriteLine($"shrine: available={shrine.Networkavailable}");
    Console.WriteLine($"run: stopwatchPaused={run.isRunStopwatchPaused}");
    Console.WriteLine($"director: monsterCredit={director.monsterCredit}");
}
