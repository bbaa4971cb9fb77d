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
    /// Added to blasts and projectiles made during the fake death event, so later damage from them
    /// can be traced back to this item.
    /// </summary>
    public class MicrobialBulletsMarker : MonoBehaviour
    {
    }

    public class MicrobialBullets
    {
        // Copy any references you need (such as the ItemDef) to access them later

        // Standard ItemDef Variables
        public static ItemDef ItemDef;

        // Proc type used to mark our own damage chain
        public static R2API.ModdedProcType MicrobialBulletsProcType;
        // Icons
        public static string IconName = "Microbial_Bullet_Icon2";
        public static string ModelName = "MicrobialBulletsPickup";

        /// <summary>
        /// Set only around the fake OnCharacterDeath call; the Awake hooks use it to tag anything
        /// spawned by kill effects.
        /// </summary>
        private static bool isFiringFakeDeathReport = false;


        // This method will be run at the start from Initialize.cs, and is where we will set item variables and add hooks

        public static void Init(AssetBundle bundle)
        {
            // The proc type is reserved before the hooks, which read it on every hit.
            MicrobialBulletsProcType = ProcTypeAPI.ReserveProcType();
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
            ItemDef.name = "DRADATIX_MICROBIAL_BULLETS";
            ItemDef.nameToken = "DRADATIX_MICROBIAL_BULLETS_NAME";
            ItemDef.pickupToken = "DRADATIX_MICROBIAL_BULLETS_PICKUP";
            ItemDef.descriptionToken = "DRADATIX_MICROBIAL_BULLETS_DESC";
            ItemDef.loreToken = "DRADATIX_MICROBIAL_BULLETS_DESC_LORE";

            // Sets the items name and what it does (This is how we can make multi-lingual displays. These can be used in many method including the GetDisctionary.Add(Nametoken, Name))
            LanguageAPI.Add
                (
                "DRADATIX_MICROBIAL_BULLETS_NAME",
                "Microbial Bullets"
                );

            LanguageAPI.Add
                (
                "DRADATIX_MICROBIAL_BULLETS_PICKUP",
                "Chance to trigger on kill effects"
                );

            LanguageAPI.Add
                (
                "DRADATIX_MICROBIAL_BULLETS_DESC",
                "3% (+2% per stack) chance to trigger all on kill effects on hit."
                );


            //Mandatory Assests, Cannot be null or game will crash
            ItemDef._itemTierDef = Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier2Def.asset").WaitForCompletion(); // Assigns a tier to the item. Acceptable values are any class that inherits from ItemTierDef, such as Tier1Def.

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupIconSprite = bundle.LoadAsset<Sprite>(IconName); // Assigns the icon sprite. Will also be used for display on the pause screen, explosion pings, etc...

            ItemDef.canRemove = true; // Assigns the flag that determines whether an item can be removed. Acceptable values are true and false

            ItemDef.hidden = false; // Assigns the flag that determines whether an item can be seen. Acceptable values are true and false

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupModelPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mystery/PickupMystery.prefab").WaitForCompletion(); // Assigns the model prefab. It is the model used on the 3d pickup.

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
            // Hook to roll for the fake on kill event
            On.RoR2.GlobalEventManager.OnHitEnemy += GlobalEventManager_OnHitEnemy;

            // Delay Blast hook to mark our kill blast explosion
            On.RoR2.DelayBlast.Awake += DelayBlast_Awake;

            // Mark the damage of our marked explosions and projectiles with our proc type
            On.RoR2.DelayBlast.Detonate += DelayBlast_Detonate;
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
            On.RoR2.Projectile.ProjectileController.Awake += ProjectileController_Awake;

        }

        /// <summary>
        /// Mark our Delay Blast explosions
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="self"></param>
        private static void DelayBlast_Awake(On.RoR2.DelayBlast.orig_Awake orig, DelayBlast self)
        {
            orig.Invoke(self);

            if (isFiringFakeDeathReport)
            {
                // The marker is added during Awake, before Detonate, so the later check on
                // Detonate can find it.
                self.gameObject.AddComponent<MicrobialBulletsMarker>();
            }
        }

        /// <summary>
        /// Mark our projectile controller
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="self"></param>
        private static void ProjectileController_Awake(On.RoR2.Projectile.ProjectileController.orig_Awake orig, ProjectileController self)
        {
            orig.Invoke(self);

            if (isFiringFakeDeathReport)
            {
                self.gameObject.AddComponent<MicrobialBulletsMarker>();
            }
        }

        /// <summary>
        /// Apply our proc type to the DelayBlast that we set as a kill effect source
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="self"></param>
        private static void DelayBlast_Detonate(On.RoR2.DelayBlast.orig_Detonate orig, DelayBlast self)
        {
            if (self.GetComponent<MicrobialBulletsMarker>())
            {
                // The tag goes onto the blast's mask before the original Detonate so the damage it
                // deals already carries it.
                ProcTypeAPI.AddModdedProc(ref self.procChainMask, MicrobialBulletsProcType);
            }

            orig.Invoke(self);
        }

        /// <summary>
        /// Apply our proc type to damage from sources we marked
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="self"></param>
        /// <param name="damageInfo"></param>
        private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            // Clients pass straight through; tagging only happens on the server.
            if (!NetworkServer.active)
            {
                orig.Invoke(self, damageInfo);
                return;
            }
            // Check if inflictor is not null and has MicrobialBulletsMarker
            if (damageInfo.inflictor != null && damageInfo.inflictor.GetComponent<MicrobialBulletsMarker>() != null)
            {
                ProcTypeAPI.AddModdedProc(ref damageInfo.procChainMask, MicrobialBulletsProcType);
            }
            else if (damageInfo.inflictor == null)
            {
                Log.Error("inflictor was null");
            }

            // always invoke the original method
            orig.Invoke(self, damageInfo);
        }

        /// <summary>
        /// Roll the proc and fire the fake on kill event if procced
        /// </summary>
        /// <param name="orig"></param>
        /// <param name="self"></param>
        /// <param name="damageInfo"></param>
        /// <param name="victim"></param>
        private static void GlobalEventManager_OnHitEnemy(On.RoR2.GlobalEventManager.orig_OnHitEnemy orig, GlobalEventManager self, DamageInfo damageInfo, GameObject victim)
        {
            orig.Invoke(self, damageInfo, victim);

            // Hits that land while the fake death event is running are ignored, so kill effects
            // cannot trigger another fake kill.
            if (isFiringFakeDeathReport)
            {
                return;
            }
            // Check if the attackerObj is not null.
            if (!damageInfo.attacker)
                return;

            // Try to get the CharacterBody component from the attacker.
            var attacker = damageInfo.attacker.GetComponent<CharacterBody>();
            if (!attacker || !attacker.inventory)
                return;

            // Get the count of items for this specific item index.
            int itemCount = attacker.inventory.GetItemCount(ItemDef.itemIndex);
            if (itemCount <= 0)
                return;

            // Prevent further recursion
            if (ProcTypeAPI.HasModdedProc(damageInfo.procChainMask, MicrobialBulletsProcType))
                return;
            // The roll is (1 + 2 * itemCount) * procCoefficient percent: 2 items at coefficient 1
            // give 5 percent, and at 0.5 give 2.5 percent.
            if (Util.CheckRoll((1 + (2 * itemCount)) * damageInfo.procCoefficient, attacker.master))
            {
                CharacterBody component = victim.GetComponent<CharacterBody>();
                // Only a living victim gets a fake kill, so a hit that really killed it does not
                // also trigger twice.
                if (component && component.healthComponent && component.healthComponent.alive)
                {
                    // Mark the damage chain so it doesn't proc again.
                    Log.Info("Microbial Bullets proc fired!");
                    // The tag goes onto the original hit's procChainMask.
                    ProcTypeAPI.AddModdedProc(ref damageInfo.procChainMask, MicrobialBulletsProcType);
                    // Create a fake DamageReport and fire a Global.OnKill.
                    DamageReport damageReport = new DamageReport(damageInfo, component.healthComponent, damageInfo.damage, component.healthComponent.combinedHealth);
                    isFiringFakeDeathReport = true;
                    try
                    {
                        // Calling OnCharacterDeath directly runs every on-kill hook, AnatomyTextbook's
                        // Knowledge grant included, against a victim that is still alive.
                        GlobalEventManager.instance.OnCharacterDeath(damageReport);
                    }
                    finally
                    {
                        // Cleared even when a hook throws, so later procs still fire.
                        isFiringFakeDeathReport = false;
                    }
                }
            }
        }

        // The Update() method is run on every frame of the game.
        public static void Update()
        {
            // This if statement checks if the player has currently pressed F3.
            // If the player didn't, the if statement returns and nothing later is ran.
            // KeyCode is a really helpful class from Unity that allows you to check for pressed keys. 
            // You can find a list of keycodes online or in the Unity documentation.
            // Remember, KeyCodes for usable for keyboards only!
            if (Input.GetKeyDown(KeyCode.F3))
            {
                // This gets the player body's position. 
                // We use [0] to get the first player's body.
                Transform transform = PlayerCharacterMasterController.instances[0].master.GetBodyObject().transform;

                //This writes to the log. This can be found in (Steam File Location)\Risk of Rain 2\BepInEx\LogOutput.log
                //Useful to track issues.
                Log.Info($"Player pressed F3. Spawning our Microbial Bullets at coordinates {transform.position}");
                // Drops the pickup in front of the first player with a forward speed of 20; this
                // throws if no player body exists.
                PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(ItemDef.itemIndex), transform.position, transform.forward * 20f);
            }
        }
    }
}
