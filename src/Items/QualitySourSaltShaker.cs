/*
 * Adds quality tiers to Sour Salt Shaker: when quality content loads it builds the item's quality
 * group and registers per-tier text. A server-side TakeDamage hook raises the damage of critical
 * hits against targets carrying the salt debuff, scaled by both the number of salt stacks and the
 * attacker's quality tiers. The salt debuff itself comes from SourSaltShaker, which must have
 * created it before this hook can match it.
 */
using R2API;
using UnityEngine;

using RoR2;
using System.Collections;
using ItemQualities;
using ItemQualities.ContentManagement;
using ItemQualities.Utilities.Extensions;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;

namespace RalleVio.Items
{
    class QualitySourSaltShaker
    {

        /// <summary>
        /// Filled by CreateItem during quality content loading and read on every damage event.
        /// </summary>
        static ItemQualityGroup SourSaltShakerItemGroup;


        /// <summary>
        /// Reads SourSaltShaker's buff on each access, so it sees the buff once SourSaltShaker
        /// creates it.
        /// </summary>
        public static BuffDef SaltBuff => SourSaltShaker.SaltBuff;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init()
        {
            Log.Info("QualitySourSaltShaker Init Started");
            QualityContentManager.LoadContentAsync += CreateItem;

            // Wraps every TakeDamage call, so the checks below run for all damage in the game.
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;


        }

        private static IEnumerator CreateItem(QualityContentLoadArgs args)
        {
            Log.Info("QualitySourSaltShaker CreateItem Started");

            SourSaltShakerItemGroup =
               args.CreateItemQualityGroup(SourSaltShaker.ItemDef);

            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_UNCOMMON_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Salt stacks increase crit damage on target.");
            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_RARE_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Salt stacks increase crit damage on target.");
            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_EPIC_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Salt stacks increase crit damage on target.");
            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_LEGENDARY_PICKUP",
               "{0}\n<sprite name=\"Quality\"> Salt stacks increase crit damage on target.");

            // The percentages here must match the per-tier factors used in the damage hook.
            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_UNCOMMON_DESC",
                            "{0}\n" +
                            "For every salt stack on the target you have 5% <style=cStack>(+5% per stack)</style> higher crit on them.");

            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_RARE_DESC",
                            "{0}\n" +
                            "For every salt stack on the target you have 10% <style=cStack>(+10% per stack)</style> higher crit on them.");

            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_EPIC_DESC",
                            "{0}\n" +
                            "For every salt stack on the target you have 20% <style=cStack>(+20% per stack)</style> higher crit on them.");

            LanguageAPI.Add("ITEM_DRADATIX_SOUR_SALT_SHAKER_LEGENDARY_DESC",
                            "{0}\n" +
                            "For every salt stack on the target you have 40% <style=cStack>(+40% per stack)</style> higher crit on them.");

            yield break;
        }


        private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, RoR2.HealthComponent self, RoR2.DamageInfo damageInfo)
        {
            // Clients pass damage through untouched, so the bonus is only applied where the server
            // computes damage.
            if (!NetworkServer.active)
            {
                orig(self, damageInfo);
                return;
            }


            // Zero-proc hits are skipped, which includes the shaker's own salt tick damage, since
            // it is sent with a proc coefficient of 0.
            if (damageInfo.crit && damageInfo.attacker && damageInfo.procCoefficient != 0f)
            {

                CharacterBody attackerBody = damageInfo.attacker.GetComponent<CharacterBody>();
                CharacterBody victimBody = self.body;

                if (attackerBody && attackerBody.inventory && victimBody)
                {
                    if (victimBody.HasBuff(SaltBuff))
                    {
                        ItemQualityCounts SourSaltShakerItemCountEffective = attackerBody.inventory.GetItemCountsEffective(SourSaltShakerItemGroup);
                        // Bonus per salt stack from each tier's copies; for example, 1 rare and 1
                        // epic give 0.1 + 0.2 = 0.3.
                        float saltDamageMulti = SourSaltShakerItemCountEffective.UncommonCount * 0.05f
                                                + SourSaltShakerItemCountEffective.RareCount * 0.1f
                                                + SourSaltShakerItemCountEffective.EpicCount * 0.2f
                                                + SourSaltShakerItemCountEffective.LegendaryCount * 0.4f;

                        float crit = attackerBody.critMultiplier;

                        // Prevents division by zero and skips the work when no quality copy is
                        // held.
                        if (saltDamageMulti > 0f && crit > 0f)
                        {
                            int count = victimBody.GetBuffCount(SaltBuff);

                            // With damage 10, 3 stacks, factor 0.1 and crit multiplier 2, damage
                            // becomes 10 + 10·3·0.05 = 11.5. If the same crit multiplier is then
                            // applied, this yields 23, which is 10·(2 + 0.3), so each stack adds
                            // the factor on top of the multiplier.
                            damageInfo.damage += damageInfo.damage * count * (saltDamageMulti / crit);
                        }

                    }

                }
            }

            // The original runs after the adjustment so the raised damage is what gets dealt.
            orig(self, damageInfo);
        }

    }
}
