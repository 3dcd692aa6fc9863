/*
 * Defines the configuration model for one game server: a root settings class with defaulted values
 * grouped by topic, entry classes held in its lists, and nested objects for per-level stats,
 * cluster and RCON options. Every property has an initializer, so a new object is complete and its
 * lists, arrays and nested objects are non-null. Initializers run per instance, so two settings
 * objects share no list or nested object unless code assigns the same one to both. The classes
 * carry data only, with no validation.
 */
namespace GsConfigTool.Models
{
    /// <summary>
    /// Templates build this class with object initializers that set only some properties. Each
    /// property they leave out takes the default written here, so changing a default changes every
    /// template that does not set that property.
    /// </summary>
    public class ArkServerSettings
    {
        // Server Settings
        public string ServerName { get; set; } = "My ARK Server";
        public string ServerPassword { get; set; } = "";
        public string AdminPassword { get; set; } = "adminpassword";
        public int MaxPlayers { get; set; } = 70;
        /// <summary>
        /// Ports are plain ints and nothing in these classes checks them; a usable port lies in 0
        /// to 65535, which both defaults, 27015 and 7777, satisfy.
        /// </summary>
        public int QueryPort { get; set; } = 27015;
        public int GamePort { get; set; } = 7777;
        public string Map { get; set; } = "TheIsland";
        public string ActiveMods { get; set; } = "";
        public bool PvE { get; set; } = false;
        public bool ServerHardcore { get; set; } = false;
        public bool CrosshairEnabled { get; set; } = true;
        public bool MapPlayerLocation { get; set; } = true;
        public bool EnableBattleEye { get; set; } = true;
        public bool AllowThirdPersonPlayer { get; set; } = true;
        public bool ShowMapPlayerLocation { get; set; } = true;
        public bool PreventOfflinePvP { get; set; } = false;
        public bool PreventTribeAlliances { get; set; } = false;
        public float KickIdlePlayersPeriod { get; set; } = 3600f;

        // GameUserSettings - Multipliers
        public float XPMultiplier { get; set; } = 1.0f;
        /// <summary>
        /// Taming, harvest and the rest of this group default to 1.0, like XPMultiplier above.
        /// Templates set XP, taming and harvest amount between 0.5 and 20, and set the respawn
        /// period below 1, e.g. 0.1 in the 10x preset.
        /// </summary>
        public float TamingSpeedMultiplier { get; set; } = 1.0f;
        public float HarvestAmountMultiplier { get; set; } = 1.0f;
        public float HarvestHealthMultiplier { get; set; } = 1.0f;
        public float ResourcesRespawnPeriodMultiplier { get; set; } = 1.0f;
        public float DayCycleSpeedScale { get; set; } = 1.0f;
        public float DayTimeSpeedScale { get; set; } = 1.0f;
        public float NightTimeSpeedScale { get; set; } = 1.0f;

        // Difficulty
        public float DifficultyOffset { get; set; } = 0.2f;
        /// <summary>
        /// OverrideOfficialDifficulty and DifficultyOffset above are independent floats. The 10x,
        /// competitive and hardcore templates set this one to 10, 6 and 10, each with the offset at
        /// 1.0, while the others leave the offset at 0.2.
        /// </summary>
        public float OverrideOfficialDifficulty { get; set; } = 5.0f;

        // Breeding & Growth
        public float MatingIntervalMultiplier { get; set; } = 1.0f;
        public float MatingSpeedMultiplier { get; set; } = 1.0f;
        public float EggHatchSpeedMultiplier { get; set; } = 1.0f;
        public float BabyMatureSpeedMultiplier { get; set; } = 1.0f;
        public float BabyFoodConsumptionSpeedMultiplier { get; set; } = 1.0f;
        public float BabyCuddleIntervalMultiplier { get; set; } = 1.0f;
        public float BabyImprintAmountMultiplier { get; set; } = 1.0f;
        public float BabyImprintingStatScaleMultiplier { get; set; } = 1.0f;
        public float LayEggIntervalMultiplier { get; set; } = 1.0f;

