// Stand-in for the game's generated hook events (namespace On.RoR2). Each hook is a field rather than an event, so
// that a host starting afresh can set it to null. The stand-in game calls the hooks where the game runs the method,
// the one added last outermost, each one's orig running the next and the last orig running the method's own body.
using System;

namespace On.RoR2
{
    public delegate void Orig<T>(T self);
    public delegate void Hook<T>(Orig<T> orig, T self);

    internal static class Hooks
    {
        internal static Delegate[] List(Delegate hooks)
        {
            return hooks == null ? new Delegate[0] : hooks.GetInvocationList();
        }

        internal static void Call<T>(Hook<T> hooks, T self, Orig<T> orig)
        {
            foreach (Hook<T> hook in List(hooks))
            {
                Orig<T> inner = orig;
                orig = s => hook(inner, s);
            }
            orig(self);
        }
    }

    public static class PreGameController
    {
        public static Hook<global::RoR2.PreGameController> OnEnable;
    }

    public static class Run
    {
        public static Hook<global::RoR2.Run> Start;

        public delegate void orig_OnClientGameOver(global::RoR2.Run self, global::RoR2.RunReport runReport);
        public delegate void hook_OnClientGameOver(orig_OnClientGameOver orig, global::RoR2.Run self, global::RoR2.RunReport runReport);
        public static hook_OnClientGameOver OnClientGameOver;

        internal static void CallOnClientGameOver(global::RoR2.Run self, global::RoR2.RunReport runReport, orig_OnClientGameOver orig)
        {
            foreach (hook_OnClientGameOver hook in Hooks.List(OnClientGameOver))
            {
                orig_OnClientGameOver inner = orig;
                orig = (s, r) => hook(inner, s, r);
            }
            orig(self, runReport);
        }
    }
}
