/*
 * Runs one nail swing as a state that picks its kind once from aim pitch and grounding. It builds
 * a single OverlapAttack and advances a stopwatch that opens and closes a hit window inside the
 * swing's duration. Hits are detected only on the authority, in OnHitAuthority. A downslash hit
 * bounces the body once and skips the stopwatch ahead. Side and up hits freeze the body and
 * animation for a short pause. The pause is undone in RemoveHitstop or on exit. The swing index
 * comes from the stepped skill def through SetStep and is synced with the state.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Hollow Knight nail swings: the flat ground slash, the upward slash, and the airborne downslash
    // which bounces the knight back up on a hit. Kind is picked once at entry — down-angle while in
    // the air beats up-angle beats flat. Press while striking swings the next nail from the chain.
    public class NailSlash : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        /// <summary>
        /// Only the side slash reads this, to choose the animation: index 0 plays "Slash1", index 1
        /// plays "Slash2", and so on.
        /// </summary>
        public int swingIndex;

        private enum Kind { Side, Up, Pogo }

        /// <summary>
        /// End of the hit window as a fraction of duration, used only by the downslash; side and up
        /// slashes close at slashEndFraction.
        /// </summary>
        private const float attackEndFraction = 0.9f;
        private const float slashEndFraction = 0.5f;
        /// <summary>
        /// After this fraction, any state can interrupt the swing. A downslash bounce also jumps
        /// the stopwatch forward to this point.
        /// </summary>
        private const float earlyExitFraction = 0.55f;
        private const float hitStopDuration = 0.06f;
        /// <summary>
        /// Not const because OnEnter lowers it to 0.05 for the downslash.
        /// </summary>
        private float attackStartFraction = 0.2f;

        private Kind kind;
        private OverlapAttack attack;
        private float duration;
        private float stopwatch;
        private bool hasFired;
        private bool bounced;
        private bool inHitPause;
        private float hitPauseTimer;
        private Vector3 storedVelocity;
        private HitStopCachedState hitStopCachedState;
        private Animator animator;

        public override void OnEnter()
        {
            base.OnEnter();
            animator = GetModelAnimator();

            // Converts the aim's vertical component to degrees. For example, y = 0.5 gives 30° and
            // y = -0.707 gives about -45°. The clamp keeps Asin from returning NaN if y strays
            // past ±1.
            float pitch = inputBank ? Mathf.Asin(Mathf.Clamp(inputBank.aimDirection.y, -1f, 1f)) * Mathf.Rad2Deg : 0f;
            bool airborne = characterMotor && !characterMotor.isGrounded;
            // At -45° a swing in the air is a downslash, but on the ground it falls through to the
            // side slash; at 60° it is an up slash either way.
            kind = airborne && pitch < KnightStaticValues.pogoAimPitchThreshold ? Kind.Pogo
                 : (pitch > KnightStaticValues.upSlashAimPitch ? Kind.Up : Kind.Side);

            // At attack speed 1.4, a downslash lasts 0.35 / 1.4 = 0.25 s and a side or up slash
            // lasts 0.42 / 1.4 = 0.3 s.
            duration = (kind == Kind.Pogo ? 0.35f : KnightStaticValues.nailBaseDuration) / attackSpeedStat;
            if (kind == Kind.Pogo)
                attackStartFraction = 0.05f; // swing registers fast so the bounce feels immediate

            StartAimMode(0.5f + duration);

            string hitBoxGroup = kind == Kind.Pogo ? KnightSurvivor.HitboxDown : (kind == Kind.Up ? KnightSurvivor.HitboxUp : KnightSurvivor.HitboxNail);
            attack = new OverlapAttack
            {
                damageType = DamageType.Generic,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = (kind == Kind.Pogo ? KnightStaticValues.pogoDamageCoefficient : KnightStaticValues.nailDamageCoefficient) * damageStat,
                procCoefficient = 1f,
                hitEffectPrefab = KnightAssets.nailHitEffect,
                pushAwayForce = kind == Kind.Pogo ? 0f : 300f,
                hitBoxGroup = FindHitBoxGroup(hitBoxGroup),
                isCrit = RollCrit()
            };
            DamageAPI.AddModdedDamageType(attack, KnightHooks.soulGainDamageType);

            switch (kind)
            {
                case Kind.Pogo:
                    PlayCrossfade("FullBody, Override", "DownSlash", "Slash.playbackRate", duration, 0.05f);
                    break;
                case Kind.Up:
                    PlayCrossfade("Gesture, Override", "UpSlash", "Slash.playbackRate", duration, 0.05f);
                    break;
                default:
                    PlayCrossfade("Gesture, Override", "Slash" + (1 + swingIndex), "Slash.playbackRate", duration, 0.05f);
                    break;
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // While paused, the stopwatch does not advance, and the velocity and animation rate
            // are held at zero on each tick. This stretches the whole swing by the pause length.
            if (inHitPause)
            {
                hitPauseTimer -= Time.fixedDeltaTime;
                if (characterMotor) characterMotor.velocity = Vector3.zero;
                if (animator) animator.SetFloat("Slash.playbackRate", 0f);
                if (hitPauseTimer <= 0f) RemoveHitstop();
                return;
            }

            stopwatch += Time.fixedDeltaTime;

            // downslash dives toward the aim point while active
            if (kind == Kind.Pogo && !bounced && isAuthority && characterMotor && inputBank)
                characterMotor.velocity = inputBank.aimDirection.normalized * KnightStaticValues.pogoDiveSpeed;

            // With a 0.42 s side slash, hits can land from 0.084 s to 0.21 s. With a 0.35 s
            // downslash, they can land from 0.0175 s to 0.315 s.
            float attackStartTime = duration * attackStartFraction;
            float attackEndTime = duration * (kind == Kind.Pogo ? attackEndFraction : slashEndFraction);

            // The sound and swing effect run once on every instance, not only the authority, so
            // all clients see and hear the swing.
            if (stopwatch >= attackStartTime && !hasFired)
            {
                hasFired = true;
                KnightSounds.PlayAttackSpeed(KnightSounds.NailSwing, gameObject, attackSpeedStat);
                if (KnightAssets.nailSwingEffect)
                {
                    string muzzle = kind == Kind.Pogo ? "SwingDown" : (kind == Kind.Up ? "SwingUp" : "SwingCenter");
                    EffectManager.SimpleMuzzleFlash(KnightAssets.nailSwingEffect, gameObject, muzzle, false);
                }
            }

            // Fire is called on each tick inside the window and returns true when it hits
            // something on that call. Non-authority instances never test for hits.
            if (hasFired && isAuthority && stopwatch < attackEndTime && attack.Fire())
                OnHitAuthority();

            // Only the authority ends the state, and a hit pause delays this because the stopwatch
            // is frozen.
            if (isAuthority && stopwatch >= duration)
                outer.SetNextStateToMain();
        }

        /// <summary>
        /// Runs on the authority for each successful Fire. A downslash bounces at most once. Other
        /// slashes start a pause only if none is running.
        /// </summary>
        private void OnHitAuthority()
        {
            KnightSounds.Play(KnightSounds.NailHit, gameObject);

            if (kind == Kind.Pogo)
            {
                if (!bounced && characterMotor)
                {
                    // The bounced flag also stops FixedUpdate from steering the dive. Skipping
                    // ahead drops the interrupt priority to Any at once: at a 0.35 s duration, the
                    // stopwatch jumps to at least 0.1925 s.
                    bounced = true;
                    // Only the vertical component is replaced, so the horizontal part of the dive
                    // velocity carries into the bounce.
                    characterMotor.velocity.y = KnightStaticValues.pogoBounceVelocity;
                    characterMotor.jumpCount = 0; // bounce restores the mid-air jump, like in Hollow Knight
                    // let a follow-up press chain into another swing
                    stopwatch = Mathf.Max(stopwatch, duration * earlyExitFraction);
                }
            }
            else if (!inHitPause && characterMotor)
            {
                // Saved so that RemoveHitstop can restore the motion the body had before the
                // freeze.
                storedVelocity = characterMotor.velocity;
                hitStopCachedState = CreateHitStopCachedState(characterMotor, animator, "Slash.playbackRate");
                // At attack speed 2, the pause lasts 0.06 / 2 = 0.03 s.
                hitPauseTimer = hitStopDuration / attackSpeedStat;
                inHitPause = true;
            }
        }

        private void RemoveHitstop()
        {
            ConsumeHitStopCachedState(hitStopCachedState, characterMotor, animator);
            inHitPause = false;
            if (characterMotor) characterMotor.velocity = storedVelocity;
        }

        public override void OnExit()
        {
            // Leaving the state mid-pause still restores the animator and the stored velocity, so
            // the body is not left frozen.
            if (inHitPause) RemoveHitstop();
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Before 55% of the duration, only states of Skill priority or higher can interrupt;
            // after that, any can.
            return stopwatch >= duration * earlyExitFraction ? InterruptPriority.Any : InterruptPriority.Skill;
        }

        public void SetStep(int i)
        {
            swingIndex = i;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order must match OnDeserialize, which reads the index back after the base
            // data.
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }
    }
}
