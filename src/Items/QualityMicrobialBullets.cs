/*
 * Adds quality tiers to Microbial Bullets: when quality content loads it builds the item's quality
 * group and registers pickup and description text for each tier, and a character-death hook heals
 * a killer who holds any quality tier by a fraction of the victim's max health. Init must run
 * before content loading so CreateItem is subscribed in time. The death hook reads the group that
 * CreateItem stores, so the two share that static field.
 */
using R2API;
using ItemQualities;
using ItemQualities.ContentManagement;
using ItemQualities.Utilities.Extensions;
using RoR2;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RalleVio.Items
{
    class QualityMicrobialBullets
    {

        /// <summary>
        /// Filled by CreateItem once quality content loads and read by the death hook for every
        /// kill.
        /// </summary>
        static ItemQualityGroup MicrobialBulletsItemGroup;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init()
        {
            Log.Info("QualityMicrobialBullets Init Started");
            // CreateItem runs later, during quality content loading, not here.
            QualityContentManager.LoadContentAsync += CreateItem;

            
            // The hook fires for every character death in the run, not only deaths caused by
            // holders of the item.
            On.RoR2.GlobalEventManager.OnCharacterDeath += GlobalEventManager_OnCharacterDeath;

        }

        /// <summary>
        /// Runs all its work on the first step and then ends, so the loader sees it finish at once.
        /// </summary>
        private static IEnumerator CreateItem(QualityContentLoadArgs args)
        {
            Log.Info("QualityMicrobialBullets CreateItem Started");

            MicrobialBulletsItemGroup =
               args.CreateItemQualityGroup(MicrobialBullets.ItemDef);

            // Pickup text is identical for all four tiers; only the description text differs.
            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_UNCOMMON_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Provides a portion of the killed enemies max HP as healing.");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_RARE_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Provides a portion of the killed enemies max HP as healing.");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_EPIC_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Provides a portion of the killed enemies max HP as healing.");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_LEGENDARY_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Provides a portion of the killed enemies max HP as healing.");
            
            // The percentages in these descriptions must match the per-tier factors in the death
            // hook.
            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_UNCOMMON_DESC",
                            "{0}\n" +
                            "On Killing an Enemy heal for 4% <style=cStack>(+4% per stack)</style> of their max HP");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_RARE_DESC",
                            "{0}\n" +
                            "On Killing an Enemy heal for 9% <style=cStack>(+9% per stack)</style> of their max HP");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_EPIC_DESC",
                            "{0}\n" +
                            "On Killing an Enemy heal for 15% <style=cStack>(+15% per stack)</style> of their max HP");

            LanguageAPI.Add("ITEM_DRADATIX_MICROBIAL_BULLETS_LEGENDARY_DESC",
                            "{0}\n" +
                            "On Killing an Enemy heal for 22% <style=cStack>(+22% per stack)</style> of their max HP");



            yield break;
        }
        private static void GlobalEventManager_OnCharacterDeath(On.RoR2.GlobalEventManager.orig_OnCharacterDeath orig, GlobalEventManager self, DamageReport damageReport)
        {

            // Vanilla death handling runs first, so the early returns below never skip it.
            orig(self, damageReport);

            // Deaths with no attacker or no victim object get no healing.
            if (!damageReport.attacker || !damageReport.victim)
            {
                return;
            }
            CharacterBody attackerBody = damageReport.attacker.GetComponent<CharacterBody>();
            CharacterBody victimBody = damageReport.victim.GetComponent<CharacterBody>();

            if (!attackerBody || !attackerBody.inventory || !victimBody)
            {
                return;
            }

            //if we dont have the anything in the group then exit
            ItemQualityCounts MicrobialBulletsItemCount = attackerBody.inventory.GetItemCountsEffective(MicrobialBulletsItemGroup);
            // Only quality copies count, so holding just the base item gives no healing.
            if (MicrobialBulletsItemCount.UncommonCount <= 0 && MicrobialBulletsItemCount.RareCount <= 0 && MicrobialBulletsItemCount.EpicCount <= 0 && MicrobialBulletsItemCount.LegendaryCount < 1)
            {
                return;
            }


            // Each tier adds its own share per copy; for example, 2 uncommon and 1 legendary give
            // 0.08 + 0.22 = 0.30.
            float percentHealing = MicrobialBulletsItemCount.UncommonCount * 0.04f
                                   + MicrobialBulletsItemCount.RareCount * 0.09f
                                   + MicrobialBulletsItemCount.EpicCount * 0.15f
                                   + MicrobialBulletsItemCount.LegendaryCount * 0.22f;

            // Scales by the victim's max health at its level: 0.30 of 500 heals 150.
            float healAmount = percentHealing * victimBody.levelMaxHealth;



            // Heals with a default proc chain mask, so this heal carries no proc history.
            attackerBody.healthComponent.Heal(healAmount, default, true);
        }


    }
}
