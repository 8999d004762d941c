/*
 * Each test runs the example host as a separate process with players Alice and Bob, inside a fresh
 * temporary directory that holds a plugin config file. The input lines are written to the host's
 * standard input at once. Its whole output is then split at each echoed "> " so the test can check
 * the chat and printed state after every step.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class PauseTests
{
    /// <summary>
    /// Prefixes of the walker's state line when paused and when running; the velocity and
    /// moveVector fields belong to the flyer's line and are checked on their own.
    /// </summary>
    private const string Frozen = "walker: godMode=True direction=False motor=False body=False stateMachine=False animator=False";
    private const string Running = "walker: godMode=False direction=True motor=True body=True stateMachine=True animator=True";

    private static string[] Play(string input, string config = "")
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(directory, "BepInEx", "config"));
        // The section header is always written, so option lines passed in fall under the
        // PauseInMultiplayer section the config stub matches, and an empty config leaves every
        // option at its default.
        File.WriteAllText(Path.Combine(directory, "BepInEx", "config", "com.peldadex.PauseInMultiplayer.cfg"), "[PauseInMultiplayer]\n" + config);
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll") + " Alice Bob") { WorkingDirectory = directory, RedirectStandardInput = true, RedirectStandardOutput = true };
        using var host = Process.Start(start);
        host.StandardInput.Write(input);
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        // Element 0 is the start-up output and element n holds line n's echo and everything
        // printed for it, so two input lines give three elements; the split needs the newline that
        // ends each printout.
        return output.Split("\n> ");
    }

    [Fact]
    public void HostPausesAndUnpauses()
    {
        var steps = Play("Alice: plspause\nAlice: PLZPAUSE\n");
        Assert.Contains("chat: Alice has <color=red>paused</color>.", steps[1]);
        Assert.Contains(Frozen, steps[1]);
        Assert.Contains("velocity=(0, 0, 0) moveVector=(0, 0, 0)", steps[1]);
        Assert.Contains("teleporter: chargingTeam=None locker=True", steps[1]);
        Assert.Contains("player Bob: buffs=HealingDisabled,HiddenInvincibility", steps[1]);
        Assert.Contains("chat: Alice has <color=green>unpaused</color>.", steps[2]);
        Assert.Contains(Running, steps[2]);
        Assert.Contains("teleporter: chargingTeam=Player locker=False", steps[2]);
        Assert.Contains("player Bob: buffs=\n", steps[2]);
    }

    [Fact]
    public void OthersCannotPause()
    {
        var steps = Play("Bob: plspause\nBob: hello\n");
        Assert.Contains("chat: Bob tried pausing but is not the host.", steps[1]);
        // state is the start-up printout from the walker line on; steps 1 and 2 ending with it
        // shows that neither Bob's pause attempt nor his chat changed anything.
        var state = steps[0].Substring(steps[0].IndexOf("walker"));
        Assert.EndsWith(state, steps[1]);
        Assert.EndsWith(state, steps[2].TrimEnd());
        // Two pieces mean exactly one chat line in step 2, Bob's own message, and nothing sent in
        // reply.
        Assert.Equal(2, steps[2].Split("chat: ").Length);
    }

    [Fact]
    public void RealmsRefuseOrSpareTheTeleporter()
    {
        // In bazaar the pause is refused and monsters keep running; after moving to arena the
        // pause freezes monsters but leaves the teleporter's charging team and locker unchanged.
        var steps = Play("stage bazaar\nAlice: plspause\nstage arena\nAlice: plspause\n");
        Assert.Contains("chat: Cannot <color=red>pause</color> in this realm.", steps[2]);
        Assert.Contains(Running, steps[2]);
        Assert.Contains(Frozen, steps[4]);
        Assert.Contains("teleporter: chargingTeam=Player locker=False", steps[4]);
    }

    [Fact]
    public void SettingsComeFromTheConfigFile()
    {
        // With players frozen, regen left on and interactables unlocked, pausing gives Alice only
        // Nullified and leaves the locker off; a tick while paused makes the shrine unavailable
        // and a tick after unpausing makes it available again.
        var steps = Play("Alice: plspause\ntick\nAlice: plspause\ntick\n", "FreezePlayersOnPause = true\nDisableRegenOnPause = false\nLockInteractablesOnPause = false\n");
        Assert.Contains("player Alice: buffs=Nullified\n", steps[1]);
        Assert.Contains("teleporter: chargingTeam=None locker=False", steps[1]);
        Assert.Contains("shrine: available=False", steps[2]);
        Assert.Contains("player Alice: buffs=\n", steps[3]);
        Assert.Contains("shrine: available=True", steps[4]);
    }

    [Fact]
    public void TeleporterWaitsForTheUnpause()
    {
        var steps = Play("Alice: plspause\nteleporter\nAlice: plspause\nteleporter\n");
        Assert.Contains("chat: Cannot activate the <style=cDeath>Teleporter", steps[2]);
        Assert.Contains("charging=False", steps[2]);
        Assert.Contains("charging=True", steps[4]);
    }

    [Fact]
    public void TickLeavesDirectorAndStopwatchStill()
    {
        var steps = Play("Alice: plspause\ntick\nAlice: plspause\ntick\n");
        // While paused a tick leaves the credit at 0 and the stopwatch paused; after unpausing the
        // same tick adds one credit and unpauses the stopwatch.
        Assert.Contains("shrine: available=True\nrun: stopwatchPaused=True\ndirector: monsterCredit=0", steps[2]);
        Assert.Contains("run: stopwatchPaused=False\ndirector: monsterCredit=1", steps[4]);
    }

    [Fact]
    public void NewRunStartsUnpaused()
    {
        // Alice pauses, a new run starts, and her next plspause is reported as a fresh pause, not
        // an unpause, so the new run begins unpaused.
        var steps = Play("Alice: plspause\nrun golemplains\nAlice: plspause\n");
        Assert.Contains("chat: Alice has <color=red>paused</color>.", steps[3]);
    }
}
