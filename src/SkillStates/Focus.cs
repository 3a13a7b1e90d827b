/*
 * Channels a heal while the secondary key is held. Every focusTickDuration seconds, the server
 * tries to spend one spell's worth of soul and, if that succeeds, heals a fraction of max health.
 * The authority ends the state when the key is released or soul falls below that cost. The Knight
 * cannot move sideways, rise or sprint during the channel.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Focus: hold to channel, spending soul each tick to heal; letting go or running dry ends it
    public class Focus : BaseSkillState
    {
        private float tickAge;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("FullBody, Override", "Focus");
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (characterMotor)
            {
                // Keeps only downward vertical speed, so the Knight can still fall but cannot
                // drift or rise.
                characterMotor.velocity = new Vector3(0f, Mathf.Min(characterMotor.velocity.y, 0f), 0f);
            }

            if (characterBody)
            {
                characterBody.isSprinting = false;
            }

            tickAge += Time.fixedDeltaTime;
            if (tickAge >= KnightStaticValues.focusTickDuration)
            {
                tickAge = 0f;

                // Soul is spent and health restored only on the server. If the spend fails, there
                // is no heal.
                if (NetworkServer.active && KnightSoul.TrySpend(characterBody, KnightStaticValues.soulSpellCost))
                {
                    healthComponent.HealFraction(KnightStaticValues.focusHealFraction, default(ProcChainMask));
                    if (KnightAssets.focusHealEffect)
                    {
                        EffectManager.SpawnEffect(KnightAssets.focusHealEffect, new EffectData
                        {
                            origin = characterBody.corePosition,
                            rootObject = gameObject
                        }, true);
                    }
                }

                // The sound plays on every tick on every instance, even when the spend failed.
                KnightSounds.Play(KnightSounds.FocusHeal, gameObject);
            }

            if (isAuthority)
            {
                bool held = inputBank && inputBank.skill2.down;
                // On the step where a tick fires, tickAge is 0, so the state survives that step
                // even if the spend just dropped soul below cost. It ends on a later step instead.
                bool hasSoul = KnightSoul.Get(characterBody) >= KnightStaticValues.soulSpellCost || tickAge < 0.05f;

                if (!held || !hasSoul)
                {
                    outer.SetNextStateToMain();
                }
            }
        }

        public override void OnExit()
        {
            PlayAnimation("FullBody, Override", "BufferEmpty");
            base.OnExit();
        }

        /// <summary>
        /// Skill priority lets PrioritySkill states, such as the dashes and the dive, interrupt the
        /// channel.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
