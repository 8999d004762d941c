// Stand-in for MonoMod HookGen's MMHOOK_RoR2: the On.RoR2 hook events, each run around the game's own method.
using System;

namespace On.RoR2
{
    internal static class Hooks
    {
        /// <summary>
        /// Each subscribed hook wraps the body built so far, in subscription order, so the last
        /// subscriber runs outermost; HookGen's real events detour the game method when a hook is
        /// added, not at each call.
        /// </summary>
        internal static T Chain<T>(Delegate hooks, T body, Func<Delegate, T, T> wrap)
        {
            foreach (var hook in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                body = wrap(hook, body);
            }
            return body;
        }
    }

    public static class Run
    {
        public delegate void orig_BeginStage(global::RoR2.Run self);
        public delegate void hook_BeginStage(orig_BeginStage orig, global::RoR2.Run self);
        public delegate void orig_SetRunStopwatchPaused(global::RoR2.Run self, bool isPaused);
        public delegate void hook_SetRunStopwatchPaused(orig_SetRunStopwatchPaused orig, global::RoR2.Run self, bool isPaused);

        public static event hook_BeginStage BeginStage;
        public static event hook_SetRunStopwatchPaused SetRunStopwatchPaused;

        internal static void CallBeginStage(global::RoR2.Run self, orig_BeginStage body) => Hooks.Chain(BeginStage, body, (hook, orig) => s => ((hook_BeginStage)hook)(orig, s))(self);

        internal static void CallSetRunStopwatchPaused(global::RoR2.Run self, bool isPaused, orig_SetRunStopwatchPaused body) => Hooks.Chain(SetRunStopwatchPaused, body, (hook, orig) => (s, p) => ((hook_SetRunStopwatchPaused)hook)(orig, s, p))(self, isPaused);
    }

    public static class CombatDirector
    {
        public delegate void orig_FixedUpdate(global::RoR2.CombatDirector self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.CombatDirector self);

        public static event hook_FixedUpdate FixedUpdate;

        internal static void Call(global::RoR2.CombatDirector self, orig_FixedUpdate body) => Hooks.Chain(FixedUpdate, body, (hook, orig) => s => ((hook_FixedUpdate)hook)(orig, s))(self);
    }

    public static class ShrineCombatBehavior
    {
        public delegate void orig_FixedUpdate(global::RoR2.ShrineCombatBehavior self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, global::RoR2.ShrineCombatBehavior self);

        public static event hook_FixedUpdate FixedUpdate;

        internal static void Call(global::RoR2.ShrineCombatBehavior self, orig_FixedUpdate body) => Hooks.Chain(FixedUpdate, body, (hook, orig) => s => ((hook_FixedUpdate)hook)(orig, s))(self);
    }

    public static class TeleporterInteraction
    {
        public delegate void orig_OnInteractionBegin(global::RoR2.TeleporterInteraction self, global::RoR2.Interactor activator);
        public delegate void hook_OnInteractionBegin(orig_OnInteractionBegin orig, global::RoR2.TeleporterInteraction self, global::RoR2.Interactor activator);

        public static event hook_OnInteractionBegin OnInteractionBegin;

        internal static void Call(global::RoR2.TeleporterInteraction self, global::RoR2.Interactor activator, orig_OnInteractionBegin body) => Hooks.Chain(OnInteractionBegin, body, (hook, orig) => (s, a) => ((hook_OnInteractionBegin)hook)(orig, s, a))(self, activator);
    }
}
