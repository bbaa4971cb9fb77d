/*
 * Checks Biomissiles: any stack gives a flat 5 crit chance, and a proc crit on a body fires tagged
 * missiles owned by the attacker above the victim. Quality tiers raise the missiles' proc
 * coefficient. Missiles are counted by hooking projectile creation while each hit runs.
 */
using R2API;
using RalleVio.Items;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BiomissilesTests
    {
        private const string Biomissiles = "DRADATIX_BIOMISSILES";

        // The projectiles fired while the action runs.
        private static List<ProjectileController> Fired(Action action)
        {
            var fired = new List<ProjectileController>();
            // The original Awake runs first, so each projectile is set up before it is recorded.
            On.RoR2.Projectile.ProjectileController.hook_Awake record = (orig, self) =>
            {
                orig(self);
                fired.Add(self);
            };
            On.RoR2.Projectile.ProjectileController.Awake += record;
            try
            {
                action();
            }
            finally
            {
                // The hook is static, so it is removed in finally; otherwise it would keep
                // recording in later tests, even after a failed action.
                On.RoR2.Projectile.ProjectileController.Awake -= record;
            }
            return fired;
        }

        [Fact]
        public void Holding_Biomissiles_adds_5_crit_chance_with_one_or_three()
        {
            // A bare body has 1 crit, and one or three stacks both give 6, so the bonus does not
            // grow with stacks.
            Assert.Equal(1f, Host.Body().crit);
            Assert.Equal(6f, Host.Body((Biomissiles, 1)).crit);
            Assert.Equal(6f, Host.Body((Biomissiles, 3)).crit);
        }

        [Fact]
        public void A_crit_hit_from_a_holder_of_two_fires_three_tagged_missiles_above_the_victim()
        {
            CharacterBody attacker = Host.Body((Biomissiles, 2));
            CharacterBody victim = Host.Body();

            // From a 100 damage crit, each of the three missiles deals 30, which is 0.3 of the
            // hit.
            List<ProjectileController> missiles = Fired(() => Host.Hit(attacker, victim.gameObject, damage: 100f, crit: true));

            Assert.Equal(3, missiles.Count);
            Assert.All(missiles, missile =>
            {
                Assert.Equal("MissileProjectile", missile.gameObject.name);
                Assert.Equal(30f, missile.damage, 4);
                Assert.True(missile.crit);
                Assert.Same(attacker.gameObject, missile.owner);
                Assert.Equal(0.5f, missile.procCoefficient);
                Assert.True(ProcTypeAPI.HasModdedProc(missile.procChainMask, RalleVio.Items.Biomissiles.BiomissilesProcType));
                Assert.True(missile.transform.position.y > victim.corePosition.y);
            });
        }

        [Fact]
        public void A_plain_unproc_already_tagged_or_bodiless_hit_fires_none()
        {
            CharacterBody attacker = Host.Body((Biomissiles, 2));
            CharacterBody victim = Host.Body();
            var tagged = new ProcChainMask();
            ProcTypeAPI.AddModdedProc(ref tagged, RalleVio.Items.Biomissiles.BiomissilesProcType);

            List<ProjectileController> missiles = Fired(() =>
            {
                // Each of the four hits lacks one condition: a crit, a nonzero proc coefficient,
                // an untagged chain, or a victim with a HealthComponent. Because tagged hits fire
                // nothing, missile hits cannot fire more missiles.
                Host.Hit(attacker, victim.gameObject, damage: 100f);
                Host.Hit(attacker, victim.gameObject, damage: 100f, crit: true, procCoefficient: 0f);
                Host.Hit(attacker, victim.gameObject, damage: 100f, crit: true, procChainMask: tagged);
                Host.Hit(attacker, new GameObject("Rock"), damage: 100f, crit: true);
            });

            Assert.Empty(missiles);
        }

        [Fact]
        public void Quality_rare_and_epic_raise_the_missiles_proc_coefficient_to_1_1()
        {
            CharacterBody attacker = Host.Body((Biomissiles + "_RARE", 1), (Biomissiles + "_EPIC", 1));
            CharacterBody victim = Host.Body();

            // With only the rare and epic tiers and no base item, three missiles still fire, and
            // their proc coefficient rises from 0.5 to 1.1.
            List<ProjectileController> missiles = Fired(() => Host.Hit(attacker, victim.gameObject, damage: 100f, crit: true));

            Assert.Equal(3, missiles.Count);
            Assert.All(missiles, missile => Assert.Equal(1.1f, missile.procCoefficient, 4));
        }
    }
}
