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
    public class AnatomyTextbookMarker : MonoBehaviour
    {
    }

    public class AnatomyTextbook
    {
        // Copy any references you need (such as the ItemDef) to access them later

        // Standard ItemDef Variables
        public static ItemDef ItemDef;

        // Buff of Knowledge's Def
        public static BuffDef KnowledgeBuff;

        // Icons
        public static string IconName = "Placeholder_Icon";

        // This method will be run at the start from Initialize.cs, and is where we will set item variables and add hooks

        public static void Init(AssetBundle bundle)
        {
            if (!bundle)
            {
                Log.Error("AssetBundle failed to load!");
            }
            // Create our Item
            CreateItem(bundle);

            // The buff is made after the item and before the hooks, so KnowledgeBuff is set before
            // any stat or death hook can read it.
            CreateBuff(bundle);

            // Create our Hooks
            AddHooks();
        }

        // This method will be run when creating our item. This is where we add all our item information and where we set our item with the base game content, making it an actual viable item in game.

        private static void CreateItem(AssetBundle bundle)
        {
            // Create a new Item and set all necessary variables like Name, Tier, etc.
            ItemDef = ScriptableObject.CreateInstance<ItemDef>();
            ItemDef.name = "DRADATIX_ANATOMY_TEXTBOOK";
            ItemDef.nameToken = "DRADATIX_ANATOMY_TEXTBOOK_NAME";
            ItemDef.pickupToken = "DRADATIX_ANATOMY_TEXTBOOK_PICKUP";
            ItemDef.descriptionToken = "DRADATIX_ANATOMY_TEXTBOOK_DESC";
            ItemDef.loreToken = "DRADATIX_ANATOMY_TEXTBOOK_DESC_LORE";

            // Sets the items name and what it does (This is how we can make multi-lingual displays. These can be used in many method including the GetDisctionary.Add(Nametoken, Name))
            LanguageAPI.Add
                (
                "DRADATIX_ANATOMY_TEXTBOOK_NAME",
                "Anatomy Textbook"
                );

            LanguageAPI.Add
                (
                "DRADATIX_ANATOMY_TEXTBOOK_PICKUP",
                "Killing an enemy grants increased crit chance and damage"
                );

            LanguageAPI.Add
                (
                "DRADATIX_ANATOMY_TEXTBOOK_DESC",
                "Killing an enemy grants a stack of Knowledge for 10 seconds. Gain 10% (+10% per stack) critical strike chance and damage per stack"
                );

            //Mandatory Assests, Cannot be null or game will crash
            ItemDef._itemTierDef = Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier1Def.asset").WaitForCompletion(); // Assigns a tier to the item. Acceptable values are any class that inherits from ItemTierDef, such as Tier1Def.

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupIconSprite = bundle.LoadAsset<Sprite>(IconName); // Assigns the icon sprite. Will also be used for display on the pause screen, explosion pings, etc...

            //Mandatory Assests, Cannot Be Null or Game will crash
            ItemDef.pickupModelPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mystery/PickupMystery.prefab").WaitForCompletion(); // Assigns the model prefab. It is the model used on the 3d pickup.

            ItemDef.canRemove = true; // Assigns the flag that determines whether an item can be removed. Acceptable values are true and false

            ItemDef.hidden = false; // Assigns the flag that determines whether an item can be seen. Acceptable values are true and false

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
            // Hook to grant Knowledge on kill
            On.RoR2.GlobalEventManager.OnCharacterDeath += GlobalEventManager_OnCharacterDeath;
            // Both hooks are static and added once; running Init twice would stack them and double
            // the buffs and bonuses.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStats;
        }

        // Adds crit chance and crit damage for each stack of Knowledge the holder has.
        private static void RecalculateStats(CharacterBody body, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (body.inventory)
            {
                int count = body.inventory.GetItemCount(ItemDef.itemIndex);
                // HasBuff is checked along with count, so holding the item grants nothing until a
                // kill has given at least one stack.
                if (count > 0 && body.HasBuff(KnowledgeBuff))
                {
                    // Crit chance scales with both item count and buff stacks: 2 items and 3
                    // Knowledge stacks give 10 * 2 * 3 = 60 percent.
                    args.critAdd += 10 * count * body.GetBuffCount(KnowledgeBuff);
                    // Crit damage uses the same product at 0.1 each: 2 items and 3 stacks add 0.6
                    // to the crit damage multiplier.
                    args.critDamageMultAdd += 0.1f * count * body.GetBuffCount(KnowledgeBuff);
                }
            }
        }

        private static void GlobalEventManager_OnCharacterDeath(On.RoR2.GlobalEventManager.orig_OnCharacterDeath orig, GlobalEventManager self, DamageReport damageReport)
        {
            // The original death handling runs first so the game's own kill effects finish before
            // Knowledge is granted.
            orig.Invoke(self, damageReport);

            if (damageReport.attacker && damageReport.victim)
            {
                CharacterBody attackerBody = damageReport.attacker.GetComponent<CharacterBody>();
                CharacterBody victimBody = damageReport.victim.GetComponent<CharacterBody>();

                // Only a victim with a CharacterBody counts, so killing a body-less object grants
                // nothing.
                if (attackerBody && attackerBody.inventory && victimBody)
                {
                    var itemCount = attackerBody.inventory.GetItemCount(ItemDef.itemIndex);
                    if (itemCount > 0)
                    {
                        // Each kill adds one stack with its own 10 second timer; the item count
                        // scales the bonus, not the stacks gained.
                        attackerBody.AddTimedBuff(KnowledgeBuff, 10f);
                    }
                }
            }
        }

        // The Update() method is run on every frame of the game.
        public static void Update()
        {
            // This if statement checks if the player has currently pressed F5.
            // If the player didn't, the if statement returns and nothing later is ran.
            // KeyCode is a really helpful class from Unity that allows you to check for pressed keys. 
            // You can find a list of keycodes online or in the Unity documentation.
            // Remember, KeyCodes for usable for keyboards only!
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // This gets the player body's position. 
                // We use [0] to get the first player's body; nothing drops without one.
                if (PlayerCharacterMasterController.instances.Count == 0 || !PlayerCharacterMasterController.instances[0].master.GetBodyObject()) return;
                Transform transform = PlayerCharacterMasterController.instances[0].master.GetBodyObject().transform;

                //This writes to the log. This can be found in (Steam File Location)\Risk of Rain 2\BepInEx\LogOutput.log
                //Useful to track issues.
                Log.Info($"Player pressed F5. Spawning our AnatomyTextbook at coordinates {transform.position}");
                // Drops the pickup in front of the first player with a forward speed of 20.
                PickupDropletController.CreatePickupDroplet(PickupCatalog.FindPickupIndex(ItemDef.itemIndex), transform.position, transform.forward * 20f);
            }
        }

        private static void CreateBuff(AssetBundle bundle)
        {
            KnowledgeBuff = ScriptableObject.CreateInstance<BuffDef>();
            KnowledgeBuff.name = "DRADATIX_KNOWLEDGE";

            LanguageAPI.Add
                (
                "DRADATIX_KNOWLEDGE",
                "Knowledge"
                );


            //Sets if the buff is stackable
            KnowledgeBuff.canStack = true;

            //Sets if the buff id is a debuff
            KnowledgeBuff.isDebuff = false;
            KnowledgeBuff.isCooldown = false;
            // The buff shares the item's icon name, so both come from the same sprite in the
            // bundle.
            KnowledgeBuff.iconSprite = bundle.LoadAsset<Sprite>(IconName);

            // The buff has to be registered with the content system or AddTimedBuff would receive
            // an unregistered def.
            ContentAddition.AddBuffDef(KnowledgeBuff);
        }

    }
}
