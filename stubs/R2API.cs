// Stand-in for R2API, the game's modding API: items and buffs added to the game's catalogs,
// language strings, modded proc types set on a proc chain mask, and the stat hooks that a body's
// RecalculateStats runs.
using RoR2;

namespace R2API
{
    public class ItemDisplayRuleDict
    {
        /// <summary>
        /// The display rules are dropped.
        /// </summary>
        public ItemDisplayRuleDict(params object[] defaultDisplayRules)
        {
        }
    }

    public class CustomItem
    {
        public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules) => ItemDef = itemDef;

        public ItemDef ItemDef { get; }
    }

    public static class ItemAPI
    {
        public static bool Add(CustomItem item)
        {
            // The item is registered and given its index at once, unlike R2API, which holds it
            // until the game loads its content and only then gets its index.
            ItemCatalog.Register(item.ItemDef);
            return true;
        }
    }

    public static class ContentAddition
    {
        public static bool AddBuffDef(BuffDef buffDef)
        {
            BuffCatalog.Register(buffDef);
            return true;
        }
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public enum ModdedProcType
    {
    }

    public static class ProcTypeAPI
    {
        private static int reserved;

        public static ModdedProcType ReserveProcType() => (ModdedProcType)reserved++;

        public static void AddModdedProc(ref ProcChainMask procChainMask, ModdedProcType procType) =>
            procChainMask.moddedMask |= 1UL << (int)procType;

        public static bool HasModdedProc(ProcChainMask procChainMask, ModdedProcType procType) =>
            (procChainMask.moddedMask & (1UL << (int)procType)) != 0;
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs
        {
            public float critAdd;
            public float critDamageMultAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        internal static StatHookEventArgs GetStatCoefficientsOf(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }
}
