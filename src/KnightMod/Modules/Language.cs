using R2API;

namespace KnightMod.Modules
{
	internal static class Language
	{
		// Added with no language, so it is the English text and the fallback of the others.
		internal static void Add(string token, string text) => LanguageAPI.Add(token, text);
	}

	internal static class Tokens
	{
		// The game looks an achievement's texts up under these tokens.
		internal static string GetAchievementNameToken(string identifier) => $"ACHIEVEMENT_{identifier.ToUpperInvariant()}_NAME";
		internal static string GetAchievementDescriptionToken(string identifier) => $"ACHIEVEMENT_{identifier.ToUpperInvariant()}_DESCRIPTION";
	}
}
