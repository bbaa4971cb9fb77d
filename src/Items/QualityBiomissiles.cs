/*
 * Creates the quality group for Biomissiles and registers its tiered pickup and description text.
 * Biomissiles' hit hook reads BiomissilesItemGroup to raise the missile proc coefficient above
 * 0.5. For example, one Rare and one Epic copy give 0.5 + 0.2 + 0.4 = 1.1.
 */
using System.Collections.Generic;
using System.Collections;
using ItemQualities.ContentManagement;
using R2API;
using RoR2;
using UnityEngine;
using ItemQualities.Utilities.Extensions;
using RoR2.ContentManagement;
using System.Runtime.CompilerServices;

namespace RalleVio.Items
{
    /// <summary>
    /// Public group field, because Biomissiles reads it from its own hook.
    /// </summary>
    internal static class QualityBiomissiles
    {
        //Quality groups
        public static ItemQualities.ItemQualityGroup BiomissilesItemGroup;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static void Init()
        {
            // The group is created only when quality content loads, while the text below is added
            // right away.
            QualityContentManager.LoadContentAsync += loadContent;

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_UNCOMMON_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Increases the proc coeffecient."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_RARE_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Increases the proc coeffecient."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_EPIC_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Increases the proc coeffecient."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_LEGENDARY_PICKUP",
                "{0}\n<sprite name=\"Quality\"> Increases the proc coeffecient."
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_UNCOMMON_DESC",
                "{0}\nIncreases the proc coeffecient of Biomissiles by 0.1 <style=cStack>(+0.1 per stack)</style>"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_RARE_DESC",
                "{0}\nIncreases the proc coeffecient of Biomissiles by 0.1 <style=cStack>(+0.2 per stack)</style>"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_EPIC_DESC",
                "{0}\nIncreases the proc coeffecient of Biomissiles by 0.1 <style=cStack>(+0.4 per stack)</style>"
                );

            LanguageAPI.Add(
                "ITEM_DRADATIX_BIOMISSILES_LEGENDARY_DESC",
                "{0}\nIncreases the proc coeffecient of Biomissiles by 0.1 <style=cStack>(+0.8 per stack)</style>"
                );
        }

        /// <summary>
        /// Needs Biomissiles.ItemDef to exist already, which holds because Biomissiles.Init runs
        /// before this Init.
        /// </summary>
        private static IEnumerator loadContent(QualityContentLoadArgs args)
        {
            // Create the quality group for the item.
            BiomissilesItemGroup = args.CreateItemQualityGroup(Biomissiles.ItemDef);

            // Finishes in one step, since nothing here waits on loading.
            yield break;
        }
    }
}
