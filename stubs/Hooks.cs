// Stand-in for the game's hook events (On.RoR2, On.RoR2.Projectile): each hooked method of the
// game runs through its chain, in which the hook added last is outermost, each goes on by calling
// orig, and the game's own body runs innermost.
using System;
using RoR2;
using UnityEngine;

namespace On.RoR2
{
    internal static class HookChain
    {
        internal static TOrig Build<TOrig, THook>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            foreach (THook hook in hooks?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                body = wrap(hook, body);
            }
            return body;
        }
    }

    public static class GlobalEventManager
    {
        public delegate void orig_OnHitEnemy(global::RoR2.GlobalEventManager self, DamageInfo damageInfo, GameObject victim);
        public delegate void hook_OnHitEnemy(orig_OnHitEnemy orig, global::RoR2.GlobalEventManager self, DamageInfo damageInfo, GameObject victim);
        public static event hook_OnHitEnemy OnHitEnemy;

        internal static orig_OnHitEnemy OnHitEnemyChain(orig_OnHitEnemy body) =>
            HookChain.Build(OnHitEnemy, body, (hook, orig) => (self, damageInfo, victim) => hook(orig, self, damageInfo, victim));

        public delegate void orig_OnCharacterDeath(global::RoR2.GlobalEventManager self, DamageReport damageReport);
        public delegate void hook_OnCharacterDeath(orig_OnCharacterDeath orig, global::RoR2.GlobalEventManager self, DamageReport damageReport);
        public static event hook_OnCharacterDeath OnCharacterDeath;

        internal static orig_OnCharacterDeath OnCharacterDeathChain(orig_OnCharacterDeath body) =>
            HookChain.Build(OnCharacterDeath, body, (hook, orig) => (self, damageReport) => hook(orig, self, damageReport));
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, DamageInfo damageInfo);
        public static event hook_TakeDamage TakeDamage;

        internal static orig_TakeDamage TakeDamageChain(orig_TakeDamage body) =>
            HookChain.Build(TakeDamage, body, (hook, orig) => (self, damageInfo) => hook(orig, self, damageInfo));
    }

    public static class DelayBlast
    {
        public delegate void orig_Awake(global::RoR2.DelayBlast self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.DelayBlast self);
        public static event hook_Awake Awake;

        internal static orig_Awake AwakeChain(orig_Awake body) =>
            HookChain.Build(Awake, body, (hook, orig) => self => hook(orig, self));

        public delegate void orig_Detonate(global::RoR2.DelayBlast self);
        public delegate void hook_Detonate(orig_Detonate orig, global::RoR2.DelayBlast self);
        public static event hook_Detonate Detonate;

        internal static orig_Detonate DetonateChain(orig_Detonate body) =>
            HookChain.Build(Detonate, body, (hook, orig) => self => hook(orig, self));
    }
}

namespace On.RoR2.Projectile
{
    public static class ProjectileController
    {
        public delegate void orig_Awake(global::RoR2.Projectile.ProjectileController self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.Projectile.ProjectileController self);
        public static event hook_Awake Awake;

        internal static orig_Awake AwakeChain(orig_Awake body) =>
            HookChain.Build(Awake, body, (hook, orig) => self => hook(orig, self));
    }
}
