/*
 * Fires KnightStaticValues.wraithsHits blasts at a fixed height above the body's core, on a
 * schedule scaled by attack speed, while holding velocity at zero. Every instance counts hits from
 * fixedAge in the same way, but only the authority fires the BlastAttack. The state ends on the
 * authority once the scaled duration has passed and every hit has fired.
 */
using EntityStates;
using RoR2;
using UnityEngine;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Howling Wraiths: three blasts above the Knight while it stands still
    public class HowlingWraiths : SpellState
    {
        private const float baseDuration = 0.6f;
        private const float firstHit = 0.15f;
        private const float hitInterval = 0.1f;

        private float duration;
        private int hitsFired;

        public override void OnEnter()
        {
            base.OnEnter();

            // Higher attack speed shortens the cast. At 1.5 attack speed, for example, 0.6 / 1.5
            // gives 0.4 seconds.
            duration = baseDuration / attackSpeedStat;

            PlayAnimation("Gesture, Override", "Scream", "Spell.playbackRate", duration);
            KnightSounds.Play(KnightSounds.Wraiths, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // anchored in place
            if (characterMotor)
            {
                characterMotor.velocity = Vector3.zero;
            }

            // Hit n is due at (0.15 + 0.1n) / attack speed, so at speed 1 the hits fall at 0.15,
            // 0.25 and 0.35 seconds. Because this is an if and not a loop, at most one hit fires
            // per fixed step. Very high attack speed delays later hits rather than dropping them.
            if (hitsFired < KnightStaticValues.wraithsHits && fixedAge >= (firstHit + hitInterval * hitsFired) / attackSpeedStat)
            {
                hitsFired++;
                if (isAuthority)
                {
                    Strike();
                }
            }

            // Requiring both conditions means a short duration cannot cut off remaining hits.
            if (isAuthority && fixedAge >= duration && hitsFired >= KnightStaticValues.wraithsHits)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Strike()
        {
            // Each blast is centred wraithsHeight above the core, and the effect's scale matches
            // the blast radius.
            Vector3 point = characterBody.corePosition + Vector3.up * KnightStaticValues.wraithsHeight;

            if (KnightAssets.wraithsEffect)
            {
                EffectManager.SpawnEffect(KnightAssets.wraithsEffect, new EffectData
                {
                    origin = point,
                    scale = KnightStaticValues.wraithsRadius
                }, true);
            }

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                position = point,
                radius = KnightStaticValues.wraithsRadius,
                baseDamage = KnightStaticValues.wraithsDamageCoefficient * damageStat,
                procCoefficient = 0.7f,
                falloffModel = BlastAttack.FalloffModel.None,
                crit = RollCrit(),
                baseForce = 200f,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }
    }
}
