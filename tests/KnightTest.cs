/*
 * Base class for the Knight tests. One static start-up loads the mod and keeps its content pack,
 * and each test instance spawns bodies through Spawn and destroys them in Dispose. The helpers
 * advance time in ticks of Time.fixedDeltaTime and read a body's machines, skills, motor, input,
 * soul and damage taken. Tests run one at a time, as the assembly attribute requires, because the
 * scene list, the content pack and the clock are shared statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KnightMod;
using KnightMod.Survivors.Knight;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KnightMod.Tests
{
	// One start for the whole run, as the loader and the game do it; each test spawns its own
	// bodies and removes them after.
	public abstract class KnightTest : IDisposable
	{
		protected static readonly ContentPack pack = Start();
		protected static GameObject bodyPrefab => pack.bodyPrefabs.First(b => b.name == "KnightBody");
		private readonly List<GameObject> spawned = new List<GameObject>();

		private static ContentPack Start()
		{
			// Set before the plugin wakes, so anything that reads the flag during start-up sees a
			// server.
			NetworkServer.active = true;
			// AddComponent runs KnightPlugin's Awake inside this call, before the content packs
			// are collected.
			new GameObject("BepInEx_Manager").AddComponent<KnightPlugin>();
			ContentManager.CollectContentPacks();
			return ContentManager.allLoadedContentPacks.First(p => p.identifier == KnightPlugin.MODUID);
		}

		protected GameObject Spawn(GameObject prefab, Vector3 position, TeamIndex team, bool grounded = true)
		{
			GameObject body = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
			body.GetComponent<TeamComponent>().teamIndex = team;
			body.GetComponent<CharacterMotor>().isGrounded = grounded;
			spawned.Add(body);
			return body;
		}

		protected GameObject Knight(bool grounded = true) => Spawn(bodyPrefab, Vector3.zero, TeamIndex.Player, grounded);
		protected GameObject Enemy(float x, float y, float z) => Spawn(bodyPrefab, new Vector3(x, y, z), TeamIndex.Monster);

		public void Dispose()
		{
			// Only bodies made through Spawn are removed; projectiles and other copies stay in the
			// scene unless the test destroys them.
			foreach (GameObject body in spawned) UnityEngine.Object.Destroy(body);
		}

		protected static void Tick(float seconds)
		{
			// Rounds to whole ticks: 0.5 s gives 25 ticks and 0.92 s gives 46.
			for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++) Time.Tick();
		}

		// Ticks until the condition holds and gives the time that took.
		protected static float TickUntil(Func<bool> done)
		{
			int ticks = 0;
			// The condition is checked before each tick, so one that already holds gives 0. After
			// 1000 ticks (20 s) it gives up without failing and leaves that to the caller's
			// assert.
			while (!done() && ticks < 1000) { Time.Tick(); ticks++; }
			return ticks * Time.fixedDeltaTime;
		}

		protected static EntityStateMachine Machine(GameObject body, string name) => body.GetComponents<EntityStateMachine>().First(m => m.customName == name);
		protected static SkillLocator Skills(GameObject body) => body.GetComponent<SkillLocator>();
		protected static CharacterMotor Motor(GameObject body) => body.GetComponent<CharacterMotor>();
		protected static InputBankTest Input(GameObject body) => body.GetComponent<InputBankTest>();
		/// <summary>
		/// Damage taken is max health minus current health, so an unhurt body reads 0.
		/// </summary>
		protected static float Damage(GameObject body) => body.GetComponent<CharacterBody>().maxHealth - body.GetComponent<HealthComponent>().health;
		protected static int Soul(GameObject body) => KnightSoul.Get(body.GetComponent<CharacterBody>());
		protected static void GiveSoul(GameObject body, int amount) => KnightSoul.Add(body.GetComponent<CharacterBody>(), amount);

		protected static void Pick(GenericSkill skill, string skillName) =>
			skill.SetBaseSkill(skill.skillFamily.variants.First(v => v.skillDef.skillName == skillName).skillDef);

		// Within the fixed tick that first reaches the expected time.
		protected static void AssertAt(float expected, float actual) => Assert.InRange(actual, expected - 1e-3f, expected + Time.fixedDeltaTime + 1e-3f);

		protected static void AssertVector(Vector3 expected, Vector3 actual)
		{
			Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
		}
	}
}
