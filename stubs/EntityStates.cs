// Stand-in for the game's state machines, skills and attacks (RoR2, RoR2.Skills, EntityStates),
// which can't be had here: states tick on the fixed step, skills spend and recharge stock, and
// attacks hit the other team's spawned bodies.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
	public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

	public struct SerializableEntityStateType
	{
		public Type stateType;
		public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
		internal EntityState Instantiate() => (EntityState)Activator.CreateInstance(stateType);
	}

	public class EntityState
	{
		public RoR2.EntityStateMachine outer;
		public float fixedAge { get; protected set; }

		protected GameObject gameObject => outer.gameObject;
		protected Transform transform => outer.transform;
		// The stand-in host owns every body it spawns.
		protected bool isAuthority => true;
		protected RoR2.CharacterBody characterBody => gameObject.GetComponent<RoR2.CharacterBody>();
		protected RoR2.CharacterMotor characterMotor => gameObject.GetComponent<RoR2.CharacterMotor>();
		protected RoR2.InputBankTest inputBank => gameObject.GetComponent<RoR2.InputBankTest>();
		protected RoR2.CharacterDirection characterDirection => gameObject.GetComponent<RoR2.CharacterDirection>();
		protected RoR2.HealthComponent healthComponent => gameObject.GetComponent<RoR2.HealthComponent>();

		public virtual void OnEnter() { }
		public virtual void OnExit() { }
		public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
		public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
		public virtual void OnSerialize(NetworkWriter writer) { }
		public virtual void OnDeserialize(NetworkReader reader) { }

		protected Transform GetModelTransform() => gameObject.GetComponent<RoR2.ModelLocator>()?.modelTransform;

		protected Animator GetModelAnimator()
		{
			Transform model = GetModelTransform();
			return model ? model.GetComponent<Animator>() : null;
		}

		// Nothing is drawn, so animations are not played.
		protected void PlayAnimation(string layerName, string animationStateName) { }
		protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) { }
		protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) { }

		protected RoR2.TeamIndex GetTeam() => RoR2.TeamComponent.GetObjectTeam(gameObject);
		protected Ray GetAimRay() => new Ray(inputBank.aimOrigin, inputBank.aimDirection);
	}

	public class BaseState : EntityState
	{
		protected struct HitStopCachedState
		{
			public Vector3 characterVelocity;
			public string playbackName;
			public float playbackRate;
		}

		protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;

		public override void OnEnter()
		{
			base.OnEnter();
			if (!characterBody) return;
			attackSpeedStat = characterBody.attackSpeed;
			damageStat = characterBody.damage;
			critStat = characterBody.crit;
			moveSpeedStat = characterBody.moveSpeed;
		}

		protected bool RollCrit() => RoR2.Util.CheckRoll(critStat);

		protected RoR2.HitBoxGroup FindHitBoxGroup(string groupName)
		{
			Transform model = GetModelTransform();
			return model ? model.GetComponents<RoR2.HitBoxGroup>().FirstOrDefault(g => g.groupName == groupName) : null;
		}

		// Aim mode and recoil move the camera and the model only, which are not kept here.
		protected void StartAimMode(float duration) { }
		protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }

		protected HitStopCachedState CreateHitStopCachedState(RoR2.CharacterMotor motor, Animator animator, string playbackRateAnimationParameter) => new HitStopCachedState
		{
			characterVelocity = motor ? motor.velocity : Vector3.zero,
			playbackName = playbackRateAnimationParameter,
			playbackRate = animator ? animator.GetFloat(playbackRateAnimationParameter) : 1f
		};

		protected void ConsumeHitStopCachedState(HitStopCachedState hitStopCachedState, RoR2.CharacterMotor motor, Animator animator)
		{
			if (motor) motor.velocity = hitStopCachedState.characterVelocity;
			if (animator) animator.SetFloat(hitStopCachedState.playbackName, hitStopCachedState.playbackRate);
		}
	}

	public class BaseSkillState : BaseState { }
	public class Idle : EntityState { }
	public class GenericCharacterMain : BaseState { }
	public class SpawnTeleporterState : BaseState { }
}