        // Player Stats
        public float PlayerDamageMultiplier { get; set; } = 1.0f;
        public float PlayerResistanceMultiplier { get; set; } = 1.0f;
        public float PlayerWaterDrainMultiplier { get; set; } = 1.0f;
        public float PlayerFoodDrainMultiplier { get; set; } = 1.0f;
        public float PlayerStaminaDrainMultiplier { get; set; } = 1.0f;
        public float PlayerHealthRecoveryMultiplier { get; set; } = 1.0f;
        public float PlayerHarvestingDamageMultiplier { get; set; } = 1.0f;
        public float PlayerTurretDamageMultiplier { get; set; } = 1.0f;
        public int OverrideMaxExperiencePointsPlayer { get; set; } = 0;

        // Dino Stats
        public float DinoDamageMultiplier { get; set; } = 1.0f;
        public float DinoResistanceMultiplier { get; set; } = 1.0f;
        public float TamedDinoDamageMultiplier { get; set; } = 1.0f;
        public float TamedDinoResistanceMultiplier { get; set; } = 1.0f;
        public float DinoHarvestingDamageMultiplier { get; set; } = 1.0f;
        public float DinoTurretDamageMultiplier { get; set; } = 1.0f;
        /// <summary>
        /// Templates raise MaxTamedDinos from 5000 to 10000 (casual), 15000 (10x) or 20000
        /// (single-player). None of them sets MaxPersonalTamedDinos, which stays 500 in every
        /// preset.
        /// </summary>
        public int MaxTamedDinos { get; set; } = 5000;
        public int MaxPersonalTamedDinos { get; set; } = 500;
        public int OverrideMaxExperiencePointsDino { get; set; } = 0;

        // Structures
        public bool DisableStructureDecayPvE { get; set; } = false;
        public float StructureResistanceMultiplier { get; set; } = 1.0f;
        public float StructureDamageRepairCooldown { get; set; } = 180f;
        public float PerPlatformMaxStructuresMultiplier { get; set; } = 1.0f;
        public bool AllowFlyerCarryPvE { get; set; } = false;

        // Tribes
        public int MaxNumberOfPlayersInTribe { get; set; } = 0;
        /// <summary>
        /// The alliance limits default to 10, while MaxNumberOfPlayersInTribe above defaults to 0;
        /// templates set that one to 10 (casual) or 6 (competitive).
        /// </summary>
        public int MaxAlliancesPerTribe { get; set; } = 10;
        public int MaxTribesPerAlliance { get; set; } = 10;

        // Spoiling, Decomposition, Growth
        public float GlobalSpoilingTimeMultiplier { get; set; } = 1.0f;
        public float GlobalItemDecompositionTimeMultiplier { get; set; } = 1.0f;
        public float GlobalCorpseDecompositionTimeMultiplier { get; set; } = 1.0f;
        public float CropGrowthSpeedMultiplier { get; set; } = 1.0f;
        public float FuelConsumptionIntervalMultiplier { get; set; } = 1.0f;
        public float CustomRecipeEffectivenessMultiplier { get; set; } = 1.0f;
        public float CustomRecipeSkillMultiplier { get; set; } = 1.0f;
        public float PassiveTameFoodConsumptionMultiplier { get; set; } = 1.0f;

        // Loot Drops
        public List<LootDropOverride> LootDropOverrides { get; set; } = new();

        // Game Config Overrides
        public List<EngramOverride> EngramOverrides { get; set; } = new();
        public List<CreatureMultiplier> CreatureMultipliers { get; set; } = new();
        public bool UnlockAllEngrams { get; set; } = false;
        public PerLevelStats PerLevelStats { get; set; } = new();
        /// <summary>
        /// The flag is stored apart from PerLevelStats, which holds 1.0 values whether or not the
        /// flag is set.
        /// </summary>
        public bool UseCustomPerLevelStats { get; set; } = false;
        public List<StackSizeOverride> StackSizeOverrides { get; set; } = new();
        public List<HarvestMultiplier> HarvestMultipliers { get; set; } = new();
        public List<SpawnOverride> SpawnOverrides { get; set; } = new();

        // Cluster
        public ArkClusterSettings Cluster { get; set; } = new();

        // RCON
        public ArkRCONSettings RCON { get; set; } = new();
    }

