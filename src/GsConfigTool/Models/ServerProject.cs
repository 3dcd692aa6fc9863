/*
 * Describes a saved server project: its identity, target game, settings kept as one JSON string,
 * UTC timestamps, and two labels derived from the game.
 */
namespace GsConfigTool.Models;

public class ServerProject
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public GameType Game { get; set; }
    /// <summary>
    /// Starts as an empty JSON object rather than an empty string.
    /// </summary>
    public string ConfigJson { get; set; } = "{}";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

    // For display purposes
    public string GameDisplayName => Game switch
    {
        GameType.ArkSurvivalEvolved => "ARK: Survival Evolved",
        GameType.ArkSurvivalAscended => "ARK: Survival Ascended",
        GameType.Palworld => "Palworld",
        _ => "Unknown"
    };

    /// <summary>
    /// Recomputed from Game on every read; a value with no arm yields "?".
    /// </summary>
    public string GameShortName => Game switch
    {
        GameType.ArkSurvivalEvolved => "ASE",
        GameType.ArkSurvivalAscended => "ASA",
        GameType.Palworld => "PW",
        _ => "?"
    };
}
