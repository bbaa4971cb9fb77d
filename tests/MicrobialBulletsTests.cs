/*
 * Checks Microbial Bullets: a holder's proc hit runs on-kill effects as if the still-living victim
 * had died, and it tags the hit's proc chain. Blasts and projectiles created during that fake kill
 * are marked, so their later damage carries the tag too. Also checks the null-inflictor log and
 * the quality heal on real kills.
 */
using R2API;
using RalleVio.Items;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MicrobialBulletsTests
    {
        private const string Bullets = "DRADATIX_MICROBIAL_BULLETS";

        private static bool Tagged(ProcChainMask mask) => ProcTypeAPI.HasModdedProc(mask, MicrobialBullets.MicrobialBulletsProcType);

        [Fact]
        public void A_sure_hit_runs_every_on_kill_effect_on_the_living_enemy_and_tags_the_chain()
        {
            // Fifty stacks make the hit a sure proc; the textbook shows that the kill effects ran,
            // and the uncommon tier shows that the quality heal runs on the fake kill too.
            CharacterBody attacker = Host.Body((Bullets, 50), ("DRADATIX_ANATOMY_TEXTBOOK", 1), (Bullets + "_UNCOMMON", 1));
            // Starting at 10 health makes the heal visible: health ends at 50, the same 40 gained
            // in the real-kill quality test against a victim with the same max health setting.
            attacker.healthComponent.health = 10f;
            CharacterBody victim = Host.Body();
            victim.levelMaxHealth = 1000f;

            // The default hit deals 1 damage, so the victim survives and every effect seen comes
            // from the fake kill.
            DamageInfo hit = Host.Hit(attacker, victim.gameObject);

            Assert.True(victim.healthComponent.alive);
            Assert.Equal(1, attacker.GetBuffCount(AnatomyTextbook.KnowledgeBuff));
            Assert.Equal(50f, attacker.healthComponent.health);
            Assert.True(Tagged(hit.procChainMask));
        }

        [Fact]
        public void A_hit_with_no_proc_coefficient_or_already_tagged_triggers_nothing()
        {
            CharacterBody attacker = Host.Body((Bullets, 50), ("DRADATIX_ANATOMY_TEXTBOOK", 1));
            CharacterBody victim = Host.Body();
            var tagged = new ProcChainMask();
            ProcTypeAPI.AddModdedProc(ref tagged, MicrobialBullets.MicrobialBulletsProcType);

            // A proc coefficient of 0 or an already tagged chain each blocks the fake kill, so no
            // Knowledge appears.
            Host.Hit(attacker, victim.gameObject, procCoefficient: 0f);
            Host.Hit(attacker, victim.gameObject, procChainMask: tagged);

            Assert.Equal(0, attacker.GetBuffCount(AnatomyTextbook.KnowledgeBuff));
        }

        [Fact]
        public void A_kill_effect_that_throws_does_not_stop_later_procs()
        {
            CharacterBody attacker = Host.Body((Bullets, 50), ("DRADATIX_ANATOMY_TEXTBOOK", 1));
            // The throwing kill effect makes the first hit throw out of Host.Hit. After the hook
            // is removed, the next hit must still proc, and a new DelayBlast must be unmarked, so
            // the failure left neither the marking switched on nor the proc blocked.
            On.RoR2.GlobalEventManager.hook_OnCharacterDeath failing = (orig, self, report) => throw new InvalidOperationException();
            On.RoR2.GlobalEventManager.OnCharacterDeath += failing;
            try
            {
                Assert.Throws<InvalidOperationException>(() => Host.Hit(attacker, Host.Body().gameObject));
            }
            finally
            {
                On.RoR2.GlobalEventManager.OnCharacterDeath -= failing;
            }

            Host.Hit(attacker, Host.Body().gameObject);

            Assert.Equal(1, attacker.GetBuffCount(AnatomyTextbook.KnowledgeBuff));
            Assert.Null(new GameObject().AddComponent<DelayBlast>().GetComponent<MicrobialBulletsMarker>());
        }

        [Fact]
        public void Blasts_and_projectiles_made_by_the_fake_kill_are_marked_and_their_damage_is_tagged()
        {
            CharacterBody attacker = Host.Body((Bullets, 50));
            CharacterBody victim = Host.Body();
            DelayBlast blast = null;
            ProjectileController projectile = null;
            // The blast and projectile are created inside the death event, after the real kill
            // effects, so they come into being during the fake kill.
            On.RoR2.GlobalEventManager.hook_OnCharacterDeath killEffect = (orig, self, report) =>
            {
                orig(self, report);
                blast = new GameObject("Blast").AddComponent<DelayBlast>();
                projectile = new GameObject("Projectile").AddComponent<ProjectileController>();
            };
            On.RoR2.GlobalEventManager.OnCharacterDeath += killEffect;
            try
            {
                Host.Hit(attacker, victim.gameObject);
            }
            finally
            {
                On.RoR2.GlobalEventManager.OnCharacterDeath -= killEffect;
            }
            // This blast is made after the hit, so it is the unmarked control.
            var otherBlast = new GameObject("Blast").AddComponent<DelayBlast>();

            Assert.NotNull(blast.GetComponent<MicrobialBulletsMarker>());
            Assert.NotNull(projectile.GetComponent<MicrobialBulletsMarker>());
            Assert.Null(otherBlast.GetComponent<MicrobialBulletsMarker>());
            Assert.Null(new GameObject().AddComponent<ProjectileController>().GetComponent<MicrobialBulletsMarker>());

            // Detonating tags the proc chain of the marked blast only.
            blast.Detonate();
            otherBlast.Detonate();
            Assert.True(Tagged(blast.procChainMask));
            Assert.False(Tagged(otherBlast.procChainMask));

            // Damage whose inflictor is the marked projectile gets its chain tagged in TakeDamage;
            // damage from the unmarked blast does not.
            var fromMarked = new DamageInfo { attacker = attacker.gameObject, inflictor = projectile.gameObject };
            var fromOther = new DamageInfo { attacker = attacker.gameObject, inflictor = otherBlast.gameObject };
            victim.healthComponent.TakeDamage(fromMarked);
            victim.healthComponent.TakeDamage(fromOther);
            Assert.True(Tagged(fromMarked.procChainMask));
            Assert.False(Tagged(fromOther.procChainMask));
        }

        [Fact]
        public void Inflictor_was_null_is_logged_only_for_damage_without_an_inflictor()
        {
            CharacterBody attacker = Host.Body();
            CharacterBody victim = Host.Body();

            // Only damage with no inflictor writes "inflictor was null" to the console.
            string withoutInflictor = Host.Capture(() => victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject }));
            string withInflictor = Host.Capture(() => victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, inflictor = attacker.gameObject }));

            Assert.Contains("inflictor was null", withoutInflictor);
            Assert.DoesNotContain("inflictor was null", withInflictor);
        }

        [Fact]
        public void Quality_a_kill_heals_the_killer_by_its_tier_share_of_the_victims_max_health()
        {
            CharacterBody killer = Host.Body((Bullets + "_UNCOMMON", 1));
            CharacterBody plainKiller = Host.Body();
            killer.healthComponent.health = plainKiller.healthComponent.health = 10f;
            CharacterBody victim = Host.Body();
            victim.levelMaxHealth = 1000f;
            CharacterBody otherVictim = Host.Body();

            // The 500 damage hit kills; the uncommon holder heals from 10 to 50, while the killer
            // with no tier item stays at 10.
            Host.Hit(killer, victim.gameObject, damage: 500f);
            Host.Hit(plainKiller, otherVictim.gameObject, damage: 500f);

            Assert.False(victim.healthComponent.alive);
            Assert.Equal(50f, killer.healthComponent.health);
            Assert.Equal(10f, plainKiller.healthComponent.health);
        }
    }
}