    public class CreatureMultiplier
    {
        public string DisplayName { get; set; } = "";
        public string DinoClassName { get; set; } = "";
        public float TamingSpeedMultiplier { get; set; } = 1.0f;
        public float HarvestAmountMultiplier { get; set; } = 1.0f;
        public float DinoResistanceMultiplier { get; set; } = 1.0f;
        public float DinoDamageMultiplier { get; set; } = 1.0f;
        public bool Disabled { get; set; } = false;
    }

    public class EngramOverride
    {
        public string EngramClassName { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public bool Hidden { get; set; } = false;
        /// <summary>
        /// Cost and level requirement start at -1 rather than 0, so a stored 0 is a value set on
        /// purpose.
        /// </summary>
        public int EngramPointsCost { get; set; } = -1;
        public int EngramLevelRequirement { get; set; } = -1;
        public bool RemoveEngramPreReq { get; set; } = false;
    }

    /// <summary>
    /// Loot overrides nest three levels: each drop holds item sets and each set holds items; every
    /// list starts empty and no template fills one. Quality bounds default to 1 and 5, and
    /// bNoRepeats is the only flag here that starts true.
    /// </summary>
    public class LootDropOverride
    {
        public string DropName { get; set; } = "New Drop";
        public string SupplyCrateClassString { get; set; } = "";
        public float MinQualityMultiplier { get; set; } = 1.0f;
        public float MaxQualityMultiplier { get; set; } = 5.0f;
        public bool bNoRepeats { get; set; } = true;
        public bool bSetsRandomWithoutReplacement { get; set; } = false;
        public bool bAppendItemSets { get; set; } = false;
        public bool bAppendPreventFromLootingSets { get; set; } = false;
        public List<LootItemSet> ItemSets { get; set; } = new();
    }

    public class LootItemSet
    {
        public string SetName { get; set; } = "Set 1";
        /// <summary>
        /// Item counts are floats, 1 to 3 by default, and every new set gets weight 1 and
        /// NumItemsPower 1.
        /// </summary>
        public float MinNumItems { get; set; } = 1f;
        public float MaxNumItems { get; set; } = 3f;
        public float NumItemsPower { get; set; } = 1f;
        public float SetWeight { get; set; } = 1f;
        public bool bItemsRandomWithoutReplacement { get; set; } = false;
        public List<LootItem> Items { get; set; } = new();
    }

    public class LootItem
    {
        public string DisplayName { get; set; } = "";
        public string ItemClassString { get; set; } = "";
        public float MinQuantity { get; set; } = 1f;
        public float MaxQuantity { get; set; } = 1f;
        public float MinQuality { get; set; } = 1f;
        public float MaxQuality { get; set; } = 1f;
        public bool bForceBlueprint { get; set; } = false;
        public float ItemWeight { get; set; } = 1f;
        public float ChanceToBeBlueprint { get; set; } = 0f;
        /// <summary>
        /// Starts at -1 while ChanceToBeBlueprint starts at 0; -1 is a value no probability can
        /// take.
        /// </summary>
        public float ChanceToBeBlueprintOverride { get; set; } = -1f;
    }

