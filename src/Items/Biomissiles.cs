using ItemQualities.Utilities.Extensions;
using KinematicCharacterController;
using MonoMod.Cil;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace RalleVio.Items
{
    /// <summary>
    /// An empty marker type; nothing in this file adds or checks it.
    /// </summary>
    public class BiomissilesMarker : MonoBehaviour
    {
    }

    public class Biomissiles
    {
        // Copy any references you need (such as the ItemDef) to access them later

        // Standard ItemDef Variables
        public static ItemDef ItemDef;

        // Proc type used to mark our own damage chain
        public static R2API.ModdedProcType BiomissilesProcType;
        // Icons
        public static string IconName = "Biomissile_Icon";

        // Flag to prevent recursion when firing our own missiles
        private static bool isFiringBiomissile = false;

        // Proc Coeffecient
        private static double procCoeffecient = 0.5;

        // Projectile
        private static GameObject missilePrefab;

        // This method will be run at the start from Initialize.cs, and is where we will set item variables and add hooks

        public static void Init(AssetBundle bundle)
        {
            // The proc type is reserved before anything else so the hit handler always has a valid
            // tag to read.
            BiomissilesProcType = ProcTypeAPI.ReserveProcType();
            if (!bundle)
            {
                Log.Error("AssetBundle failed to load!");
            }
            // Create our Item
            CreateItem(bundle);

            // Create our Hooks
            AddHooks();
        }

        // This method will be run when creating our item. This is where we add all our item information and where we set our item with the base game content, making it an actual viable item in game.

        private static void CreateItem(AssetBundle bundle)
        {
            // Create a new Item and set all necessary variables like Name, Tier, etc.
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();
            ItemDef.name = "DRADATIX_BIOMISSILES";
            ItemDef.nameToken = "DRADATIX_BIOMISSILES_NAME";
            ItemDef.pickupToken = "DRADATIX_BIOMISSILES_PICKUP";
            ItemDef.descriptionToken = "DRADATIX_BIOMISSILES_DESC";
            ItemDef.loreToken = "DRADATIX_BIOMISSILES_DESC_LORE";

            // Sets the items name and what it does (This is how we can make multi-lingual displays. These can be used in many method including the GetDisctionary.Add(Nametoken, Name))
            LanguageAPI.Add
                (
                "DRADATIX_BIOMISSILES_NAME",
                "Biomissiles"
                );

            LanguageAPI.Add
                (
                "DRADATIX_BIOMISSILES_PICKUP",
                "Fire missiles on crit"
                );

            LanguageAPI.Add
                (
                "DRADATIX_BIOMISSILES_DESC",
                "On crit fire 2 (+1 per stack) missiles that deal 30% Total Damage each with a Proc Coeffecient of 0.5"
                );

            //Mandatory Assests, Cannot be null or game will crash
            ItemDef._itemTierDef = Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier3Def.asset").WaitForCompletion(); // Assigns a tier to the item. Acceptable values are any class that inherits from ItemTierDef, such as Tier1Def.

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupIconSprite = bundle.LoadAsset<Sprite>(IconName); // Assigns the icon sprite. Will also be used for display on the pause screen, explosion pings, etc...

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupModelPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mystery/PickupMystery.prefab").WaitForCompletion(); // Assigns the model prefab. It is the model used on the 3d pickup.

            ItemDef.canRemove = true; // Assigns the flag that determines whether an item can be removed. Acceptable values are true and false

            ItemDef.hidden = false; // Assigns the flag that determines whether an item can be seen. Acceptable values are true and false

            // Load the missile projectile prefab
            missilePrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/MissileProjectile.prefab").WaitForCompletion();
            // Losing the prefab is logged but does not stop loading; the hit handler checks it
            // again before firing.
            if (!missilePrefab)
            {
                Log.Error("Biomissiles: missile prefab failed to load!");
            }
            else
            {
                Log.Info("Biomissiles: missile prefab loaded successfully!");
            }

            // Create a new ItemDisplayRuleDict named rules. This dictionary's keys are a list of all survivors, and the values are an array of all the ItemDisplayRules the survivor has.
            // Item Display Rules control how items appear on survivor's bodies, and how they are scaled

            //We leave this null as we aren't adding any custom display rules
            var rules = new ItemDisplayRuleDict(null);

            // Finally, actually create our CustomItem. This constructor combines the ItemDef and ItemDisplayRuleDict variables we assigned above.
            // This method returns a CustomItem, which can then be used in Item Displays, and with ItemAPI.Add(CustomItem).
            ItemAPI.Add(new CustomItem(ItemDef, rules));
        }

        /// <summary>
        /// Here is where all of our hooks go
        /// </summary>
        private static void AddHooks()
        {
            On.RoR2.GlobalEventManager.OnHitEnemy += GlobalEventManager_OnHitEnemy;
            // Projectile Awake runs inside FireProjectile, while isFiringBiomissile is still set,
            // which is how the proc coefficient reaches only these missiles.
            On.RoR2.Projectile.ProjectileController.Awake += ProjectileController_Awake;
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStats;
        }

        // Sets the proc coefficient of the missiles we are firing.
        private static void ProjectileController_Awake(On.RoR2.Projectile.ProjectileController.orig_Awake orig, ProjectileController self)
        {
            // The coefficient is written after the original Awake so the prefab's own setup does
            // not overwrite it.
            orig.Invoke(self);

            if (isFiringBiomissile)
            {
                // procCoeffecient is a shared static, so it holds whatever the latest Biomissiles
                // hit computed, from any attacker.
                self.procCoefficient = (float)procCoeffecient;
            }
        }

        private static void GlobalEventManager_OnHitEnemy(On.RoR2.GlobalEventManager.orig_OnHitEnemy orig, GlobalEventManager self, DamageInfo damageInfo, GameObject victim)
        {
            // Call the original method first to ensure normal hit behavior
            orig.Invoke(self, damageInfo, victim);

            // Validate the attacker
            if (!damageInfo.attacker)
                return;

            var attacker = damageInfo.attacker.GetComponent<CharacterBody>();
            if (!attacker || !attacker.inventory)
                return;

            int itemCount = attacker.inventory.GetItemCount(ItemDef.itemIndex);
            if (itemCount <= 0)
                return;

            // Quality counts are read before the recursion and crit checks, so procCoeffecient
            // changes on every hit from a holder, even on hits that fire nothing.
            var itemCountsEffective = attacker.inventory.GetItemCountsEffective(QualityBiomissiles.BiomissilesItemGroup);
            // With no quality stacks this stays 0.5; one Rare and one Epic give 0.5 + 0.2 + 0.4 =
            // 1.1.
            procCoeffecient = 0.5 + (itemCountsEffective.UncommonCount * 0.1) + (itemCountsEffective.RareCount * 0.2) + (itemCountsEffective.EpicCount * 0.4) + (itemCountsEffective.LegendaryCount * 0.8);

            // Prevent recursion from missiles and secondary effects
            if (ProcTypeAPI.HasModdedProc(damageInfo.procChainMask, BiomissilesProcType))
                return;

            // Only trigger on crit hits; Biomissile's upside is criticals
            if (!damageInfo.crit)
                return;

            // Skip if proc coefficient is zero
            if (damageInfo.procCoefficient == 0)
                return;

            // Validate victim
            var victimBody = victim.GetComponent<CharacterBody>();
            // Victims without a body or health component get no missiles, because the spawn point
            // needs corePosition.
            if (!victimBody || !victimBody.healthComponent)
                return;

            // Skip if projectile prefab not loaded
            if (!missilePrefab)
            {
                Log.Error("Biomissiles: missile prefab is null, cannot fire!");
                return;
            }

            Log.Info("Biomissiles proc fired!");

            // Mark this damage chain so future hits don't trigger this effect again
            // The tag goes onto the original hit's procChainMask, which the missiles then inherit.
            ProcTypeAPI.AddModdedProc(ref damageInfo.procChainMask, BiomissilesProcType);

            // Calculate missile count: 1 base missile, and 1 extra per stack
            int missileCount = 1 + itemCount; // 1 Biomissile at first, +1 per stack

            // Calculate a spawn position above the victim's head
            // For large enemies (bosses, etc.) use the hurt box radius, for others fall back to a fixed 1 unit
            var hurtBoxCollider = victimBody.mainHurtBox?.collider;
            // Without a hurt box collider the offset stays 0 and the missiles spawn 1 unit above
            // corePosition.
            float headOffset = 0f;
            if (hurtBoxCollider != null)
            {
                Bounds bounds = hurtBoxCollider.bounds;
                // Take the horizontal extent (max of x and z) as a reference radius
                headOffset = Mathf.Max(bounds.extents.x, bounds.extents.z);
            }
            // corePosition is roughly the enemy's mid-chest, move it up by headOffset
            Vector3 spawnPosition = victimBody.corePosition + Vector3.up * ((1.5f * headOffset) + 1f);

            // The flag must wrap the whole firing loop so that every missile's Awake sees it; an
            // exception in the loop would leave it set.
            isFiringBiomissile = true;

            // Spawn all the missiles, offset slightly so they don't stack
            for (int i = 0; i < missileCount; i++)
            {
                // Add random spread to prevent colliding with each other
                Vector3 spreadDir = Util.ApplySpread(Vector3.up, 0f, 20f, 1f, 1f, 0f, 0f);

                // Each missile deals 30 percent of the triggering hit's damage, stays crit, and
                // carries the tagged proc chain so its own hits cannot fire more missiles.
                FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
                {
                    projectilePrefab = missilePrefab,
                    position = spawnPosition,
                    rotation = Util.QuaternionSafeLookRotation(spreadDir),
                    owner = attacker.gameObject,
                    damage = damageInfo.damage * 0.3f,
                    force = 0f,
                    crit = damageInfo.crit,
                    damageColorIndex = DamageColorIndex.Bleed,
                    procChainMask = damageInfo.procChainMask,
                };
                // One missile is fired per loop pass, for 1 + itemCount in all, so 2 items fire 3
                // missiles.
                ProjectileManager.instance.FireProjectile(fireProjectileInfo);
            }

            isFiringBiomissile = false;
        }

        // Holding the item adds 5% crit chance.
        private static void RecalculateStats(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.inventory)
            {
                int count = body.inventory.GetItemCount(ItemDef.itemIndex);
                if (count > 0)
                {
                    // The bonus is a flat 5 percent no matter how many are held.
                    args.critAdd += 5;
                }
            }
        }

        // The Update() method is run on every frame of the game.
        public static void Update()
        {
            // This if statement checks if the player has currently pressed F4.
            // If the player didn't, the if statement returns and nothing later is ran.
            // KeyCode is a really helpful class from Unity that allows you to check for pressed keys. 
            // You can find a list of keycodes online or in the Unity documentation.
            // Remember, KeyCodes for usable for keyboards only!
            if (Input.GetKeyDown(KeyCode.F4))
            {
                // This gets the player body's position. 
                // We use [0] to get the first player's body.
                Transform transform = PlayerCharacterMasterController.instances[0].master.GetBodyObject().transform;

                //This writes to the log. This can be found in (Steam File Location)\Risk of Rain 2\BepInEx\LogOutput.log
                //Useful to track issues.
                Log.Info($"Player pressed F4. Spawning our Biomissiles at coordinates {transform.position}");
                // Drops the pickup in front of the first player with a forward speed of 20; this
                // throws if no player body exists.
                PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(ItemDef.itemIndex), transform.position, transform.forward * 20f);
            }
        }
    }
}
