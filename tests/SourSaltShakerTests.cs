/*
 * Checks the Sour Salt Shaker: holding it gives a flat 5 crit chance, a holder's proc crits put a
 * timed Salt stack on the victim, and salted victims take extra damage on proc hits from a body. A
 * quality tier adds crit damage against salted victims. HealthLost measures one action's damage as
 * the drop in health.
 */
using RalleVio.Items;
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SourSaltShakerTests
    {
        private const string Shaker = "DRADATIX_SOUR_SALT_SHAKER";

        private static float HealthLost(CharacterBody victim, Action action)
        {
            float before = victim.healthComponent.health;
            action();
            return before - victim.healthComponent.health;
        }

        [Fact]
        public void Holding_the_shaker_adds_5_crit_chance_with_one_or_three()
        {
            // Base crit 1 plus 5 gives 6 for one or three shakers alike.
            Assert.Equal(6f, Host.Body((Shaker, 1)).crit);
            Assert.Equal(6f, Host.Body((Shaker, 3)).crit);
        }

        [Fact]
        public void A_crit_hit_from_a_holder_of_two_salts_the_victim_for_3_seconds_a_shaker_times_the_proc()
        {
            CharacterBody attacker = Host.Body((Shaker, 2));
            CharacterBody victim = Host.Body();
            CharacterBody halfVictim = Host.Body();

            // Salt lasts 3 seconds per shaker times the proc coefficient: 3 × 2 × 1 = 6, and 3 × 2
            // × 0.5 = 3 for the half-proc hit, each as a single stack.
            Host.Hit(attacker, victim.gameObject, crit: true);
            Host.Hit(attacker, halfVictim.gameObject, crit: true, procCoefficient: 0.5f);

            Assert.Equal(6f, Assert.Single(victim.timedBuffs).timer);
            Assert.Equal(1, victim.GetBuffCount(SourSaltShaker.SaltBuff));
            Assert.Equal(3f, Assert.Single(halfVictim.timedBuffs).timer);
        }

        [Fact]
        public void A_plain_hit_an_unproc_crit_and_a_crit_without_the_shaker_add_no_salt()
        {
            CharacterBody holder = Host.Body((Shaker, 2));
            CharacterBody victim = Host.Body();

            // A non-crit hit, a crit with proc coefficient 0 and a crit from a body without the
            // shaker each add no Salt.
            Host.Hit(holder, victim.gameObject);
            Host.Hit(holder, victim.gameObject, crit: true, procCoefficient: 0f);
            Host.Hit(Host.Body(), victim.gameObject, crit: true);

            Assert.False(victim.HasBuff(SourSaltShaker.SaltBuff));
        }

        [Fact]
        public void Each_proc_hit_on_a_salted_victim_deals_a_tenth_of_the_attackers_damage_a_stack()
        {
            CharacterBody attacker = Host.Body();
            // With attacker damage 20 and 3 stacks, a 10 damage hit costs 10 + 0.1 × 20 × 3 = 16.
            attacker.damage = 20f;
            CharacterBody victim = Host.Body();
            for (int i = 0; i < 3; i++)
            {
                victim.AddTimedBuff(SourSaltShaker.SaltBuff, 6f);
            }

            Assert.Equal(16f, HealthLost(victim, () => Host.Hit(attacker, victim.gameObject, damage: 10f)), 4);
            // A hit with proc coefficient 0 gets no bonus, and neither does an attacker object
            // with no CharacterBody, so each costs only 10.
            Assert.Equal(10f, HealthLost(victim, () => Host.Hit(attacker, victim.gameObject, damage: 10f, procCoefficient: 0f)), 4);
            var bodiless = new DamageInfo { attacker = new GameObject("Trap"), damage = 10f };
            Assert.Equal(10f, HealthLost(victim, () =>
            {
                victim.healthComponent.TakeDamage(bodiless);
                GlobalEventManager.instance.OnHitEnemy(bodiless, victim.gameObject);
            }), 4);
        }

        [Fact]
        public void The_hit_that_puts_on_the_first_stack_deals_no_salt_damage()
        {
            CharacterBody holder = Host.Body((Shaker, 1));
            CharacterBody victim = Host.Body();

            // The 10 damage crit costs exactly 20, the doubled crit with no bonus, because the
            // victim had no Salt before this hit.
            Assert.Equal(20f, HealthLost(victim, () => Host.Hit(holder, victim.gameObject, damage: 10f, crit: true)), 4);
            Assert.True(victim.HasBuff(SourSaltShaker.SaltBuff));
        }

        [Fact]
        public void Quality_a_crit_on_a_salted_victim_adds_the_damage_times_stacks_times_the_tier_share()
        {
            CharacterBody attacker = Host.Body((Shaker + "_RARE", 1));
            CharacterBody plainAttacker = Host.Body();
            CharacterBody victim = Host.Body();
            victim.AddTimedBuff(SourSaltShaker.SaltBuff, 6f);
            victim.AddTimedBuff(SourSaltShaker.SaltBuff, 6f);
            // These crits go through TakeDamage alone, without the hit event, so the per-hit Salt
            // damage does not run here.
            DamageInfo Crit(CharacterBody by) => new DamageInfo { attacker = by.gameObject, inflictor = by.gameObject, damage = 10f, crit = true, procCoefficient = 1f };

            // Against two stacks, the rare holder's crit costs 22 and the plain attacker's costs
            // 20, so the extra 2 comes from the tier.
            Assert.Equal(22f, HealthLost(victim, () => victim.healthComponent.TakeDamage(Crit(attacker))), 4);
            Assert.Equal(20f, HealthLost(victim, () => victim.healthComponent.TakeDamage(Crit(plainAttacker))), 4);
        }
    }
}