namespace RoR2
{
	public class EntityStateMachine : MonoBehaviour
	{
		public string customName;
		public SerializableEntityStateType initialStateType, mainStateType;
		public EntityState state { get; private set; }
		private EntityState nextState;

		private void Awake()
		{
			state = nextState = null;
			if (initialStateType.stateType != null) SetState(initialStateType.Instantiate());
		}

		private void FixedUpdate()
		{
			if (nextState != null) SetState(nextState);
			state?.FixedUpdate();
		}

		public void SetState(EntityState newState)
		{
			nextState = null;
			state?.OnExit();
			state = newState;
			newState.outer = this;
			newState.OnEnter();
		}

		public void SetNextState(EntityState newNextState) => nextState = newNextState;
		public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());
		public bool CanInterruptState(InterruptPriority interruptPriority) => nextState == null && (state == null || state.GetMinimumInterruptPriority() <= interruptPriority);

		public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
		{
			if (!CanInterruptState(interruptPriority)) return false;
			SetNextState(newNextState);
			return true;
		}
	}

	public class GenericSkill : MonoBehaviour
	{
		public SkillFamily skillFamily;
		public SkillDef skillDef { get; private set; }
		public SkillDef.BaseSkillInstanceData skillInstanceData;
		public int stock;
		public float rechargeStopwatch;

		public CharacterBody characterBody => GetComponent<CharacterBody>();
		public EntityStateMachine stateMachine => GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == skillDef.activationStateMachineName);

		private void Awake()
		{
			if (skillFamily) SetBaseSkill(skillFamily.defaultSkillDef);
		}

		public void SetBaseSkill(SkillDef newSkillDef)
		{
			skillDef = newSkillDef;
			skillInstanceData = newSkillDef.OnAssigned(this);
			if (newSkillDef.fullRestockOnAssign) stock = newSkillDef.baseMaxStock;
		}

		public bool ExecuteIfReady()
		{
			if (!skillDef.CanExecute(this)) return false;
			skillDef.OnExecute(this);
			return true;
		}

		// Stock comes back one charge at a time, each after the recharge interval.
		private void FixedUpdate()
		{
			if (!skillDef) return;
			if (stock < skillDef.baseMaxStock && (rechargeStopwatch += Time.fixedDeltaTime) >= skillDef.baseRechargeInterval)
			{
				stock = Math.Min(skillDef.baseMaxStock, stock + skillDef.rechargeStock);
				rechargeStopwatch = 0f;
			}
			skillDef.OnFixedUpdate(this);
		}
	}

	// Hits each other-team body once, while its core lies inside one of the group's boxes.
	public class OverlapAttack
	{
		public GameObject attacker, inflictor, hitEffectPrefab;
		public TeamIndex teamIndex;
		public float damage, procCoefficient = 1f, pushAwayForce;
		public DamageType damageType;
		public HitBoxGroup hitBoxGroup;
		public bool isCrit;
		private readonly List<HealthComponent> ignoredHealthComponentList = new List<HealthComponent>();

		/// <summary>
		/// The DamageInfo built here carries only attacker, inflictor, damage and crit. The game's
		/// OverlapAttack also passes on procCoefficient, damageType and pushAwayForce with each
		/// hit, and spawns hitEffectPrefab.
		/// </summary>
		public bool Fire()
		{
			bool hit = false;
			foreach (HealthComponent victim in HealthComponent.all)
			{
				if (ignoredHealthComponentList.Contains(victim) || TeamComponent.GetObjectTeam(victim.gameObject) == teamIndex
					|| !hitBoxGroup.hitBoxes.Any(box => box.Contains(victim.body.corePosition))) continue;
				ignoredHealthComponentList.Add(victim);
				DamageInfo damageInfo = new DamageInfo { attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit };
				R2API.DamageAPI.CopyModdedDamageTypes(this, damageInfo);
				victim.TakeDamage(damageInfo);
				hit = true;
			}
			return hit;
		}
	}

	// Full damage to each other-team body whose core lies within the radius.
	public class BlastAttack
	{
		public enum FalloffModel { None, Linear, SweetSpot }
		public GameObject attacker, inflictor;
		public TeamIndex teamIndex;
		public Vector3 position, bonusForce;
		public float radius, baseDamage, procCoefficient, baseForce;
		public FalloffModel falloffModel;
		public bool crit;
		public AttackerFiltering attackerFiltering;

		/// <summary>
		/// This stub ignores falloffModel, baseForce, bonusForce, procCoefficient and
		/// attackerFiltering. In the game, a Linear or SweetSpot falloff lowers the damage dealt
		/// farther from the blast position.
		/// </summary>
		public void Fire()
		{
			foreach (HealthComponent victim in HealthComponent.all)
				if (TeamComponent.GetObjectTeam(victim.gameObject) != teamIndex && Vector3.Distance(victim.body.corePosition, position) <= radius)
					victim.TakeDamage(new DamageInfo { attacker = attacker, inflictor = inflictor, damage = baseDamage, crit = crit });
		}
	}
}

