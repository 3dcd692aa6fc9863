/*
 * Supplies ready-made server presets through two static methods, each building a list of
 * ServerTemplate objects: one fills Settings with ArkServerSettings, the other fills PalSettings.
 * Both methods are expression-bodied, so every call constructs new templates and new settings
 * objects, and a caller can change a returned preset without affecting later calls. Each preset
 * begins from its settings class's defaults and overrides only what its object initializer names.
 * Names and descriptions are German display text.
 */
using GsConfigTool.Models;

namespace GsConfigTool.Services;

/// <summary>
/// Holds no fields and caches nothing; adding a preset means adding another object initializer to a
/// list. A property not named keeps its class default: the hardcore preset sets eleven properties
/// and leaves ResourcesRespawnPeriodMultiplier and every breeding factor at 1.0. Some initializers
/// restate defaults, such as casual's DayCycleSpeedScale = 1f and OverrideOfficialDifficulty = 5f,
/// or competitive's PvE = false and MaxTamedDinos = 5000; those values then stay fixed in the
/// preset if the model default changes.
/// </summary>
public static class TemplateService
{
    // ARK templates
    public static IReadOnlyList<ServerTemplate> GetArkTemplates() =>
    [
        new ServerTemplate
        {
            // The first preset is a plain constructor call, so it matches the model defaults
            // exactly. The boosted presets move factors in two directions: gains rise above 1
            // while periods, intervals and baby food consumption drop below it. For example, the
            // 10x preset pairs XPMultiplier 10 with ResourcesRespawnPeriodMultiplier 0.1 and
            // MatingIntervalMultiplier 0.1, while the hardcore preset cuts XP, taming and harvest
            // to 0.5. No preset sets a list, Cluster or RCON, so those keep their empty or default
            // state.
            Name = "Vanilla (Standard)",
            Description = "Genau wie die offiziellen ARK-Server – keine Änderungen an den Raten.",
            Settings = new ArkServerSettings()
        },
        new ServerTemplate
        {
            Name = "Casual PvE (5x)",
            Description = "Entspanntes PvE-Erlebnis mit erhöhten Raten für Solo- und Kleingruppen-Spieler.",
            Settings = new ArkServerSettings
            {
                PvE = true,
                XPMultiplier = 5f,
                TamingSpeedMultiplier = 5f,
                HarvestAmountMultiplier = 5f,
                ResourcesRespawnPeriodMultiplier = 0.5f,
                MatingIntervalMultiplier = 0.5f,
                EggHatchSpeedMultiplier = 10f,
                BabyMatureSpeedMultiplier = 10f,
                BabyFoodConsumptionSpeedMultiplier = 0.5f,
                DayCycleSpeedScale = 1f,
                OverrideOfficialDifficulty = 5f,
                DisableStructureDecayPvE = true,
                MaxNumberOfPlayersInTribe = 10,
                GlobalSpoilingTimeMultiplier = 3f,
                GlobalItemDecompositionTimeMultiplier = 3f,
                MaxTamedDinos = 10000
            }
        },
        new ServerTemplate
        {
            Name = "10x Boosted",
            Description = "Stark geboosteter Server – ideal für schnelles Vorankommen.",
            Settings = new ArkServerSettings
            {
                XPMultiplier = 10f,
                TamingSpeedMultiplier = 10f,
                HarvestAmountMultiplier = 10f,
                ResourcesRespawnPeriodMultiplier = 0.1f,
                MatingIntervalMultiplier = 0.1f,
                EggHatchSpeedMultiplier = 25f,
                BabyMatureSpeedMultiplier = 25f,
                BabyFoodConsumptionSpeedMultiplier = 0.25f,
                BabyImprintAmountMultiplier = 3f,
                OverrideOfficialDifficulty = 10f,
                DifficultyOffset = 1.0f,
                MaxTamedDinos = 15000,
                GlobalSpoilingTimeMultiplier = 5f,
                GlobalItemDecompositionTimeMultiplier = 5f,
                UnlockAllEngrams = true
            }
        },
        new ServerTemplate
        {
            Name = "Competitive PvP",
            Description = "Ausgewogener PvP-Server mit leicht erhöhten Raten und harter Spielmechanik.",
            Settings = new ArkServerSettings
            {
                PvE = false,
                XPMultiplier = 3f,
                TamingSpeedMultiplier = 3f,
                HarvestAmountMultiplier = 3f,
                ResourcesRespawnPeriodMultiplier = 0.5f,
                MatingIntervalMultiplier = 0.5f,
                EggHatchSpeedMultiplier = 5f,
                BabyMatureSpeedMultiplier = 5f,
                BabyFoodConsumptionSpeedMultiplier = 0.5f,
                OverrideOfficialDifficulty = 6f,
                DifficultyOffset = 1.0f,
                PreventOfflinePvP = true,
                MaxNumberOfPlayersInTribe = 6,
                MaxTamedDinos = 5000
            }
        },
        new ServerTemplate
        {
            Name = "Hardcore Survival",
            Description = "Hardcore-Modus – Tod ist permanent, alles auf erschwertem Schwierigkeitsgrad.",
            Settings = new ArkServerSettings
            {
                ServerHardcore = true,
                PvE = false,
                XPMultiplier = 0.5f,
                TamingSpeedMultiplier = 0.5f,
                HarvestAmountMultiplier = 0.5f,
                DinoDamageMultiplier = 2f,
                DinoResistanceMultiplier = 0.5f,
                OverrideOfficialDifficulty = 10f,
                DifficultyOffset = 1.0f,
                PlayerDamageMultiplier = 0.75f,
                PlayerResistanceMultiplier = 0.75f
            }
        },
        new ServerTemplate
        {
            Name = "Singleplayer / Offline (Boosted)",
            Description = "Optimiert für Solo-Spieler – sehr hohe Raten für ein vollständiges Erlebnis ohne Grind.",
            Settings = new ArkServerSettings
            {
                PvE = true,
                XPMultiplier = 15f,
                TamingSpeedMultiplier = 20f,
                HarvestAmountMultiplier = 10f,
                ResourcesRespawnPeriodMultiplier = 0.1f,
                MatingIntervalMultiplier = 0.01f,
                EggHatchSpeedMultiplier = 50f,
                BabyMatureSpeedMultiplier = 50f,
                BabyFoodConsumptionSpeedMultiplier = 0.1f,
                BabyImprintAmountMultiplier = 10f,
                OverrideOfficialDifficulty = 5f,
                DisableStructureDecayPvE = true,
                UnlockAllEngrams = true,
                MaxTamedDinos = 20000,
                GlobalSpoilingTimeMultiplier = 10f
            }
        }
    ];

