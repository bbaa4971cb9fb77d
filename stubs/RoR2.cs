// Stand-in for the game (RoR2, RoR2.Projectile): its catalogs and language, masters, bodies with
// their inventories, stats and timed buffs, health and damage, hits and kills, blasts, projectiles
// and pickup droplets, with only the members that src/ and the host's part call. The game's own
// bodies of the hooked methods run innermost in their hook chains (see Hooks.cs). It draws
// nothing: a projectile and a droplet are shown as one printed line each.
using System;
using System.Collections.Generic;
using System.Linq;
using ItemQualities;
using R2API;
using RoR2.Projectile;
using UnityEngine;

namespace RoR2
{
    public enum ItemIndex
    {
        None = -1,
    }

    public enum BuffIndex
    {
        None = -1,
    }

    public enum ItemTier
    {
        Tier1,
        Tier2,
        Tier3,
        NoTier,
    }

    public enum DamageColorIndex
    {
        Default,
        Bleed,
    }

    public enum DamageType
    {
        Generic,
    }

    public class ItemTierDef : ScriptableObject
    {
        public ItemTier tier;
    }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public string nameToken;
        public string pickupToken;
        public string descriptionToken;
        public string loreToken;
        public ItemTierDef _itemTierDef;
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public bool canRemove;
        public bool hidden;

