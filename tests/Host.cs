using ItemQualities.ContentManagement;
using RalleVio;
using RoR2;
using UnityEngine;
using Xunit;

// Awake adds static hooks, so the plug-in is loaded once a process and the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The host's part, as the example does it: the plug-in loaded as the mod loader loads it, the
    // game's content loaded, bodies put into the world and hits dealt as the game's attacks do.
    internal static class Host
    {
        private static string loadLog;
        private static readonly Lazy<Initialize> plugin = new Lazy<Initialize>(() =>
        {
            Initialize loaded = null;
            loadLog = Capture(() =>
            {
                loaded = new GameObject("Test").AddComponent<Initialize>();
                QualityContentManager.LoadContent();
            });
            return loaded;
        });

        public static Initialize Plugin => plugin.Value;

        public static string LoadLog
        {
            get
            {
                _ = Plugin;
                return loadLog;
            }
        }

        public static string Capture(Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static ItemDef Item(string name) => ItemCatalog.allItemDefs.Single(d => d.name == name);

        public static CharacterBody Body(params (string item, int count)[] items)
        {
            _ = Plugin;
            var master = new GameObject("Master").AddComponent<CharacterMaster>();
            CharacterBody body = master.SpawnBody(new Vector3(0f, 0f, 0f));
            foreach ((string item, int count) in items)
            {
                master.inventory.GiveItem(Item(item).itemIndex, count);
            }
            return body;
        }

        // As the game's attacks do: the victim takes the damage, then the hit event runs.
        public static DamageInfo Hit(CharacterBody attacker, GameObject victim, float damage = 1f, bool crit = false, float procCoefficient = 1f, ProcChainMask procChainMask = default)
        {
            var damageInfo = new DamageInfo { attacker = attacker.gameObject, inflictor = attacker.gameObject, damage = damage, crit = crit, procCoefficient = procCoefficient, procChainMask = procChainMask };
            victim.GetComponent<HealthComponent>()?.TakeDamage(damageInfo);
            GlobalEventManager.instance.OnHitEnemy(damageInfo, victim);
            return damageInfo;
        }
    }
}
