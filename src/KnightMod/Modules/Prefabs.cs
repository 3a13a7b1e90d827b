/*
 * Builds the objects a character needs from the game's own prefabs. CreateBodyPrefab clones a
 * template body, copies BodyInfo onto it and parents a copy of the bundle model under it.
 * SetupCharacterModel then finds that model through the ModelLocator, so it must run afterwards.
 * The state-machine helpers first remove the template's machines, then add named ones and point
 * the stun and death components at them. SetupHitBoxGroup turns model transforms into a named hit
 * box group.
 */
using System;
using System.Linq;
using EntityStates;
using KnightMod.Modules.Characters;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace KnightMod.Modules
{
	internal static class Prefabs
	{
		/// <summary>
		/// A copy of the game's template body with the character's tokens, stats and camera, and
		/// the model from the bundle under it.
		/// </summary>
		internal static GameObject CreateBodyPrefab(GameObject model, BodyInfo bodyInfo)
		{
			// The template path comes from bodyNameToClone. For example, "Commando" loads
			// Prefabs/CharacterBodies/CommandoBody, and the clone is named after
			// bodyInfo.bodyName.
			GameObject bodyPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + bodyInfo.bodyNameToClone + "Body"), bodyInfo.bodyName);

			CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
			body.baseNameToken = bodyInfo.bodyNameToken;
			body.subtitleNameToken = bodyInfo.subtitleNameToken;
			body.portraitIcon = bodyInfo.characterPortrait;
			body.bodyColor = bodyInfo.bodyColor;
			body._defaultCrosshairPrefab = bodyInfo.crosshair;
			body.preferredPodPrefab = bodyInfo.podPrefab;

			body.baseMaxHealth = bodyInfo.maxHealth;
			body.baseRegen = bodyInfo.healthRegen;
			body.baseArmor = bodyInfo.armor;
			body.baseDamage = bodyInfo.damage;
			body.baseMoveSpeed = bodyInfo.moveSpeed;
			body.baseJumpCount = bodyInfo.jumpCount;

			// A new camera-params asset is created rather than edited in place. The clone's
			// existing params asset is the same object the template body uses, so editing it would
			// change the template too.
			CharacterCameraParams cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
			cameraParams.pivotVerticalOffset = bodyInfo.cameraParamsVerticalOffset;
			cameraParams.idealLocalCameraPos = new Vector3(0f, 0f, bodyInfo.cameraParamsDepth);
			bodyPrefab.GetComponent<CameraTargetParams>().cameraParams = cameraParams;

			// Copying the model leaves the bundle's asset untouched. With false as the second
			// argument, SetParent keeps the copy's local position, rotation and scale relative to
			// the body.
			Transform modelTransform = PrefabAPI.InstantiateClone(model, model.name, false).transform;
			modelTransform.SetParent(bodyPrefab.transform, false);
			// SetupCharacterModel and the states' GetModelTransform find the model through this
			// reference.
			bodyPrefab.GetComponent<ModelLocator>().modelTransform = modelTransform;

			return bodyPrefab;
		}

		/// <summary>
		/// Renderer infos follow customRendererInfos in order; each takes the renderer of the
		/// locator's child of that name, where the model has one.
		/// </summary>
		internal static CharacterModel SetupCharacterModel(GameObject bodyPrefab, CustomRendererInfo[] customInfos)
		{
			GameObject model = bodyPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;
			CharacterModel characterModel = model.GetComponent<CharacterModel>() ?? model.AddComponent<CharacterModel>();
			ChildLocator childLocator = model.GetComponent<ChildLocator>();

			characterModel.body = bodyPrefab.GetComponent<CharacterBody>();
			// Renderer infos keep the order of customInfos, index for index. A child name the
			// locator lacks gives a null renderer rather than a shorter array.
			characterModel.baseRendererInfos = customInfos.Select(info =>
			{
				// If the model has no ChildLocator, every entry gets a null renderer.
				Transform child = childLocator ? childLocator.FindChild(info.childName) : null;
				return new CharacterModel.RendererInfo
				{
					renderer = child ? child.GetComponent<Renderer>() : null,
					defaultMaterial = info.material,
					defaultShadowCastingMode = ShadowCastingMode.On,
					ignoreOverlays = info.ignoreOverlays
				};
			}).ToArray();

			return characterModel;
		}

		/// <summary>
		/// The display prefab copies the model together with the CharacterModel set up on it.
		/// </summary>
		internal static GameObject CreateDisplayPrefab(string displayPrefabName, GameObject model) => PrefabAPI.InstantiateClone(model, displayPrefabName, false);

		/// <summary>
		/// DestroyImmediate removes the machines at once, so machines added later in the same setup
		/// are not caught by a deferred destroy. The idle lists are emptied so they hold no
		/// destroyed machines. Call this before the Add* helpers, because they append to those
		/// lists.
		/// </summary>
		internal static void ClearEntityStateMachines(GameObject bodyPrefab)
		{
			foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
				UnityEngine.Object.DestroyImmediate(machine);

			bodyPrefab.GetComponent<SetStateOnHurt>().idleStateMachine = new EntityStateMachine[0];
			bodyPrefab.GetComponent<CharacterDeathBehavior>().idleStateMachine = new EntityStateMachine[0];
		}

		/// <summary>
		/// The main machine is the one that stun and death put their states on.
		/// </summary>
		internal static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
		{
			// The main machine itself is never idled on hurt or death. It is the machine that stun
			// and death states are put on.
			EntityStateMachine machine = AddEntityStateMachine(bodyPrefab, machineName, mainStateType, initialStateType, false, false);
			bodyPrefab.GetComponent<SetStateOnHurt>().targetStateMachine = machine;
			bodyPrefab.GetComponent<CharacterDeathBehavior>().deathStateMachine = machine;
		}

		/// <summary>
		/// Null states mean the game's Idle; the flags idle this machine when the body is stunned
		/// and when it dies.
		/// </summary>
		internal static EntityStateMachine AddEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType, bool idleOnHurt, bool idleOnDeath)
		{
			EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
			machine.customName = machineName;
			// A null type stands for Idle. Passing null for both makes a machine that starts in
			// Idle and returns to Idle.
			machine.mainStateType = new SerializableEntityStateType(mainStateType ?? typeof(Idle));
			machine.initialStateType = new SerializableEntityStateType(initialStateType ?? typeof(Idle));

			if (idleOnHurt)
			{
				SetStateOnHurt hurt = bodyPrefab.GetComponent<SetStateOnHurt>();
				// Append builds a new array each time, so machines are listed in the order they
				// were added.
				hurt.idleStateMachine = hurt.idleStateMachine.Append(machine).ToArray();
			}
			if (idleOnDeath)
			{
				CharacterDeathBehavior death = bodyPrefab.GetComponent<CharacterDeathBehavior>();
				death.idleStateMachine = death.idleStateMachine.Append(machine).ToArray();
			}
			return machine;
		}

		/// <summary>
		/// Each transform receives its own HitBox component. The group goes on the model object,
		/// because BaseState.FindHitBoxGroup looks for groups by name among the model transform's
		/// components.
		/// </summary>
		internal static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params Transform[] hitboxTransforms)
		{
			HitBoxGroup hitBoxGroup = modelPrefab.AddComponent<HitBoxGroup>();
			hitBoxGroup.groupName = hitBoxGroupName;
			hitBoxGroup.hitBoxes = hitboxTransforms.Select(box => box.gameObject.AddComponent<HitBox>()).ToArray();
		}
	}
}
