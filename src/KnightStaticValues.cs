/*
 * Holds the Knight's tuning constants, grouped by ability: soul meter, nail swings, downslash,
 * spells, dash, dive and focus. NailSlash and VengefulSpirit multiply their damage coefficients by
 * the body's damage stat. NailSlash also divides its base duration by attack speed.
 */
namespace KnightMod.Survivors.Knight
{
    // Hollow Knight playbook: every nail hit banks a soul and spells spend souls.
    public static class KnightStaticValues
    {
        /// <summary>
        /// A full meter of 9 at a cost of 3 per spell holds exactly three casts, and at 1 soul per
        /// hit, three nail hits buy one more.
        /// </summary>
        public const int soulMax = 9;
        public const int soulSpellCost = 3;
        public const int soulPerHit = 1;

        public const float nailDamageCoefficient = 2.3f;
        public const float nailBaseDuration = 0.42f;

        /// <summary>
        /// Degrees of aim pitch: NailSlash picks the upward slash only when the aim is strictly
        /// above 50°, and only if the downslash was not chosen first.
        /// </summary>
        public const float upSlashAimPitch = 50f;

        public const float pogoDamageCoefficient = 2.3f;
        public const float pogoBounceVelocity = 15f;
        /// <summary>
        /// The downslash is chosen only while airborne and with the aim strictly below -30°, so an
        /// aim of exactly -30° in the air gives a side or up slash.
        /// </summary>
        public const float pogoAimPitchThreshold = -30f;
        /// <summary>
        /// NailSlash sets the velocity to the aim direction times this speed on every tick until
        /// the first bounce.
        /// </summary>
        public const float pogoDiveSpeed = 22f;

        public const float vengefulSpiritDamageCoefficient = 6.5f;
        public const float vengefulSpiritSpeed = 55f;
        public const float vengefulSpiritLifetime = 0.9f;
        /// <summary>
        /// Added to the velocity, along the horizontal direction opposite the aim, when Vengeful
        /// Spirit fires.
        /// </summary>
        public const float castRecoilSpeed = 8f;

        public const int wraithsHits = 3;
        public const float wraithsDamageCoefficient = 2.8f;
        public const float wraithsRadius = 8f;
        public const float wraithsHeight = 2.8f;

        public const float dashDuration = 0.25f;
        public const float dashSpeedCoefficient = 5f;
        public const float shadeCloakCooldown = 1.5f;

        public const float diveDamageCoefficient = 7f;
        public const float diveRadius = 9f;
        public const float diveSpeed = 60f;
        public const float diveHopSpeed = 12f;
        public const float diveHopDuration = 0.18f;
        public const float diveMaxDuration = 3f;

        public const float focusTickDuration = 0.9f;
        public const float focusHealFraction = 0.25f;
    }
}
