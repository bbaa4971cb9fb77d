using R2API;
using UnityEngine.AddressableAssets;

using UnityEngine;
using RoR2;
using System;
using UnityEngine.Networking;

namespace RalleVio.Items
{
    /// <summary>
    /// This class holds no code.
    /// </summary>
    public class SourSaltShakerMarker : MonoBehaviour
    {

    }

    /// <summary>
    /// Base item: it raises crit chance, salts enemies on a crit, and lets salted enemies take
    /// bonus damage on every hit.
    /// </summary>
    public class SourSaltShaker
    {

        public static ItemDef ItemDef;
        public static string IconName = "Salt-Shaker-Status-Image";
        public static BuffDef SaltBuff;

        public static void Init(AssetBundle bundle)
        {
            //check for bundle failing to load
            if (!bundle)
            {
                Log.Error("AssetBundle failed to load!");
            }

            // The item and the buff are built before the hooks are added, because the hooks read
            // ItemDef and SaltBuff.
            CreateItem(bundle);
            CreateBuff(bundle);
            AddHooks();
        }

        private static void CreateItem(AssetBundle bundle)
        {
            // Instantiate an instance of ItemDef, the base class for items
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();

            // This is the item's unique identifier, used by the game to recognize the item in various situations like logbook entries
            // I like to use all caps, with underscore in place of spaces, like this: DRADATIX_SOUR_SALT_SHAKER
            ItemDef.name = "DRADATIX_SOUR_SALT_SHAKER";

            // Token entries are unnecessary if you'll specify a name directly (like ItemDef.name above), but I'm doing it here for completeness
            ItemDef.nameToken = "DRADATIX_SOUR_SALT_SHAKER_NAME";
            ItemDef.pickupToken = "DRADATIX_SOUR_SALT_SHAKER_PICKUP";
            ItemDef.descriptionToken = "DRADATIX_SOUR_SALT_SHAKER_DESC";
            ItemDef.loreToken = "DRADATIX_SOUR_SALT_SHAKER_DESC_LORE";

            // ItemTier assets are RoR2 objects which specify the buying and recycling value for items of a tier, you can use vanilla item tiers by using assets like these:
            // RoR2/Base/Common/Tier1Def.asset
            // RoR2/Base/Common/Tier2Def.asset
            // RoR2/Base/Common/Tier3Def.asset
            // RoR2/Base/Common/BossTierDef.asset
            // RoR2/Base/Common/LunarTierDef.asset


            R2API.LanguageAPI.Add("DRADATIX_SOUR_SALT_SHAKER_NAME", "Sour Salt Shaker");
            R2API.LanguageAPI.Add("DRADATIX_SOUR_SALT_SHAKER_PICKUP", "Enemies that have been crit take damage on hit");

            R2API.LanguageAPI.Add("DRADATIX_SOUR_SALT_SHAKER_DESC", "On crit enemies take 10% Base Damage on hit for the next 3 (+3 per stack) seconds");
            // The tier asset loads synchronously, so this blocks until Addressables returns it.
            ItemDef._itemTierDef = Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier2Def.asset").WaitForCompletion();

            // Pickup icon sprite, leave blank to have a red "?" appear, below is an example of how you would load this from your own AssetBundle
            ItemDef.pickupIconSprite = bundle.LoadAsset<Sprite>(IconName);

            // Pickup model prefab, leave blank to have a red "?" appear, this can be basically anything, below is an example of how you would load this from your own AssetBundle
            // Below is an example of how to get an existing pickup model prefab 
            ItemDef.pickupModelPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mystery/PickupMystery.prefab").WaitForCompletion();

            // Whether or not a player can normally pick this up, used by Deep Void Signal, however, if this is false it will do weird particle effects, for a more detailed explanation of non-removable items refer to the Potential Seed item code.
            ItemDef.canRemove = true;

            // Whether or not this item should NOT be normally obtainable, for example, the trophy hunters tricorn has this set to true, and the boss item tier has it as false.
            ItemDef.hidden = false;

            // Consult the R2API Item Display Guide for more information on how to implement this: https://github.com/risk-of-thunder/R2Wiki/wiki/Item-Display-Placement-Helper-Guide

            R2API.ItemDisplayRuleDict displayRules = new R2API.ItemDisplayRuleDict(null);

            // Then finally add it to R2API
            R2API.ItemAPI.Add(new R2API.CustomItem(ItemDef, displayRules));

            // But now we have defined an item, but it doesn't do anything yet. So we'll need to define that behavior next.
        }

