// The stand-in host: does what the loader and the game do for the mod, then plays the Knight a little.
using System;
using System.Linq;
using KnightMod;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

// Set before the plug-in exists, so everything that follows runs as it would on the server.
NetworkServer.active = true;
// Unity runs Awake as soon as the component is added. That builds the Knight and registers its
// content pack provider, so this line must come before CollectContentPacks.
new GameObject("BepInEx_Manager").AddComponent<KnightPlugin>();
ContentManager.CollectContentPacks();

// First throws if no loaded pack carries the mod's identifier.
ContentPack pack = ContentManager.allLoadedContentPacks.First(p => p.identifier == KnightPlugin.MODUID);
// Index 0 is the first survivor the plug-in listed.
SurvivorDef survivor = pack.survivorDefs[0];
CharacterBody prefabBody = survivor.bodyPrefab.GetComponent<CharacterBody>();
foreach (string language in new[] { "en", "pt-BR" })
	Console.WriteLine($"{language}: {Language.GetString(survivor.displayNameToken, language)}, {Language.GetString(prefabBody.subtitleNameToken, language)}");

SkillLocator prefabSkills = survivor.bodyPrefab.GetComponent<SkillLocator>();
// Each slot prints the skillName of every variant in its family, in the order the variants were
// added.
foreach ((string slot, GenericSkill skill) in new[] { ("primary", prefabSkills.primary), ("secondary", prefabSkills.secondary), ("utility", prefabSkills.utility), ("special", prefabSkills.special) })
	Console.WriteLine($"{slot}: {string.Join(", ", skill.skillFamily.variants.Select(v => v.skillDef.skillName))}");
Console.WriteLine($"states: {string.Join(", ", pack.entityStateTypes.Select(t => t.Name))}");
Console.WriteLine($"buff: {pack.buffDefs[0].name}; projectile: {pack.projectilePrefabs[0].name}; master: {pack.masterPrefabs[0].name}; unlockable: {pack.unlockableDefs[0].cachedName}");

// The Knight and a second copy stand on opposite teams, 1.5 units apart along z, so the Knight's
// attacks count the copy as a target.
GameObject knight = UnityEngine.Object.Instantiate(survivor.bodyPrefab, Vector3.zero, Quaternion.identity);
knight.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
knight.GetComponent<CharacterMotor>().isGrounded = true;
GameObject enemy = UnityEngine.Object.Instantiate(survivor.bodyPrefab, new Vector3(0f, 0f, 1.5f), Quaternion.identity);
enemy.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
HealthComponent enemyHealth = enemy.GetComponent<HealthComponent>();
CharacterBody body = knight.GetComponent<CharacterBody>();
SkillLocator skills = knight.GetComponent<SkillLocator>();

// A press, then the game's fixed ticks for the given time.
void Press(GenericSkill skill, float seconds)
{
	skill.ExecuteIfReady();
	// Ticks until the summed step reaches the given time. At a 0.02 step, half a second is about
	// 25 ticks, and float rounding of the sum can add one more.
	for (float t = 0f; t < seconds; t += Time.fixedDeltaTime) Time.Tick();
}

// Three primary presses, each followed by half a second of ticks. After each, the count of
// buffDefs[0] stacks and the copy's health are printed.
for (int swing = 1; swing <= 3; swing++)
{
	Press(skills.primary, 0.5f);
	Console.WriteLine($"swing {swing}: SOUL {body.GetBuffCount(pack.buffDefs[0])}, enemy health {enemyHealth.health:0.##}");
}
Press(skills.secondary, 0.5f);
// Unity names spawned copies with a "(Clone)" suffix. If no such object is found, Find returns
// null and the next line prints "nothing".
GameObject projectile = GameObject.Find(pack.projectilePrefabs[0].name + "(Clone)");
Console.WriteLine($"Vengeful Spirit: SOUL {body.GetBuffCount(pack.buffDefs[0])}, fired {(projectile ? projectile.name : "nothing")}");