    /// <summary>per-level stat multipliers, one value for each of the 12 stats</summary>
    public class PerLevelStats
    {
        // indices 0..11 correspond to stat indices:
        // 0=Health, 1=Stamina, 2=Torpidity, 3=Oxygen, 4=Food, 5=Water,
        // 6=Temperature, 7=Weight, 8=MeleeDamage, 9=MovementSpeed, 10=Fortitude, 11=CraftingSpeed
        public float[] Player { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();
        /// <summary>
        /// These arrays, like Player above, each start as StatNames.Length copies of 1f, which is
        /// 12 for the names below. StatNames is static, so it is ready before any instance is built
        /// even though it is declared later. Adding or removing a name changes all six array
        /// lengths and the index list above. The setters accept any array, so a replaced one need
        /// not hold 12 entries.
        /// </summary>
        public float[] PlayerTamed { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();
        public float[] DinoWild { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();
        public float[] DinoTamed { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();
        public float[] DinoTamedAdd { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();
        public float[] DinoTamedAffinity { get; set; } = Enumerable.Repeat(1f, StatNames.Length).ToArray();

        /// <summary>
        /// Position i names index i in every array above; the labels are display text, e.g. "Melee
        /// Damage" at index 8.
        /// </summary>
        public static readonly string[] StatNames =
            { "Health", "Stamina", "Torpidity", "Oxygen", "Food", "Water",
              "Temperature", "Weight", "Melee Damage", "Movement Speed",
              "Fortitude", "Crafting Speed" };
    }

    /// <summary>flat row for DataGrid display</summary>
    public class PerLevelStatRow
    {
        /// <summary>
        /// The six float columns bear the names of the six PerLevelStats arrays, so a row carries
        /// one stat across all of them; Index has no initializer and stays 0 unless set.
        /// </summary>
        public string StatName { get; set; } = "";
        public int Index { get; set; }
        public float Player { get; set; } = 1f;
        public float PlayerTamed { get; set; } = 1f;
        public float DinoWild { get; set; } = 1f;
        public float DinoTamed { get; set; } = 1f;
        public float DinoTamedAdd { get; set; } = 1f;
        public float DinoTamedAffinity { get; set; } = 1f;
    }

    public class StackSizeOverride
    {
        public string DisplayName { get; set; } = "";
        public string ItemClassString { get; set; } = "";
        public int MaxItemQuantity { get; set; } = 100;
        public bool bIgnoreMultiplier { get; set; } = false;
    }

    public class HarvestMultiplier
    {
        public string DisplayName { get; set; } = "";
        public string ClassName { get; set; } = "";
        public float Multiplier { get; set; } = 1.0f;
    }

    public class SpawnOverride
    {
        public string DisplayName { get; set; } = "Neuer Spawn Override";
        public string NPCSpawnEntriesContainerClassString { get; set; } = "";
        public bool bAddToExistingSet { get; set; } = false;
        public List<SpawnEntry> Entries { get; set; } = new();
    }

    public class SpawnEntry
    {
        public string DisplayName { get; set; } = "";
        public string AnEntryName { get; set; } = "";
        public float EntryWeight { get; set; } = 1f;
        public bool bAddToSpawnEntries { get; set; } = false;
        public List<SpawnEntryNPC> NPCsToSpawn { get; set; } = new();
        /// <summary>
        /// These float lists sit beside NPCsToSpawn, whose entries carry their own chance; nothing
        /// here ties their lengths to it, and all three start empty.
        /// </summary>
        public List<float> NPCsSpawnOffsets { get; set; } = new();
        public List<float> NPCsToSpawnPercentageChance { get; set; } = new();
        /// <summary>
        /// Kept as a free string rather than an enum, so any value compiles.
        /// </summary>
        public string ManualSpawnCost { get; set; } = "SpawnCost_None";
    }

    public class SpawnEntryNPC
    {
        public string NPCClass { get; set; } = "";
        public float SpawnPercentageChance { get; set; } = 1f;
    }

    public class ArkClusterSettings
    {
        public string ClusterID { get; set; } = "";
        public string ClusterPassword { get; set; } = "";
        public bool PreventDownloadSurvivors { get; set; } = false;
        public bool PreventDownloadItems { get; set; } = false;
        public bool PreventDownloadDinos { get; set; } = false;
        public bool PreventUploadSurvivors { get; set; } = false;
        public bool PreventUploadItems { get; set; } = false;
        public bool PreventUploadDinos { get; set; } = false;
        public bool NoTributeDownloads { get; set; } = false;
        /// <summary>
        /// Expiration times are in seconds: 86400 s is 24 hours for items and dinos, while
        /// characters default to 0.
        /// </summary>
        public int TributeItemExpirationSeconds { get; set; } = 86400;
        public int TributeDinoExpirationSeconds { get; set; } = 86400;
        public int TributeCharacterExpirationSeconds { get; set; } = 0;
        public bool bAllowUnlimitedRespecs { get; set; } = false;
        public int MaxTribeLogs { get; set; } = 400;
    }

    public class ArkRCONSettings
    {
        public bool RCONEnabled { get; set; } = false;
        /// <summary>
        /// RCON starts disabled; the port and log buffer are ints with no range check here.
        /// </summary>
        public int RCONPort { get; set; } = 27020;
        public int RCONServerGameLogBuffer { get; set; } = 600;
        public bool bRawSockets { get; set; } = false;
    }
}
