/*
 * Runs the dive as a three-phase state machine. OnEnter picks Hop when grounded and Fall when
 * airborne. FixedUpdate overwrites the velocity each step according to the phase and advances
 * phases on phaseAge. Impact fires once, on the authority, at touchdown. Server-side invincibility
 * and any fall-damage immunity the state adds are both removed in OnExit, so they cover exactly
 * the state's lifetime.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Desolate Dive: hop up from the ground, slam straight down, blast where you land
    public class DesolateDive : SpellState
    {
        /// <summary>
        /// Phases only move forward, Hop to Fall to Land. Entering while airborne skips Hop.
        /// </summary>
        private enum Phase
        {
            Hop,
            Fall,
            Land
        }

        /// <summary>
        /// Seconds held at zero velocity after impact before the authority returns to the main
        /// state.
        /// </summary>
        private const float landRecovery = 0.35f;

        private Phase phase;
        private float phaseAge;
        /// <summary>
        /// Set only when this state added IgnoreFallDamage. OnExit then clears the flag only if the
        /// body did not already have it.
        /// </summary>
        private bool addedFallImmunity;

        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnimation("FullBody, Override", "DiveStart");
            KnightSounds.Play(KnightSounds.DiveStart, gameObject);

            phase = characterMotor && characterMotor.isGrounded ? Phase.Hop : Phase.Fall;
            if (characterMotor && phase == Phase.Hop)
            {
                // Without ungrounding, the motor could keep the body snapped to the ground while
                // the upward hop velocity is applied.
                characterMotor.Motor.ForceUnground();
            }

            if (NetworkServer.active)
            {
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            // no death from the long fall
            if ((characterBody.bodyFlags & CharacterBody.BodyFlags.IgnoreFallDamage) == 0)
            {
                characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
                addedFallImmunity = true;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // phaseAge is reset to 0 at each phase change, so it measures time in the current
            // phase only.
            phaseAge += Time.fixedDeltaTime;

            // With no motor, none of the phases can move the body, so the authority ends the state
            // at once.
            if (!characterMotor)
            {
                if (isAuthority)
                {
                    outer.SetNextStateToMain();
                }
                return;
            }

            switch (phase)
            {
                case Phase.Hop:
                    characterMotor.velocity = Vector3.up * KnightStaticValues.diveHopSpeed;
                    if (phaseAge >= KnightStaticValues.diveHopDuration)
                    {
                        phase = Phase.Fall;
                        phaseAge = 0f;
                    }
                    break;

                case Phase.Fall:
                    characterMotor.velocity = Vector3.down * KnightStaticValues.diveSpeed;
                    // Impact fires on landing, or in mid-air once diveMaxDuration elapses. The
                    // 0.05-second minimum keeps a grounded reading on the first fall steps from
                    // ending the dive. Only the authority changes phase here, so other instances
                    // keep applying fall velocity until the state ends.
                    if (isAuthority && (characterMotor.isGrounded || phaseAge >= KnightStaticValues.diveMaxDuration) && phaseAge > 0.05f)
                    {
                        Impact();
                        phase = Phase.Land;
                        phaseAge = 0f;
                    }
                    break;

                case Phase.Land:
                    characterMotor.velocity = Vector3.zero;
                    if (isAuthority && phaseAge >= landRecovery)
                    {
                        outer.SetNextStateToMain();
                    }
                    break;
            }
        }

        private void Impact()
        {
            PlayAnimation("FullBody, Override", "DiveLand");
            KnightSounds.Play(KnightSounds.DiveImpact, gameObject);

            // Both the effect and the blast are centred on the feet, and the effect's scale equals
            // the blast radius.
            Vector3 point = characterBody.footPosition;

            if (KnightAssets.diveImpactEffect)
            {
                EffectManager.SpawnEffect(KnightAssets.diveImpactEffect, new EffectData
                {
                    origin = point,
                    scale = KnightStaticValues.diveRadius
                }, true);
            }

            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                position = point,
                radius = KnightStaticValues.diveRadius,
                baseDamage = KnightStaticValues.diveDamageCoefficient * damageStat,
                procCoefficient = 1f,
                falloffModel = BlastAttack.FalloffModel.None,
                crit = RollCrit(),
                baseForce = 800f,
                bonusForce = Vector3.up * 600f,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }

        public override void OnExit()
        {
            // Removes one stack of invincibility, and only if it is present.
            if (NetworkServer.active && characterBody.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            if (addedFallImmunity)
            {
                characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
            }

            // When the dive ends before landing, the override layer is cleared. After a landing,
            // the DiveLand animation is left to finish.
            if (phase != Phase.Land)
            {
                PlayAnimation("FullBody, Override", "BufferEmpty");
            }

            base.OnExit();
        }
    }
}
