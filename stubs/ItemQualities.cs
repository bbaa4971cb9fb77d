// Stand-in for the quality-tier mod (ItemQualities, ItemQualities.ContentManagement,
// ItemQualities.Utilities.Extensions): the content-load handlers, a group of four tier items
// (Uncommon, Rare, Epic, Legendary) made for a base item, and the count of each tier held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ItemQualities.ContentManagement;
using R2API;
using RoR2;
using UnityEngine;

namespace ItemQualities
{
    public class ItemQualityGroup
    {
        internal static readonly List<ItemQualityGroup> all = new List<ItemQualityGroup>();

        internal ItemDef baseItem;

        // Uncommon, Rare, Epic, Legendary.
        internal ItemDef[] tierItems;
    }

    public struct ItemQualityCounts
    {
        public int UncommonCount;
        public int RareCount;
        public int EpicCount;
        public int LegendaryCount;
    }
}

namespace ItemQualities.ContentManagement
{
    public class QualityContentLoadArgs
    {
        private static readonly string[] tiers = { "Uncommon", "Rare", "Epic", "Legendary" };

        public ItemQualityGroup CreateItemQualityGroup(ItemDef baseItem)
        {
            var group = new ItemQualityGroup { baseItem = baseItem, tierItems = tiers.Select(tier => CreateTierItem(baseItem, tier)).ToArray() };
            ItemQualityGroup.all.Add(group);
            return group;
        }

        // The tier item's texts put the base item's text where they have {0}.
        private static ItemDef CreateTierItem(ItemDef baseItem, string tier)
        {
            ItemDef itemDef = ScriptableObject.CreateInstance<ItemDef>();
            itemDef.name = $"{baseItem.name}_{tier.ToUpperInvariant()}";
            itemDef.nameToken = $"ITEM_{itemDef.name}_NAME";
            itemDef.pickupToken = $"ITEM_{itemDef.name}_PICKUP";
            itemDef.descriptionToken = $"ITEM_{itemDef.name}_DESC";
            itemDef._itemTierDef = baseItem._itemTierDef;
            LanguageAPI.Add(itemDef.nameToken, $"{{0}} ({tier})");
            Language.formatTokens[itemDef.nameToken] = baseItem.nameToken;
            Language.formatTokens[itemDef.pickupToken] = baseItem.pickupToken;
            Language.formatTokens[itemDef.descriptionToken] = baseItem.descriptionToken;
            ItemAPI.Add(new CustomItem(itemDef, new ItemDisplayRuleDict()));
            return itemDef;
        }
    }

    public static class QualityContentManager
    {
        public static event Func<QualityContentLoadArgs, IEnumerator> LoadContentAsync;

        // The game's content loading: each handler's IEnumerator runs to its end.
        public static void LoadContent()
        {
            var args = new QualityContentLoadArgs();
            foreach (Func<QualityContentLoadArgs, IEnumerator> handler in LoadContentAsync?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                IEnumerator routine = handler(args);
                while (routine.MoveNext())
                {
                }
            }
        }
    }
}

namespace ItemQualities.Utilities.Extensions
{
    public static class InventoryExtensions
    {
        public static ItemQualityCounts GetItemCountsEffective(this Inventory inventory, ItemQualityGroup group) =>
            group == null ? default : new ItemQualityCounts
            {
                UncommonCount = inventory.GetItemCount(group.tierItems[0].itemIndex),
                RareCount = inventory.GetItemCount(group.tierItems[1].itemIndex),
                EpicCount = inventory.GetItemCount(group.tierItems[2].itemIndex),
                LegendaryCount = inventory.GetItemCount(group.tierItems[3].itemIndex),
            };
    }
}