        /// <summary>
        /// With no tier def this gives NoTier, unlike the game, which then falls back to the item's
        /// deprecated tier field.
        /// </summary>
        public ItemTier tier => _itemTierDef ? _itemTierDef.tier : ItemTier.NoTier;
    }

    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public bool canStack;
        public bool isDebuff;
        public bool isCooldown;
        public Sprite iconSprite;
    }

    public static class ItemCatalog
    {
        public static readonly List<ItemDef> allItemDefs = new List<ItemDef>();

        internal static void Register(ItemDef itemDef)
        {
            itemDef.itemIndex = (ItemIndex)allItemDefs.Count;
            allItemDefs.Add(itemDef);
        }
    }

    public static class BuffCatalog
    {
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();

        internal static void Register(BuffDef buffDef)
        {
            buffDef.buffIndex = (BuffIndex)buffDefs.Count;
            buffDefs.Add(buffDef);
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex) =>
            buffIndex >= 0 && (int)buffIndex < buffDefs.Count ? buffDefs[(int)buffIndex] : null;
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // Tokens whose text has a {0} that stands for another token's text.
        internal static readonly Dictionary<string, string> formatTokens = new Dictionary<string, string>();

        public static string GetString(string token)
        {
            if (!strings.TryGetValue(token, out string text))
            {
                return token;
            }
            return formatTokens.TryGetValue(token, out string inner) ? string.Format(text, GetString(inner)) : text;
        }
    }

    public class Inventory : MonoBehaviour
    {
        private readonly Dictionary<ItemIndex, int> itemStacks = new Dictionary<ItemIndex, int>();

        public event Action onInventoryChanged;

        public void GiveItem(ItemIndex itemIndex, int count = 1)
        {
            itemStacks[itemIndex] = OwnCount(itemIndex) + count;
            onInventoryChanged?.Invoke();
        }

        // As the quality mod makes it, a held tier item also counts toward its base item.
        public int GetItemCount(ItemIndex itemIndex) =>
            OwnCount(itemIndex) + ItemQualityGroup.all.Where(g => g.baseItem.itemIndex == itemIndex).Sum(g => g.tierItems.Sum(t => OwnCount(t.itemIndex)));

        private int OwnCount(ItemIndex itemIndex) => itemStacks.TryGetValue(itemIndex, out int count) ? count : 0;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public Inventory inventory;
        private GameObject bodyInstanceObject;

        private void Awake() => inventory = gameObject.AddComponent<Inventory>();

        public GameObject GetBodyObject() => bodyInstanceObject;

        public CharacterBody SpawnBody(Vector3 position)
        {
            bodyInstanceObject = new GameObject(gameObject.name + "Body");
            bodyInstanceObject.transform.position = position;
            CharacterBody body = bodyInstanceObject.AddComponent<CharacterBody>();
            body.master = this;
            bodyInstanceObject.AddComponent<HealthComponent>();
            inventory.onInventoryChanged += body.RecalculateStats;
            body.RecalculateStats();
            return body;
        }
    }

    public class PlayerCharacterMasterController : MonoBehaviour
    {
        public static readonly List<PlayerCharacterMasterController> instances = new List<PlayerCharacterMasterController>();

        public CharacterMaster master;

        private void Awake()
        {
            master = GetComponent<CharacterMaster>();
            instances.Add(this);
        }
    }

    public struct TimedBuff
    {
        public BuffIndex buffIndex;
        public float timer;
    }

    public class HurtBox : MonoBehaviour
    {
        public Collider collider;
    }

    public class CharacterBody : MonoBehaviour
    {
        public CharacterMaster master;
        public HealthComponent healthComponent;
        public HurtBox mainHurtBox;
        public float levelMaxHealth = 100f;
        public float damage = 12f;
        private const float baseCrit = 1f;
        public List<TimedBuff> timedBuffs = new List<TimedBuff>();

        public Inventory inventory => master ? master.inventory : null;
        public Vector3 corePosition => transform.position;
        public float crit { get; private set; }
        public float critMultiplier { get; private set; } = 2f;

        // Each call adds one stack with its own timer.
        public void AddTimedBuff(BuffDef buffDef, float duration)
        {
            // canStack is not checked, so a buff that cannot stack still gains a stack, unlike the
            // game, which refreshes the timer of its single stack; and no timer here ever counts
            // down, so stacks never expire.
            timedBuffs.Add(new TimedBuff { buffIndex = buffDef.buffIndex, timer = duration });
            RecalculateStats();
        }

        public int GetBuffCount(BuffDef buffDef) => timedBuffs.Count(b => b.buffIndex == buffDef.buffIndex);

        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;

        public void RecalculateStats()
        {
            // Only crit and the crit multiplier are recalculated here, from a base crit of 1 and a
            // multiplier of 2 plus the hooks' additions, while the game's RecalculateStats derives
            // health, damage, speed and the rest as well.
            RecalculateStatsAPI.StatHookEventArgs args = RecalculateStatsAPI.GetStatCoefficientsOf(this);
            crit = baseCrit + args.critAdd;
            critMultiplier = 2f + args.critDamageMultAdd;
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public CharacterBody body;
        public float health;
        public float fullHealth;

        public bool alive => health > 0f;
        public float combinedHealth => health;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            if (body)
            {
                body.healthComponent = this;
                health = fullHealth = body.levelMaxHealth;
            }
        }

        public void TakeDamage(DamageInfo damageInfo) =>
            On.RoR2.HealthComponent.TakeDamageChain((self, info) => self.ApplyDamage(info))(this, damageInfo);

        private void ApplyDamage(DamageInfo damageInfo)
        {
            if (!alive)
            {
                return;
            }
            CharacterBody attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            // No armor, shield or barrier reduces or absorbs the damage, and combinedHealth is
            // health alone, unlike the game.
            float damage = damageInfo.crit ? damageInfo.damage * (attackerBody ? attackerBody.critMultiplier : 2f) : damageInfo.damage;
            float healthBefore = combinedHealth;
            health -= damage;
            if (!alive)
            {
                GlobalEventManager.instance.OnCharacterDeath(new DamageReport(damageInfo, this, damage, healthBefore));
            }
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            // The proc chain mask and nonRegen are ignored and no healing bonus scales the amount,
            // unlike the game's Heal.
            float healthBefore = health;
            health = Math.Min(health + amount, fullHealth);
            return health - healthBefore;
        }
    }

    public struct ProcChainMask
    {
        // The modded proc types that R2API's ProcTypeAPI sets on this mask, one bit each.
        internal ulong moddedMask;
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public GameObject inflictor;
        public float damage;
        public bool crit;
        public float procCoefficient = 1f;
        public Vector3 position;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public DamageType damageType;
    }

    public class DamageReport
    {
        public GameObject attacker;
        public HealthComponent victim;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt, float combinedHealthBeforeDamage)
        {
            // damageDealt and combinedHealthBeforeDamage are dropped, while the game's report
            // keeps them and more about the hit.
            attacker = damageInfo.attacker;
            this.victim = victim;
        }
    }

    public class GlobalEventManager : MonoBehaviour
    {
        public static readonly GlobalEventManager instance = new GameObject("GlobalEventManager").AddComponent<GlobalEventManager>();

        // The stand-in has no vanilla items, so the game's own bodies of these do nothing.
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) =>
            On.RoR2.GlobalEventManager.OnHitEnemyChain((self, info, v) => { })(this, damageInfo, victim);

        public void OnCharacterDeath(DamageReport damageReport) =>
            On.RoR2.GlobalEventManager.OnCharacterDeathChain((self, report) => { })(this, damageReport);
    }

    public class DelayBlast : MonoBehaviour
    {
        public ProcChainMask procChainMask;

        private void Awake() => On.RoR2.DelayBlast.AwakeChain(self => { })(this);

        /// <summary>
        /// The game's own Detonate sets off a blast around the object; here the innermost body does
        /// nothing, so only the hooks act.
        /// </summary>
        public void Detonate() => On.RoR2.DelayBlast.DetonateChain(self => { })(this);
    }

    public static class Util
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// effectOriginMaster is ignored, so the master's luck never adds or removes rerolls as it
        /// does in the game.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster) =>
            percentChance > 0f && random.NextDouble() * 100.0 < percentChance;

        // Turns the aim by a random spread between minSpread and maxSpread degrees, in a random
        // direction around it, plus the bonus yaw and pitch.
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            double spread = (minSpread + random.NextDouble() * (maxSpread - minSpread)) * Math.PI / 180.0;
            double around = random.NextDouble() * 2.0 * Math.PI;
            double yaw = spread * Math.Cos(around) * spreadYawScale + bonusYaw * Math.PI / 180.0;
            double pitch = spread * Math.Sin(around) * spreadPitchScale + bonusPitch * Math.PI / 180.0;
            Vector3 aim = aimDirection.normalized;
            Vector3 right = Vector3.Cross(Math.Abs(aim.y) < 0.99f ? Vector3.up : Vector3.forward, aim).normalized;
            Vector3 up = Vector3.Cross(aim, right);
            return (aim + right * (float)Math.Tan(yaw) + up * (float)Math.Tan(pitch)).normalized;
        }

        // A rotation that turns the forward axis onto the given direction.
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            Vector3 to = forward.normalized;
            if (to.magnitude == 0f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            if (to.z < -0.9999f)
            {
                return new Quaternion(0f, 1f, 0f, 0f);
            }
            Vector3 axis = Vector3.Cross(Vector3.forward, to);
            float w = 1f + to.z;
            float length = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z + w * w);
            return new Quaternion(axis.x / length, axis.y / length, axis.z / length, w / length);
        }
    }

    public struct PickupIndex
    {
        public readonly ItemIndex itemIndex;

        public PickupIndex(ItemIndex itemIndex) => this.itemIndex = itemIndex;
    }

    public static class PickupCatalog
    {
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex) => new PickupIndex(itemIndex);
    }

    public static class PickupDropletController
    {
        public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity)
        {
            ItemDef itemDef = ItemCatalog.allItemDefs[(int)pickupIndex.itemIndex];
            Console.WriteLine($"Droplet: {Language.GetString(itemDef.nameToken)} at {position}, velocity {velocity}");
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public float procCoefficient = 1f;
        public GameObject owner;
        public float damage;
        public bool crit;
        public ProcChainMask procChainMask;

        private void Awake() => On.RoR2.Projectile.ProjectileController.AwakeChain(self => { })(this);
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            // The rotation, force and damage color are not applied to the projectile, unlike the
            // game's FireProjectile.
            GameObject projectile = UnityEngine.Object.Instantiate(fireProjectileInfo.projectilePrefab);
            projectile.transform.position = fireProjectileInfo.position;
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = fireProjectileInfo.owner;
            controller.damage = fireProjectileInfo.damage;
            controller.crit = fireProjectileInfo.crit;
            controller.procChainMask = fireProjectileInfo.procChainMask;
            Console.WriteLine($"Projectile: {projectile.name}, damage {controller.damage}, crit {controller.crit}, proc coefficient {controller.procCoefficient}");
        }
    }
}
