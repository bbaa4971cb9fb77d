/*
 * Checks what loading the plug-in leaves behind: the log captured during load, the item and buff
 * catalogs with their language strings, and the F3 to F5 keys that drop items at the player's
 * position.
 */
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LoadingTests
    {
        [Fact]
        public void Loading_registers_the_items_their_tier_items_with_quality_texts_and_the_buffs()
        {
            Assert.Contains("Biomissiles: missile prefab loaded successfully!", Host.LoadLog);
            Assert.Contains("QualityAnatomyTextbook CreateItem Started", Host.LoadLog);

            var tiers = new Dictionary<string, ItemTier>
            {
                ["DRADATIX_MICROBIAL_BULLETS"] = ItemTier.Tier2,
                ["DRADATIX_BIOMISSILES"] = ItemTier.Tier3,
                ["DRADATIX_SOUR_SALT_SHAKER"] = ItemTier.Tier2,
                ["DRADATIX_ANATOMY_TEXTBOOK"] = ItemTier.Tier1,
            };
            // Twenty item defs are four items, each with a base item and four quality tier items:
            // 4 × 5 = 20.
            Assert.Equal(20, ItemCatalog.allItemDefs.Count);
            foreach ((string name, ItemTier tier) in tiers)
            {
                ItemDef item = Host.Item(name);
                Assert.Equal(tier, item.tier);
                Assert.NotNull(item.pickupIconSprite);
                foreach (string quality in new[] { "UNCOMMON", "RARE", "EPIC", "LEGENDARY" })
                {
                    ItemDef tierItem = Host.Item($"{name}_{quality}");
                    // Each tier item's pickup text is the base text, a newline, the Quality sprite
                    // tag and a space, and its description begins with the base description and a
                    // newline. Having no "ITEM_" in the text shows that its tokens resolved.
                    Assert.StartsWith(Language.GetString(item.pickupToken) + "\n<sprite name=\"Quality\"> ", Language.GetString(tierItem.pickupToken));
                    Assert.StartsWith(Language.GetString(item.descriptionToken) + "\n", Language.GetString(tierItem.descriptionToken));
                    Assert.DoesNotContain("ITEM_", Language.GetString(tierItem.descriptionToken));
                }
            }
            Assert.Equal("Biomissiles", Language.GetString(Host.Item("DRADATIX_BIOMISSILES").nameToken));
            // Equal also checks order, so the catalog must list Salt before Knowledge.
            Assert.Equal(new[] { "Salt", "Knowledge" }, BuffCatalog.buffDefs.Select(b => Language.GetString(b.name)));
        }

        [Fact]
        public void F3_F4_and_F5_drop_their_items_in_front_of_the_player_and_no_key_drops_nothing()
        {
            _ = Host.Plugin;
            var player = new GameObject("Player").AddComponent<CharacterMaster>();
            player.gameObject.AddComponent<PlayerCharacterMasterController>();
            player.SpawnBody(new Vector3(1f, 2f, 3f));
            // Each frame marks the given keys as down, sends Update to the plug-in's object and
            // returns everything written to the console during that frame.
            string Frame(params KeyCode[] keys) => Host.Capture(() =>
            {
                Input.SetKeysDown(keys);
                Host.Plugin.gameObject.SendMessage("Update");
            });

            // A frame with no key writes nothing, and the player spawned at (1, 2, 3) is where
            // every drop appears.
            Assert.Equal("", Frame());
            string f3 = Frame(KeyCode.F3);
            Assert.Contains("Player pressed F3. Spawning our Microbial Bullets at coordinates (1.00, 2.00, 3.00)", f3);
            // F3's drop is thrown with velocity (0, 0, 20). F4 drops Biomissiles, and F5 drops
            // both the Anatomy Textbook and the Sour Salt Shaker.
            Assert.Contains("Droplet: Microbial Bullets at (1.00, 2.00, 3.00), velocity (0.00, 0.00, 20.00)", f3);
            Assert.Contains("Droplet: Biomissiles at (1.00, 2.00, 3.00)", Frame(KeyCode.F4));
            string f5 = Frame(KeyCode.F5);
            Assert.Contains("Droplet: Anatomy Textbook at (1.00, 2.00, 3.00)", f5);
            Assert.Contains("Droplet: Sour Salt Shaker at (1.00, 2.00, 3.00)", f5);
        }
    }
}