        private static void AddHooks()
        {
            On.RoR2.GlobalEventManager.OnHitEnemy += GlobalEventManager_OnHitEnemy;
            R2API.RecalculateStatsAPI.GetStatCoefficients += RecalculateStats;
        }




        /// <summary>
        /// Salt damage is applied first and fresh salt second, so a crit that applies the first
        /// stack adds no damage on that same hit.
        /// </summary>
        private static void GlobalEventManager_OnHitEnemy(On.RoR2.GlobalEventManager.orig_OnHitEnemy orig, GlobalEventManager self, DamageInfo damageInfo, GameObject victim)
        {
            
            // The original is called first, so vanilla on-hit effects always run.
            orig(self, damageInfo, victim);
            //exit if no body or no health component as they are invalid
            var victimBody = victim.GetComponent<CharacterBody>();
            if (!victimBody || !victimBody.healthComponent) return;

            //if victim has the saltbuff then:
            if (victimBody.HasBuff(SaltBuff))
            {
                // Proc coefficient 0 hits are skipped, and because the salt damage uses 0 itself
                // it can never trigger more salt damage.
                if (damageInfo.procCoefficient != 0f && damageInfo.attacker && damageInfo.attacker.GetComponent<CharacterBody>())
                {
                    
                    var stackCount = victimBody.GetBuffCount(SaltBuff);
                    // Damage is 10% of the attacker's damage per stack, e.g. 4 stacks and 20
                    // damage give 8.
                    DamageInfo saltDamageInfo = new DamageInfo
                    {
                        attacker = damageInfo.attacker,
                        inflictor = damageInfo.attacker,
                        damage = stackCount * damageInfo.attacker.GetComponent<CharacterBody>().damage * 0.1f,
                        position = victimBody.corePosition,
                        procCoefficient = 0.0f,
                        damageColorIndex = DamageColorIndex.Bleed,
                        procChainMask = default(ProcChainMask),
                        damageType = DamageType.Generic,
                    };
                    // This runs regardless of whether the attacker holds the item, so salt already
                    // applied keeps working.
                    victimBody.healthComponent.TakeDamage(saltDamageInfo);
                }
            }


            if (!damageInfo.attacker) return; //if there is no attacker then exit
       
            var attackerBody = damageInfo.attacker.GetComponent<CharacterBody>(); // get body of attacker
            if (!attackerBody || !attackerBody.inventory) return; //if no attackerBody or attackerBody does not have inventory then return 

            int ItemCount = attackerBody.inventory.GetItemCount(ItemDef.itemIndex); // get itemCount from the attacker
            if (ItemCount <= 0) return; // if itemCount less than or equal to 0 then exit out of method
            if (!damageInfo.crit) return;
            if (damageInfo.procCoefficient == 0f) return;
            Log.Info("Sour Salt Shaker applied!");
            // Each application adds one stack timed at 3 seconds per item, scaled by proc, e.g. 2
            // items at proc 0.5 give 3 seconds.
            victimBody.AddTimedBuff(SaltBuff, ItemCount * 3 * damageInfo.procCoefficient);
        }

        private static void RecalculateStats(CharacterBody body, R2API.RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.inventory)
            {
                int ItemCount = body.inventory.GetItemCount(ItemDef.itemIndex);
                if (ItemCount > 0)
                {
                    // Gives a flat +5 crit no matter how many copies are held.
                    args.critAdd += 5f;
                }
            }
        }

        // For player to drop the item
        public static void Update()
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // Nothing drops without a first player whose body currently exists.
                if (PlayerCharacterMasterController.instances.Count == 0 || !PlayerCharacterMasterController.instances[0].master.GetBodyObject()) return;
                var player = PlayerCharacterMasterController.instances[0].master.GetBodyObject().transform;
                Log.Info(string.Format("Player pressed F5. Spawning our SourSaltShaker at coordinates {0}", player.position));
                PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(ItemDef.itemIndex), player.position, player.forward * 20f);
            }
        }

        private static void CreateBuff(AssetBundle bundle)
        {
            SaltBuff = ScriptableObject.CreateInstance<BuffDef>();
            SaltBuff.name = "DRADATIX_SALT";
            R2API.LanguageAPI.Add(SaltBuff.name, "Salt");
            SaltBuff.canStack = true;
            SaltBuff.isDebuff = true;
            SaltBuff.isCooldown = false; 
            // The buff reuses the item icon, so this needs a bundle that has loaded.
            SaltBuff.iconSprite = bundle.LoadAsset<Sprite>(IconName);
            R2API.ContentAddition.AddBuffDef(SaltBuff);
        }
    }
}