    // Palworld templates
    public static IReadOnlyList<ServerTemplate> GetPalworldTemplates() =>
    [
        new ServerTemplate
        {
            // The first preset in this list likewise uses PalworldServerSettings as constructed.
            // DeathPenalty is assigned plain strings ("Item", "None", "ItemAndEquipment"), so the
            // compiler checks neither their spelling nor any allowed set. The casual preset moves
            // day and night speed in opposite directions, to 0.5 and 2, and the 10x preset sets
            // BuildObjectDeteriorationDamageRate to 0.
            Name = "Vanilla (Standard)",
            Description = "Offizielle Standardeinstellungen.",
            PalSettings = new PalworldServerSettings()
        },
        new ServerTemplate
        {
            Name = "Casual (5x)",
            Description = "Entspanntes Spielerlebnis mit geboosteten Raten.",
            PalSettings = new PalworldServerSettings
            {
                ExpRate = 5f,
                PalCaptureRate = 3f,
                PalSpawnNumRate = 1.5f,
                CollectionDropRate = 3f,
                EnemyDropItemRate = 3f,
                DayTimeSpeedRate = 0.5f,
                NightTimeSpeedRate = 2f,
                DeathPenalty = "Item"
            }
        },
        new ServerTemplate
        {
            Name = "10x Boosted",
            Description = "Stark geboosteter Server für schnelles Vorankommen.",
            PalSettings = new PalworldServerSettings
            {
                ExpRate = 10f,
                PalCaptureRate = 5f,
                PalSpawnNumRate = 2f,
                CollectionDropRate = 10f,
                CollectionObjectRespawnSpeedRate = 5f,
                EnemyDropItemRate = 10f,
                DeathPenalty = "None",
                BuildObjectDeteriorationDamageRate = 0f
            }
        },
        new ServerTemplate
        {
            Name = "PvP Competitive",
            Description = "Ausgewogener PvP-Server.",
            PalSettings = new PalworldServerSettings
            {
                bIsPvP = true,
                bEnablePlayerToPlayerDamage = true,
                ExpRate = 3f,
                PalCaptureRate = 2f,
                CollectionDropRate = 3f,
                EnemyDropItemRate = 3f,
                DeathPenalty = "ItemAndEquipment"
            }
        }
    ];
}