namespace RoR2.Skills
{
	public class SkillDef : ScriptableObject
	{
		public class BaseSkillInstanceData { }

		public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
		public Sprite icon;
		public SerializableEntityStateType activationState;
		public InterruptPriority interruptPriority;
		public float baseRechargeInterval;
		public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
		public bool fullRestockOnAssign = true, mustKeyPress, isCombatSkill, canceledFromSprinting, cancelSprintingOnActivation, forceSprintDuringState;

		public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;
		public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
		public bool CanExecute(GenericSkill skillSlot) => IsReady(skillSlot) && skillSlot.stateMachine && skillSlot.stateMachine.CanInterruptState(interruptPriority);
		protected virtual EntityState InstantiateNextState(GenericSkill skillSlot) => activationState.Instantiate();

		public virtual void OnExecute(GenericSkill skillSlot)
		{
			skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
			if (cancelSprintingOnActivation) skillSlot.characterBody.isSprinting = false;
			skillSlot.stock -= stockToConsume;
		}

		public virtual void OnFixedUpdate(GenericSkill skillSlot) { }
	}

	// Each execution hands the next step to the state; the chain starts over once the slot's
	// machine has been out of the skill's state for longer than the grace time.
	public class SteppedSkillDef : SkillDef
	{
		public interface IStepSetter { void SetStep(int i); }

		public class InstanceData : BaseSkillInstanceData
		{
			public int step;
			public float graceStopwatch;
		}

		public int stepCount = 2;
		public float stepGraceDuration = 0.1f;

		public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => new InstanceData();

		protected override EntityState InstantiateNextState(GenericSkill skillSlot)
		{
			EntityState state = base.InstantiateNextState(skillSlot);
			(state as IStepSetter)?.SetStep(((InstanceData)skillSlot.skillInstanceData).step);
			return state;
		}

		public override void OnExecute(GenericSkill skillSlot)
		{
			base.OnExecute(skillSlot);
			InstanceData data = (InstanceData)skillSlot.skillInstanceData;
			data.step = (data.step + 1) % stepCount;
			data.graceStopwatch = 0f;
		}

		public override void OnFixedUpdate(GenericSkill skillSlot)
		{
			InstanceData data = (InstanceData)skillSlot.skillInstanceData;
			if (skillSlot.stateMachine.state?.GetType() == activationState.stateType) data.graceStopwatch = 0f;
			else if ((data.graceStopwatch += Time.fixedDeltaTime) > stepGraceDuration) data.step = 0;
		}
	}

	public class SkillFamily : ScriptableObject
	{
		public struct Variant
		{
			public SkillDef skillDef;
		}

		public Variant[] variants = new Variant[0];
		public uint defaultVariantIndex;
		public SkillDef defaultSkillDef => variants[defaultVariantIndex].skillDef;
	}
}
