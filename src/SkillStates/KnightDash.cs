/*
 * Moves the body at a fixed speed, for dashDuration seconds, along one direction the authority
 * picks at entry. On exit the body keeps reduced momentum in that direction. dashDirection is
 * written into the state's network serialization, so other instances use the authority's choice.
 * Effect and Sound are virtual so a subclass can swap visuals and audio while reusing the
 * movement.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Mothwing Cloak: a short, fast dash along the move or aim direction
    public class KnightDash : BaseSkillState
    {
        private Vector3 dashDirection;
        /// <summary>
        /// Fixed at entry from moveSpeedStat times dashSpeedCoefficient. A hypothetical coefficient
        /// of 4 at 7.5 move speed gives 30 units per second.
        /// </summary>
        private float speed;

        // what changes between dash skills
        protected virtual GameObject Effect => KnightAssets.dashEffect;
        protected virtual string Sound => KnightSounds.Dash;

        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                // Only the authority reads input for the direction. Other instances get it through
                // OnDeserialize.
                dashDirection = PickDirection();
            }

            speed = moveSpeedStat * KnightStaticValues.dashSpeedCoefficient;

            PlayAnimation("FullBody, Override", "Dash", "Dash.playbackRate", KnightStaticValues.dashDuration);
            KnightSounds.Play(Sound, gameObject);

            if (Effect)
            {
                // The effect is spawned locally, not transmitted, so each instance shows its own
                // copy.
                EffectManager.SimpleEffect(Effect, transform.position, Util.QuaternionSafeLookRotation(dashDirection), false);
            }
        }

        private Vector3 PickDirection()
        {
            Vector3 stick = inputBank ? inputBank.moveVector : Vector3.zero;
            Vector3 aim = inputBank ? inputBank.aimDirection : transform.forward;
            Vector3 facing = characterDirection ? characterDirection.forward : transform.forward;

            // Grounded dashes stay horizontal. The stick is used when it is past 0.1 length
            // (squared magnitude 0.01), and the facing direction otherwise.
            if (characterMotor && characterMotor.isGrounded)
            {
                Vector3 flat = stick.sqrMagnitude > 0.01f ? stick : facing;
                flat.y = 0f;
                return flat.normalized;
            }

            // in the air: follow the aim unless the stick points well away from it
            Vector3 viewFlat = new Vector3(aim.x, 0f, aim.z).normalized;
            // A dot product below 0.7 means the stick points roughly more than 45 degrees away
            // from the flattened aim. The dash then follows the stick horizontally. Otherwise it
            // follows the full aim vector, which can point up or down.
            if (stick.sqrMagnitude > 0.01f && Vector3.Dot(stick.normalized, viewFlat) < 0.7f)
            {
                return new Vector3(stick.x, 0f, stick.z).normalized;
            }

            return aim.normalized;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (characterMotor)
            {
                characterMotor.velocity = dashDirection * speed;

                // An upward dash has to leave the ground, or the motor could keep the body
                // grounded.
                if (dashDirection.y > 0.05f)
                {
                    characterMotor.Motor.ForceUnground();
                }
            }

            // face the dash direction
            if (characterDirection && dashDirection.sqrMagnitude > 0.01f)
            {
                // Turns the body toward the horizontal part of the dash. A nearly vertical dash
                // leaves the facing unchanged.
                Vector3 flat = new Vector3(dashDirection.x, 0f, dashDirection.z);
                if (flat.sqrMagnitude > 0.01f)
                {
                    characterDirection.forward = flat.normalized;
                }
            }

            if (isAuthority && fixedAge >= KnightStaticValues.dashDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            // carry momentum out
            if (characterMotor)
            {
                // Exit velocity is 1.2 times move speed along the dash. At 7.5 move speed, for
                // example, that is 9 units per second, well below the dash speed.
                characterMotor.velocity = dashDirection * moveSpeedStat * 1.2f;
            }
            base.OnExit();
        }

        /// <summary>
        /// Only states at a higher priority than PrioritySkill can cut the dash short.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write here must stay in the same order as the read in OnDeserialize.
            writer.Write(dashDirection);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            dashDirection = reader.ReadVector3();
        }
    }
}
