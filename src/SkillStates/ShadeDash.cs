/*
 * Reuses the KnightDash movement with its own effect and sound. For the dash's length, it grants
 * hidden invincibility on the server and moves the body onto the fakeActor layer. The motor's
 * collidable layers are rebuilt after each layer change. OnExit restores the saved layer before
 * passing on to KnightDash.OnExit.
 */
using EntityStates;
using RoR2;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Shade Cloak: the same dash, invincible and moved to another layer
    public class ShadeDash : KnightDash
    {
        private int originalLayer;

        protected override UnityEngine.GameObject Effect => KnightAssets.shadeDashEffect;
        protected override string Sound => KnightSounds.ShadeDash;

        public override void OnEnter()
        {
            base.OnEnter();

            if (NetworkServer.active)
            {
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            // The current layer is saved before switching, so OnExit can restore it exactly.
            originalLayer = gameObject.layer;
            gameObject.layer = LayerIndex.fakeActor.intVal;
            if (characterMotor)
            {
                // The motor caches which layers it collides with, so it must be rebuilt after the
                // layer swap for the change to take effect.
                characterMotor.Motor.RebuildCollidableLayers();
            }
        }

        public override void OnExit()
        {
            gameObject.layer = originalLayer;
            if (characterMotor)
            {
                characterMotor.Motor.RebuildCollidableLayers();
            }

            if (NetworkServer.active)
            {
                // Removal happens on the server, matching the server-only add in OnEnter.
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }

            base.OnExit();
        }
    }
}
