/*
 * Serves ARK engram and loot-container lists read from JSON files embedded in the assembly. Each
 * list is loaded once, on first access to Engrams or LootContainers, through a Lazy wrapper. That
 * result is reused for the life of the process. The two ForGame methods filter the cached lists by
 * their GameType text and return a new list on each call.
 */
using System.IO;
using System.Reflection;
using System.Text.Json;
using GsConfigTool.Models;

namespace GsConfigTool.Services;

/// <summary>
/// Loads the ARK engram compendium from embedded resources.
/// </summary>
public static class EngramLibraryService
{
    /// <summary>
    /// Lazy&lt;T&gt; in its default mode runs the loader at most once, even under concurrent first
    /// access. An empty result from a failed load is cached as well and never retried.
    /// </summary>
    private static readonly Lazy<IReadOnlyList<ArkEngram>> _engrams =
        new(LoadEngrams);

    private static readonly Lazy<IReadOnlyList<ArkLootContainer>> _lootContainers =
        new(LoadLootContainers);

    public static IReadOnlyList<ArkEngram> Engrams => _engrams.Value;
    public static IReadOnlyList<ArkLootContainer> LootContainers => _lootContainers.Value;

    /// <summary>Returns engrams compatible with the given game type.</summary>
    public static IReadOnlyList<ArkEngram> GetEngramsForGame(GameType gameType)
    {
        // Entries tagged Both always match, while ASE and ASA match only their own game type; e.g.
        // an ASA entry is left out for ArkSurvivalEvolved. Any other GameType value gets just the
        // Both entries.
        return Engrams.Where(e =>
            e.GameType == "Both" ||
            (gameType == GameType.ArkSurvivalEvolved && e.GameType == "ASE") ||
            (gameType == GameType.ArkSurvivalAscended && e.GameType == "ASA")
        ).ToList();
    }

    /// <summary>Returns loot containers compatible with the given game type.</summary>
    public static IReadOnlyList<ArkLootContainer> GetLootContainersForGame(GameType gameType)
    {
        return LootContainers.Where(c =>
            c.GameType == "Both" ||
            (gameType == GameType.ArkSurvivalEvolved && c.GameType == "ASE") ||
            (gameType == GameType.ArkSurvivalAscended && c.GameType == "ASA")
        ).ToList();
    }

    private static IReadOnlyList<ArkEngram> LoadEngrams()
    {
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "GsConfigTool.Data.ArkEngrams.json";
            using var stream = assembly.GetManifestResourceStream(resourceName);
            // A missing resource, a JSON null, or any exception while reading or deserializing
            // gives an empty list instead of an error.
            if (stream == null) return Array.Empty<ArkEngram>();

            using var reader = new StreamReader(stream);
            var json = reader.ReadToEnd();
            var result = JsonSerializer.Deserialize<IReadOnlyList<ArkEngram>>(json);
            return result ?? Array.Empty<ArkEngram>();
        }
        catch
        {
            return Array.Empty<ArkEngram>();
        }
    }

    private static IReadOnlyList<ArkLootContainer> LoadLootContainers()
    {
        try
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = "GsConfigTool.Data.ArkLootContainers.json";
            using var stream = assembly.GetManifestResourceStream(resourceName);
            if (stream == null) return Array.Empty<ArkLootContainer>();

            using var reader = new StreamReader(stream);
            var json = reader.ReadToEnd();
            var result = JsonSerializer.Deserialize<IReadOnlyList<ArkLootContainer>>(json);
            return result ?? Array.Empty<ArkLootContainer>();
        }
        catch
        {
            return Array.Empty<ArkLootContainer>();
        }
    }
}

/// <summary>Represents a single ARK engram / recipe entry from the compendium.</summary>
public class ArkEngram
{
    public string DisplayName { get; set; } = "";
    public string ClassName { get; set; } = "";
    public string Category { get; set; } = "";
    public int PointsCost { get; set; }
    public int LevelRequirement { get; set; }
    /// <summary>
    /// Entries whose JSON omits GameType keep Both and therefore appear for every game.
    /// </summary>
    public string GameType { get; set; } = "Both";
}

/// <summary>Represents a loot crate / supply drop entry.</summary>
public class ArkLootContainer
{
    public string DisplayName { get; set; } = "";
    public string ClassName { get; set; } = "";
    public string GameType { get; set; } = "Both";
}
