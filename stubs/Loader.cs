// Stand-in for the BepInEx loader and for R2API, which can't be had here: the plug-in base with its
// logger, and the language, damage-type and prefab helpers that the mod calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx.Logging;
using RoR2;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public readonly string GUID, Name, Version;
		public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute
	{
		public readonly string DependencyGUID;
		public BepInDependency(string DependencyGUID) { this.DependencyGUID = DependencyGUID; }
	}

	public class PluginInfo
	{
		public string Location;
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		protected ManualLogSource Logger { get; }
		public PluginInfo Info { get; }

		protected BaseUnityPlugin()
		{
			Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
			Info = new PluginInfo { Location = GetType().Assembly.Location };
		}
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		public string SourceName { get; }
		public ManualLogSource(string sourceName) { SourceName = sourceName; }
		public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName}] {data}");
		public void LogError(object data) => Console.WriteLine($"[Error  :{SourceName}] {data}");
	}
}

namespace R2API
{
	public static class LanguageAPI
	{
		private static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

		// A token added with no language serves every language that lacks its own.
		public static void Add(string key, string value) => Add(key, value, "generic");

		public static void Add(string key, string value, string language)
		{
			if (!languages.TryGetValue(language, out Dictionary<string, string> tokens)) languages[language] = tokens = new Dictionary<string, string>();
			tokens[key] = value;
		}

		internal static string Get(string key, string language)
		{
			foreach (string name in new[] { language, "generic" })
				if (languages.TryGetValue(name, out Dictionary<string, string> tokens) && tokens.TryGetValue(key, out string value)) return value;
			return null;
		}
	}

	public static class DamageAPI
	{
		public enum ModdedDamageType { }

		private static int reserved;
		private static readonly ConditionalWeakTable<object, HashSet<ModdedDamageType>> tags = new ConditionalWeakTable<object, HashSet<ModdedDamageType>>();

		public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)reserved++;
		public static void AddModdedDamageType(OverlapAttack overlapAttack, ModdedDamageType moddedDamageType) => tags.GetOrCreateValue(overlapAttack).Add(moddedDamageType);
		public static bool HasModdedDamageType(DamageInfo damageInfo, ModdedDamageType moddedDamageType) => tags.TryGetValue(damageInfo, out HashSet<ModdedDamageType> set) && set.Contains(moddedDamageType);

		// The game hands an attack's tags on to the damage of each of its hits.
		internal static void CopyModdedDamageTypes(object from, object to)
		{
			if (tags.TryGetValue(from, out HashSet<ModdedDamageType> set)) tags.GetOrCreateValue(to).UnionWith(set);
		}
	}

	public static class PrefabAPI
	{
		// A prefab copy is not spawned: it stays out of the scene and does not wake.
		public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true) => GameObject.Copy(g, nameToSet, false);
	}
}
