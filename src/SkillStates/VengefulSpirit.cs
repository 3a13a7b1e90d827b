/*
 * Casts Vengeful Spirit. SpellState's OnEnter first requests the soul cost on the server. A
 * quarter of the way through the cast, the projectile fires once. On the authority it also adds
 * camera recoil and a horizontal shove opposite the aim. The authority returns to the main state
 * when the duration ends.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Hollow Knight's Vengeful Spirit — a straight magic projectile that flies until it hits something.
    public class VengefulSpirit : SpellState
    {
        private const float baseDuration = 0.45f;
        /// <summary>
        /// At attack speed 1, the cast lasts 0.45 s and fires at 0.1125 s.
        /// </summary>
        private const float fireFraction = 0.25f;

        private float duration;
        private bool hasFired;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            StartAimMode(duration + 0.5f);
            PlayAnimation("Gesture, Override", "Fireball", "Spell.playbackRate", duration);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Every instance reaches this, so the cast sound plays everywhere, but Fire stops
            // before the shove and spawn unless this is the authority.
            if (!hasFired && fixedAge >= duration * fireFraction)
            {
                hasFired = true;
                Fire();
            }

            if (isAuthority && fixedAge >= duration)
                outer.SetNextStateToMain();
        }

        private void Fire()
        {
            KnightSounds.Play(KnightSounds.VengefulSpirit, gameObject);
            if (!isAuthority) return;

            Ray aimRay = GetAimRay();
            AddRecoil(-1f, -1.5f, -0.5f, 0.5f);

            if (characterMotor)
            {
                // Aiming straight up or down leaves zero horizontal components, so the normalized
                // vector is zero and no shove is added.
                Vector3 flat = -new Vector3(aimRay.direction.x, 0f, aimRay.direction.z).normalized;
                characterMotor.velocity += flat * KnightStaticValues.castRecoilSpeed;
            }

            // Without the projectile asset, the cast still plays, recoils and shoves. The soul
            // cost has already been requested in OnEnter.
            if (!KnightAssets.vengefulSpiritProjectile) return;

            // Spawns the projectile at the aim origin, facing the aim, with damage of 6.5 times
            // the damage stat, a force of 500, and a fresh crit roll.
            ProjectileManager.instance.FireProjectile(
                KnightAssets.vengefulSpiritProjectile,
                aimRay.origin,
                Util.QuaternionSafeLookRotation(aimRay.direction),
                gameObject,
                KnightStaticValues.vengefulSpiritDamageCoefficient * damageStat,
                500f,
                RollCrit());
        }
    }
}
