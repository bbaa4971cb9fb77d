/*
 * Checks the Anatomy Textbook through the shared test host: a holder's kills add timed Knowledge
 * stacks, and the stacks raise crit chance and crit multiplier in step with the number of
 * textbooks held. Quality tier items let proc crits lengthen the attacker's timed buffs.
 */
using RalleVio.Items;
using RoR2;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AnatomyTextbookTests
    {
        private const string Textbook = "DRADATIX_ANATOMY_TEXTBOOK";

        private static int Knowledge(CharacterBody body) => body.GetBuffCount(AnatomyTextbook.KnowledgeBuff);

        [Fact]
        public void Each_kill_by_a_holder_gives_one_more_Knowledge_stack_for_10_seconds()
        {
            CharacterBody killer = Host.Body((Textbook, 1));

            // A 500 damage hit kills a fresh body, so the kill path runs, and the single timed
            // buff it leaves lasts 10 seconds.
            Host.Hit(killer, Host.Body().gameObject, damage: 500f);
            Assert.Equal(10f, Assert.Single(killer.timedBuffs).timer);
            Host.Hit(killer, Host.Body().gameObject, damage: 500f);
            Assert.Equal(2, Knowledge(killer));
        }

        [Fact]
        public void A_killer_without_the_textbook_or_a_victim_without_a_body_gives_no_Knowledge()
        {
            CharacterBody plainKiller = Host.Body();
            CharacterBody holder = Host.Body((Textbook, 1));
            HealthComponent bodiless = new GameObject("Barrel").AddComponent<HealthComponent>();

            Host.Hit(plainKiller, Host.Body().gameObject, damage: 500f);
            // The death event is raised directly with a victim that has only a HealthComponent and
            // no CharacterBody, so the holder's kill gives nothing.
            GlobalEventManager.instance.OnCharacterDeath(new DamageReport(new DamageInfo { attacker = holder.gameObject }, bodiless, 1f, 1f));

            Assert.Equal(0, Knowledge(plainKiller));
            Assert.Equal(0, Knowledge(holder));
        }

        [Fact]
        public void Knowledge_adds_crit_chance_and_multiplier_by_textbooks_times_stacks()
        {
            CharacterBody holder = Host.Body((Textbook, 2));
            Assert.Equal(1f, holder.crit);
            Assert.Equal(2f, holder.critMultiplier);

            // With 2 textbooks and 3 stacks, crit goes from 1 to 1 + 2 × 3 × 10 = 61, and the
            // multiplier goes from 2 to 2 + 2 × 3 × 0.1 = 2.6.
            for (int i = 0; i < 3; i++)
            {
                holder.AddTimedBuff(AnatomyTextbook.KnowledgeBuff, 10f);
            }

            Assert.Equal(61f, holder.crit, 4);
            Assert.Equal(2.6f, holder.critMultiplier, 4);
        }

        [Fact]
        public void Quality_a_proc_crit_lengthens_the_attackers_buffs_by_the_tier_sum_times_the_proc_and_leaves_debuffs()
        {
            CharacterBody attacker = Host.Body((Textbook + "_UNCOMMON", 1), (Textbook + "_LEGENDARY", 1));
            attacker.AddTimedBuff(AnatomyTextbook.KnowledgeBuff, 10f);
            attacker.AddTimedBuff(SourSaltShaker.SaltBuff, 5f);
            CharacterBody victim = Host.Body();
            float[] Timers() => attacker.timedBuffs.Select(b => b.timer).ToArray();

            // Neither a non-crit hit nor a crit with proc coefficient 0 changes any timer.
            Host.Hit(attacker, victim.gameObject);
            Host.Hit(attacker, victim.gameObject, crit: true, procCoefficient: 0f);
            Assert.Equal(new[] { 10f, 5f }, Timers());

            // At proc 0.5, Knowledge goes from 10 to 10.45, so the two tiers together add 0.9
            // seconds per unit of proc, while the Salt debuff stays at 5.
            Host.Hit(attacker, victim.gameObject, crit: true, procCoefficient: 0.5f);
            Assert.Equal(10.45f, Timers()[0], 4);
            Assert.Equal(5f, Timers()[1]);
        }
    }
}
