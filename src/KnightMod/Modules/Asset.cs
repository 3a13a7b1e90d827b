/*
 * Loads the mod's asset bundle from the folder the plug-in was loaded from, and loads the game's
 * crosshair prefabs and bundle materials by name. A helper switches a material's back-face
 * culling.
 */
using System.IO;
using RoR2;
using UnityEngine;
using UnityEngine.Rendering;

namespace KnightMod.Modules
{
	internal static class Asset
	{
		// The bundle ships beside the plug-in's dll.
		internal static AssetBundle LoadAssetBundle(string bundleName) =>
			AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(KnightPlugin.instance.Info.Location), bundleName));

		/// <summary>
		/// The name is only the prefix. For example, "Standard" loads
		/// Prefabs/Crosshair/StandardCrosshair.
		/// </summary>
		internal static GameObject LoadCrosshair(string crosshairName) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
	}

	internal static class Materials
	{
		internal static Material LoadMaterial(AssetBundle assetBundle, string materialName) => assetBundle.LoadAsset<Material>(materialName);

		// false draws both faces; true culls the back ones.
		internal static void SetCull(Material material, bool cull) => material.SetInt("_Cull", (int)(cull ? CullMode.Back : CullMode.Off));
	}
}
