/*
 * Gives Anatomy Textbook a quality group and tiered text, then lengthens the attacker's timed
 * buffs on critical hits. Init subscribes CreateItem to quality content loading and hooks every
 * enemy hit. CreateItem builds AnatomyTextbookItemGroup from AnatomyTextbook.ItemDef, so
 * AnatomyTextbook.Init must have created that ItemDef first. The hit hook reads that group to get
 * quality counts, turns them into a time bonus, and adds it to each non-debuff buff timer.
 */
using R2API;
using R2API.Utils;
using RoR2;
using System.Collections.Generic;
using ItemQualities.Utilities.Extensions;
using UnityEngine;
using RoR2.ContentManagement;
using System.Collections;
using ItemQualities.ContentManagement;
using System.Runtime.CompilerServices;

namespace RalleVio.Items
{
    /// <summary>
    /// Holds no instance state; the group field is shared between the load callback and the hit
    /// hook.
    /// </summary>
    internal class QualityAnatomyTextbook
    {
        //Quality groups
        private static ItemQualities.ItemQualityGroup AnatomyTextbookItemGroup;

        // This method is run by Initialize.cs
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init()
        {
            Log.Info("QualityAnatomyTextbook Init Started");
            // CreateItem runs later, when quality content loads, not during Init.
            QualityContentManager.LoadContentAsync += CreateItem;
            On.RoR2.GlobalEventManager.OnHitEnemy += GlobalEventManager_OnHitEnemy;
        }

        // This method is run on load
        static IEnumerator CreateItem(QualityContentLoadArgs args)
        {
            Log.Info("QualityAnatomyTextbook CreateItem Started");
            // The resulting group is what the hit hook passes to GetItemCountsEffective.
            AnatomyTextbookItemGroup = args.CreateItemQualityGroup(AnatomyTextbook.ItemDef);

            // Each string opens with the {0} placeholder and a newline, so the quality line comes
            // after whatever text fills that placeholder.
            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_UNCOMMON_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Extends buff duration on crit."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_RARE_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Extends buff duration on crit."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_EPIC_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Extends buff duration on crit."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_LEGENDARY_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Extends buff duration on crit."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_UNCOMMON_DESC",
                "{0}\nCritical strikes increase all your buff durations by 1 (+1 per stack) seconds"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_RARE_DESC",
                "{0}\nCritical strikes increase all your buff durations by 2 (+2 per stack) seconds"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_EPIC_DESC",
                "{0}\nCritical strikes increase all your buff durations by 4 (+4 per stack) seconds"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_ANATOMY_TEXTBOOK_LEGENDARY_DESC",
                "{0}\nCritical strikes increase all your buff durations by 8 (+8 per stack) seconds"
                );



            // Ends the coroutine after one step, since nothing here waits on loading.
            yield break;
        }

        private static void GlobalEventManager_OnHitEnemy(On.RoR2.GlobalEventManager.orig_OnHitEnemy orig, GlobalEventManager self, DamageInfo damageInfo, GameObject victim)
        {
            // Runs the normal hit handling first, so the extension happens after the game's own
            // hit effects.
            orig.Invoke(self, damageInfo, victim);
            // Skip if hit wasn't a critical hit
            if (!damageInfo.crit)
                return;

            // Skip if proc coefficient is zero
            if (damageInfo.procCoefficient == 0)
                return;

            if (!damageInfo.attacker)
                return;

            var attacker = damageInfo.attacker.GetComponent<CharacterBody>();
            if (!attacker || !attacker.inventory)
                return;

            // Gives how many copies the attacker holds at each quality tier for this group.
            ItemQualities.ItemQualityCounts anatomyTextbookItemCounts = attacker.inventory.GetItemCountsEffective(AnatomyTextbookItemGroup);
            // The whole sum is scaled by the proc coefficient. One Epic and one Legendary at
            // coefficient 0.5 give (0.4 + 0.8) * 0.5 = 0.6 seconds.
            double extend_for_time = ((anatomyTextbookItemCounts.UncommonCount * 0.1) + (anatomyTextbookItemCounts.RareCount * 0.2) + (anatomyTextbookItemCounts.EpicCount * 0.4) + (anatomyTextbookItemCounts.LegendaryCount * 0.8)) * damageInfo.procCoefficient;

            // Without a buff list there is nothing to extend.
            if (attacker.timedBuffs == null)
                return;

            // Go through all timed buffs that aren't debuffs and extend their timers
            for (var i = 0; i < attacker.timedBuffs.Count; i++)
            {
                var timedBuff = attacker.timedBuffs[i];
                var buffDef = BuffCatalog.GetBuffDef(timedBuff.buffIndex);
                // Skips debuffs and buff indexes the catalog cannot resolve, so only helpful
                // buffs, Knowledge among them, are lengthened.
                if (buffDef == null || buffDef.isDebuff)
                {
                    continue;
                }
                // Two Uncommon copies at proc coefficient 1 add 0.2 seconds to each matching buff
                // on every crit.
                timedBuff.timer += (float)extend_for_time;
                // Writes the changed entry back so the list itself holds the new timer.
                attacker.timedBuffs[i] = timedBuff;
            }
        }
    }
}
