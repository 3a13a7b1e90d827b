using EntityStates;
using RoR2;
using UnityEngine.Networking;

namespace KnightMod.Survivors.Knight.SkillStates
{
    // Base for the three spells. Spells are the soul sink — entering one spends souls, and the
    // primary tops the soul meter up, so throwing and nailing trade off against each other.
    public abstract class SpellState : BaseSkillState
    {
        /// <summary>
        /// Matches soulSpellCost in the static values; overrides change the price of one spell
        /// only.
        /// </summary>
        protected virtual int SoulCost => KnightStaticValues.soulSpellCost;

        public override void OnEnter()
        {
            base.OnEnter();
            // Souls are spent only on the server; the result of TrySpend is not checked, so the
            // spell runs either way.
            if (NetworkServer.active)
                KnightSoul.TrySpend(characterBody, SoulCost);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
