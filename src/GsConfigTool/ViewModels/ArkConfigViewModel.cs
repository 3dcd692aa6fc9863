/*
 * Edits one ARK server project in a WPF window. It keeps a single ArkServerSettings object that
 * the scalar properties read and write directly, and it mirrors that object's lists in observable
 * collections and per-level stat rows for the views to bind to. Most edits go through MarkDirty,
 * which flags the project as unsaved and rebuilds the Game.ini and GameUserSettings.ini preview
 * text. The collections and rows are separate copies of the settings lists, so SyncCollections
 * must copy them back before any generation or serialization. Loading a template, importing ini
 * files or resetting replaces the settings object, and RefreshAllProperties then rebuilds every
 * collection in place and tells WPF that all properties changed.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json;
using System.Windows.Input;
using GsConfigTool.Helpers;
using GsConfigTool.Models;
using GsConfigTool.Services;
using Microsoft.Win32;

namespace GsConfigTool.ViewModels;

/// <summary>
/// Saving to the database and exporting to disk both go through SyncCollections and work on the
/// same _settings instance that the bindings edit.
/// </summary>
public class ArkConfigViewModel : BaseViewModel
{
    /// <summary>
    /// Used only by SaveAsync to store the project.
    /// </summary>
    private readonly DatabaseService _db;
    /// <summary>
    /// Used only to navigate back to the Home view.
    /// </summary>
    private readonly MainViewModel _main;
    /// <summary>
    /// The record being edited. Its Name, Description and ConfigJson are written only when
    /// SaveAsync runs, so unsaved edits live only in this view model.
    /// </summary>
    private ServerProject _project;
    /// <summary>
    /// The source for every setting property below. Template load, import and reset replace this
    /// reference, so anything that copied values from the old object has to be rebuilt afterwards.
    /// </summary>
    private ArkServerSettings _settings;
    /// <summary>
    /// Backing field for SelectedTab. Changing the tab regenerates the preview.
    /// </summary>
    private int _selectedTab;
    /// <summary>
    /// The name and description are kept apart from _project and copied back only on save. Editing
    /// them marks the project dirty but does not change the generated ini text.
    /// </summary>
    private string _projectName;
    private string _projectDescription;

    // ─── Search filters ───────────────────────────────────────────
    private string _engramSearch = "";
    /// <summary>
    /// Starts as an empty string, so the filtered lists show every entry until the user types a
    /// search.
    /// </summary>
    private string _creatureSearch = "";

    /// <summary>
    /// Holds one row per per-level stat. Edits to the rows reach _settings.PerLevelStats only
    /// through SyncPerLevelStats. Later rebuilds clear and refill this same instance instead of
    /// replacing it, so bindings stay attached.
    /// </summary>
    public ObservableCollection<PerLevelStatRow> PerLevelRows { get; private set; } = new();

    /// <summary>
    /// Starts a new project when project is null. Otherwise it restores settings from the project's
    /// stored JSON. Invalid JSON makes JsonSerializer throw, and nothing here catches it.
    /// </summary>
    public ArkConfigViewModel(DatabaseService db, MainViewModel main, GameType game, ServerProject? project = null)
    {
        _db = db; _main = main;

        if (project != null)
        {
            _project = project;
            // Deserialize returns null only for a JSON null literal. In that case the project
            // opens with default settings.
            _settings = JsonSerializer.Deserialize<ArkServerSettings>(project.ConfigJson) ?? new ArkServerSettings();
        }
        else
        {
            // The default name depends on the game. For example, an ASA game gives "Neuer ASA
            // Server", and any other game gives the ASE form.
            _project = new ServerProject { Game = game, Name = $"Neuer {(game == GameType.ArkSurvivalAscended ? "ASA" : "ASE")} Server" };
            _settings = new ArkServerSettings();
        }

        // Game always comes from the parameter, even when an existing project is passed in.
        Game = game;
        _projectName = _project.Name;
        _projectDescription = _project.Description;

        // Initialize collection wrappers
        LootDrops = new ObservableCollection<LootDropOverride>(_settings.LootDropOverrides);
        Engrams = new ObservableCollection<EngramOverride>(_settings.EngramOverrides);
        Creatures = new ObservableCollection<CreatureMultiplier>(_settings.CreatureMultipliers);
        StackSizes = new ObservableCollection<StackSizeOverride>(_settings.StackSizeOverrides);
        Harvests = new ObservableCollection<HarvestMultiplier>(_settings.HarvestMultipliers);
        SpawnOverrides = new ObservableCollection<SpawnOverride>(_settings.SpawnOverrides);
        // This must run after _settings is set, because the rows read their starting values from
        // _settings.PerLevelStats.
        PerLevelRows = BuildPerLevelRows();

        // The async lambda is fire-and-forget from the command's side. SaveAsync catches database
        // errors itself and reports them in a message box.
        SaveCommand = new RelayCommand(async () => await SaveAsync());
        SaveAsFileCommand = new RelayCommand(SaveAsFile);
        CopyGameIniCommand = new RelayCommand(() => CopyToClipboard(GeneratedGameIni));
        CopyGUSCommand = new RelayCommand(() => CopyToClipboard(GeneratedGUS));
        GoBackCommand = new RelayCommand(() => _main.NavigateTo("Home"));
        AddLootDropCommand = new RelayCommand(AddLootDrop);
        // Each Remove or Add-child command can only run while its matching selection is non-null.
        // The methods repeat the null check in case they are invoked anyway.
        RemoveLootDropCommand = new RelayCommand(RemoveLootDrop, () => SelectedDrop != null);
        AddLootSetCommand = new RelayCommand(AddLootSet, () => SelectedDrop != null);
        RemoveLootSetCommand = new RelayCommand(RemoveLootSet, () => SelectedSet != null);
        AddLootItemCommand = new RelayCommand(AddLootItem, () => SelectedSet != null);
        AddEngramCommand = new RelayCommand(AddEngram);
        RemoveEngramCommand = new RelayCommand(RemoveEngram, () => SelectedEngram != null);
        AddCreatureCommand = new RelayCommand(AddCreature);
        RemoveCreatureCommand = new RelayCommand(RemoveCreature, () => SelectedCreature != null);
        AddStackSizeCommand = new RelayCommand(AddStackSize);
        RemoveStackSizeCommand = new RelayCommand(RemoveStackSize, () => SelectedStackSize != null);
        AddHarvestCommand = new RelayCommand(AddHarvest);
        RemoveHarvestCommand = new RelayCommand(RemoveHarvest, () => SelectedHarvest != null);
        AddSpawnCommand = new RelayCommand(AddSpawn);
        RemoveSpawnCommand = new RelayCommand(RemoveSpawn, () => SelectedSpawn != null);
        // The template comes in as the command parameter from the view binding.
        LoadTemplateCommand = new RelayCommand<ServerTemplate>(LoadTemplate);
        ImportConfigCommand = new RelayCommand(ImportConfig);
        ResetPerLevelStatsCommand = new RelayCommand(ResetPerLevelStats);
        ResetCommand = new RelayCommand(ResetToDefaults);

        // Fills the preview text once at startup so the preview is not empty before the first
        // edit. It also syncs the collections first.
        GeneratePreview();
    }

    public GameType Game { get; }
    /// <summary>
    /// Any game value other than ArkSurvivalAscended is shown as Survival Evolved. The same rule
    /// applies to GameColor.
    /// </summary>
    public string GameTitle => Game == GameType.ArkSurvivalAscended ? "ARK: Survival Ascended" : "ARK: Survival Evolved";
    public string GameColor => Game == GameType.ArkSurvivalAscended ? "#E04040" : "#FF6B35";

    /// <summary>
    /// Set by MarkDirty and by the two project text setters. Cleared only after a successful
    /// database save.
    /// </summary>
    public bool IsDirty { get => _isDirty; set => SetField(ref _isDirty, value); } private bool _isDirty;
    /// <summary>
    /// Sets IsDirty even when the assigned value equals the current one, because IsDirty = true
    /// runs regardless of what SetField found.
    /// </summary>
    public string ProjectName { get => _projectName; set { SetField(ref _projectName, value); IsDirty = true; } }
    public string ProjectDescription { get => _projectDescription; set { SetField(ref _projectDescription, value); IsDirty = true; } }

    // ─── Server ───────────────────────────────────────────────────
    public string ServerName { get => _settings.ServerName; set { _settings.ServerName = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// Like all setting properties here, this writes straight into _settings, raises its own change
    /// notification, then calls MarkDirty. As a result, every change regenerates both ini texts.
    /// </summary>
    public string ServerPassword { get => _settings.ServerPassword; set { _settings.ServerPassword = value; OnPropertyChanged(); MarkDirty(); } }
    public string AdminPassword { get => _settings.AdminPassword; set { _settings.AdminPassword = value; OnPropertyChanged(); MarkDirty(); } }
    public int MaxPlayers { get => _settings.MaxPlayers; set { _settings.MaxPlayers = value; OnPropertyChanged(); MarkDirty(); } }
    public int QueryPort { get => _settings.QueryPort; set { _settings.QueryPort = value; OnPropertyChanged(); MarkDirty(); } }
    public int GamePort { get => _settings.GamePort; set { _settings.GamePort = value; OnPropertyChanged(); MarkDirty(); } }
    public string Map { get => _settings.Map; set { _settings.Map = value; OnPropertyChanged(); MarkDirty(); } }
    public string ActiveMods { get => _settings.ActiveMods; set { _settings.ActiveMods = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PvE { get => _settings.PvE; set { _settings.PvE = value; OnPropertyChanged(); MarkDirty(); } }
    public bool ServerHardcore { get => _settings.ServerHardcore; set { _settings.ServerHardcore = value; OnPropertyChanged(); MarkDirty(); } }
    public bool CrosshairEnabled { get => _settings.CrosshairEnabled; set { _settings.CrosshairEnabled = value; OnPropertyChanged(); MarkDirty(); } }
    public bool MapPlayerLocation { get => _settings.MapPlayerLocation; set { _settings.MapPlayerLocation = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventOfflinePvP { get => _settings.PreventOfflinePvP; set { _settings.PreventOfflinePvP = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventTribeAlliances { get => _settings.PreventTribeAlliances; set { _settings.PreventTribeAlliances = value; OnPropertyChanged(); MarkDirty(); } }
    public bool AllowThirdPersonPlayer { get => _settings.AllowThirdPersonPlayer; set { _settings.AllowThirdPersonPlayer = value; OnPropertyChanged(); MarkDirty(); } }
    public float KickIdlePlayersPeriod { get => _settings.KickIdlePlayersPeriod; set { _settings.KickIdlePlayersPeriod = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── Rates ───────────────────────────────────────────────────
    public float XPMultiplier { get => _settings.XPMultiplier; set { _settings.XPMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// The rate properties follow the same write-through pattern. No range is enforced here, so any
    /// float the binding produces, including zero or a negative value, reaches the settings and the
    /// generated ini.
    /// </summary>
    public float TamingSpeedMultiplier { get => _settings.TamingSpeedMultiplier; set { _settings.TamingSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float HarvestAmountMultiplier { get => _settings.HarvestAmountMultiplier; set { _settings.HarvestAmountMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float HarvestHealthMultiplier { get => _settings.HarvestHealthMultiplier; set { _settings.HarvestHealthMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float ResourcesRespawnPeriodMultiplier { get => _settings.ResourcesRespawnPeriodMultiplier; set { _settings.ResourcesRespawnPeriodMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float DayCycleSpeedScale { get => _settings.DayCycleSpeedScale; set { _settings.DayCycleSpeedScale = value; OnPropertyChanged(); MarkDirty(); } }
    public float DayTimeSpeedScale { get => _settings.DayTimeSpeedScale; set { _settings.DayTimeSpeedScale = value; OnPropertyChanged(); MarkDirty(); } }
    public float NightTimeSpeedScale { get => _settings.NightTimeSpeedScale; set { _settings.NightTimeSpeedScale = value; OnPropertyChanged(); MarkDirty(); } }
    public float DifficultyOffset { get => _settings.DifficultyOffset; set { _settings.DifficultyOffset = value; OnPropertyChanged(); MarkDirty(); } }
    public float OverrideOfficialDifficulty { get => _settings.OverrideOfficialDifficulty; set { _settings.OverrideOfficialDifficulty = value; OnPropertyChanged(); MarkDirty(); } }
    public float MatingIntervalMultiplier { get => _settings.MatingIntervalMultiplier; set { _settings.MatingIntervalMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float MatingSpeedMultiplier { get => _settings.MatingSpeedMultiplier; set { _settings.MatingSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float EggHatchSpeedMultiplier { get => _settings.EggHatchSpeedMultiplier; set { _settings.EggHatchSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float BabyMatureSpeedMultiplier { get => _settings.BabyMatureSpeedMultiplier; set { _settings.BabyMatureSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float BabyFoodConsumptionSpeedMultiplier { get => _settings.BabyFoodConsumptionSpeedMultiplier; set { _settings.BabyFoodConsumptionSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float BabyCuddleIntervalMultiplier { get => _settings.BabyCuddleIntervalMultiplier; set { _settings.BabyCuddleIntervalMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float BabyImprintAmountMultiplier { get => _settings.BabyImprintAmountMultiplier; set { _settings.BabyImprintAmountMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float LayEggIntervalMultiplier { get => _settings.LayEggIntervalMultiplier; set { _settings.LayEggIntervalMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerDamageMultiplier { get => _settings.PlayerDamageMultiplier; set { _settings.PlayerDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerResistanceMultiplier { get => _settings.PlayerResistanceMultiplier; set { _settings.PlayerResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerWaterDrainMultiplier { get => _settings.PlayerWaterDrainMultiplier; set { _settings.PlayerWaterDrainMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerFoodDrainMultiplier { get => _settings.PlayerFoodDrainMultiplier; set { _settings.PlayerFoodDrainMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerStaminaDrainMultiplier { get => _settings.PlayerStaminaDrainMultiplier; set { _settings.PlayerStaminaDrainMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerHealthRecoveryMultiplier { get => _settings.PlayerHealthRecoveryMultiplier; set { _settings.PlayerHealthRecoveryMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerHarvestingDamageMultiplier { get => _settings.PlayerHarvestingDamageMultiplier; set { _settings.PlayerHarvestingDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerTurretDamageMultiplier { get => _settings.PlayerTurretDamageMultiplier; set { _settings.PlayerTurretDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// One of the few int-typed settings among the float multipliers. A binding that cannot convert
    /// the input leaves the old value in place, because the setter is never called.
    /// </summary>
    public int OverrideMaxExperiencePointsPlayer { get => _settings.OverrideMaxExperiencePointsPlayer; set { _settings.OverrideMaxExperiencePointsPlayer = value; OnPropertyChanged(); MarkDirty(); } }
    public float DinoDamageMultiplier { get => _settings.DinoDamageMultiplier; set { _settings.DinoDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float DinoResistanceMultiplier { get => _settings.DinoResistanceMultiplier; set { _settings.DinoResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float TamedDinoDamageMultiplier { get => _settings.TamedDinoDamageMultiplier; set { _settings.TamedDinoDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float TamedDinoResistanceMultiplier { get => _settings.TamedDinoResistanceMultiplier; set { _settings.TamedDinoResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float DinoHarvestingDamageMultiplier { get => _settings.DinoHarvestingDamageMultiplier; set { _settings.DinoHarvestingDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float DinoTurretDamageMultiplier { get => _settings.DinoTurretDamageMultiplier; set { _settings.DinoTurretDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public int MaxTamedDinos { get => _settings.MaxTamedDinos; set { _settings.MaxTamedDinos = value; OnPropertyChanged(); MarkDirty(); } }
    public int MaxPersonalTamedDinos { get => _settings.MaxPersonalTamedDinos; set { _settings.MaxPersonalTamedDinos = value; OnPropertyChanged(); MarkDirty(); } }
    public int OverrideMaxExperiencePointsDino { get => _settings.OverrideMaxExperiencePointsDino; set { _settings.OverrideMaxExperiencePointsDino = value; OnPropertyChanged(); MarkDirty(); } }
    public bool DisableStructureDecayPvE { get => _settings.DisableStructureDecayPvE; set { _settings.DisableStructureDecayPvE = value; OnPropertyChanged(); MarkDirty(); } }
    public float StructureResistanceMultiplier { get => _settings.StructureResistanceMultiplier; set { _settings.StructureResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PerPlatformMaxStructuresMultiplier { get => _settings.PerPlatformMaxStructuresMultiplier; set { _settings.PerPlatformMaxStructuresMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public bool AllowFlyerCarryPvE { get => _settings.AllowFlyerCarryPvE; set { _settings.AllowFlyerCarryPvE = value; OnPropertyChanged(); MarkDirty(); } }
    public int MaxNumberOfPlayersInTribe { get => _settings.MaxNumberOfPlayersInTribe; set { _settings.MaxNumberOfPlayersInTribe = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── Decay ───────────────────────────────────────────────────
    public float GlobalSpoilingTimeMultiplier { get => _settings.GlobalSpoilingTimeMultiplier; set { _settings.GlobalSpoilingTimeMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// The decay and growth multipliers use the same write-through pattern with no validation.
    /// </summary>
    public float GlobalItemDecompositionTimeMultiplier { get => _settings.GlobalItemDecompositionTimeMultiplier; set { _settings.GlobalItemDecompositionTimeMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float GlobalCorpseDecompositionTimeMultiplier { get => _settings.GlobalCorpseDecompositionTimeMultiplier; set { _settings.GlobalCorpseDecompositionTimeMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float CropGrowthSpeedMultiplier { get => _settings.CropGrowthSpeedMultiplier; set { _settings.CropGrowthSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float FuelConsumptionIntervalMultiplier { get => _settings.FuelConsumptionIntervalMultiplier; set { _settings.FuelConsumptionIntervalMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float CustomRecipeEffectivenessMultiplier { get => _settings.CustomRecipeEffectivenessMultiplier; set { _settings.CustomRecipeEffectivenessMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    public float PassiveTameFoodConsumptionMultiplier { get => _settings.PassiveTameFoodConsumptionMultiplier; set { _settings.PassiveTameFoodConsumptionMultiplier = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// Stored as a plain flag. How it affects the engram overrides is decided by
    /// ArkConfigGeneratorService when it generates the ini text.
    /// </summary>
    public bool UnlockAllEngrams { get => _settings.UnlockAllEngrams; set { _settings.UnlockAllEngrams = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── Collections ─────────────────────────────────────────────
    public ObservableCollection<LootDropOverride> LootDrops { get; }
    /// <summary>
    /// Edited through AddEngram and RemoveEngram, and shown through FilteredEngrams when a search
    /// is active.
    /// </summary>
    public ObservableCollection<EngramOverride> Engrams { get; }
    public ObservableCollection<CreatureMultiplier> Creatures { get; }
    /// <summary>
    /// Builds a new snapshot collection on every read, so changes to SelectedDrop.ItemSets appear
    /// only after CurrentSets change is raised, as AddLootSet and RemoveLootSet do. With no drop
    /// selected, the binding gets null.
    /// </summary>
    public ObservableCollection<LootItemSet> CurrentSets => SelectedDrop != null ? new ObservableCollection<LootItemSet>(SelectedDrop.ItemSets) : null!;
    /// <summary>
    /// Also a snapshot rebuilt on each read. It returns null when no set is selected, and it
    /// refreshes only when CurrentItems change is raised.
    /// </summary>
    public ObservableCollection<LootItem> CurrentItems => SelectedSet != null ? new ObservableCollection<LootItem>(SelectedSet.Items) : null!;

    /// <summary>
    /// Raising CurrentSets here makes the set list follow the selected drop. Selecting null empties
    /// that list.
    /// </summary>
    private LootDropOverride _selectedDrop; public LootDropOverride SelectedDrop { get => _selectedDrop; set { SetField(ref _selectedDrop, value); OnPropertyChanged(nameof(CurrentSets)); } }
    /// <summary>
    /// Raising CurrentItems here makes the item list follow the selected set.
    /// </summary>
    private LootItemSet _selectedSet; public LootItemSet SelectedSet { get => _selectedSet; set { SetField(ref _selectedSet, value); OnPropertyChanged(nameof(CurrentItems)); } }
    /// <summary>
    /// Plain selection properties. Their only other role is to enable the matching Remove command.
    /// </summary>
    private EngramOverride _selectedEngram; public EngramOverride SelectedEngram { get => _selectedEngram; set => SetField(ref _selectedEngram, value); }
    private CreatureMultiplier _selectedCreature; public CreatureMultiplier SelectedCreature { get => _selectedCreature; set => SetField(ref _selectedCreature, value); }

    public ObservableCollection<StackSizeOverride> StackSizes { get; }
    public ObservableCollection<HarvestMultiplier> Harvests { get; }
    public ObservableCollection<SpawnOverride> SpawnOverrides { get; }
    /// <summary>
    /// Selections for the stack size, harvest and spawn lists. Each is set to the new entry on Add
    /// and cleared on Remove.
    /// </summary>
    private StackSizeOverride _selectedStackSize; public StackSizeOverride SelectedStackSize { get => _selectedStackSize; set => SetField(ref _selectedStackSize, value); }
    private HarvestMultiplier _selectedHarvest; public HarvestMultiplier SelectedHarvest { get => _selectedHarvest; set => SetField(ref _selectedHarvest, value); }
    private SpawnOverride _selectedSpawn; public SpawnOverride SelectedSpawn { get => _selectedSpawn; set => SetField(ref _selectedSpawn, value); }

    // ─── Per-Level Stats ─────────────────────────────────────────
    public bool UseCustomPerLevelStats
    {
        // Only the flag is stored here. The per-level rows are kept and synced whether or not it
        // is on.
        get => _settings.UseCustomPerLevelStats;
        set { _settings.UseCustomPerLevelStats = value; OnPropertyChanged(); MarkDirty(); }
    }

    // ─── Cluster properties ───────────────────────────────────────
    public string ClusterID { get => _settings.Cluster.ClusterID; set { _settings.Cluster.ClusterID = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// The cluster properties write into the nested _settings.Cluster object, so after settings are
    /// replaced they read from the new object's Cluster.
    /// </summary>
    public string ClusterPassword { get => _settings.Cluster.ClusterPassword; set { _settings.Cluster.ClusterPassword = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventDownloadSurvivors { get => _settings.Cluster.PreventDownloadSurvivors; set { _settings.Cluster.PreventDownloadSurvivors = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventDownloadItems { get => _settings.Cluster.PreventDownloadItems; set { _settings.Cluster.PreventDownloadItems = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventDownloadDinos { get => _settings.Cluster.PreventDownloadDinos; set { _settings.Cluster.PreventDownloadDinos = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventUploadSurvivors { get => _settings.Cluster.PreventUploadSurvivors; set { _settings.Cluster.PreventUploadSurvivors = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventUploadItems { get => _settings.Cluster.PreventUploadItems; set { _settings.Cluster.PreventUploadItems = value; OnPropertyChanged(); MarkDirty(); } }
    public bool PreventUploadDinos { get => _settings.Cluster.PreventUploadDinos; set { _settings.Cluster.PreventUploadDinos = value; OnPropertyChanged(); MarkDirty(); } }
    public bool NoTributeDownloads { get => _settings.Cluster.NoTributeDownloads; set { _settings.Cluster.NoTributeDownloads = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// The property name matches the underlying settings field exactly, so bindings must use this
    /// spelling.
    /// </summary>
    public bool bAllowUnlimitedRespecs { get => _settings.Cluster.bAllowUnlimitedRespecs; set { _settings.Cluster.bAllowUnlimitedRespecs = value; OnPropertyChanged(); MarkDirty(); } }
    public int TributeItemExpirationSeconds { get => _settings.Cluster.TributeItemExpirationSeconds; set { _settings.Cluster.TributeItemExpirationSeconds = value; OnPropertyChanged(); MarkDirty(); } }
    public int TributeDinoExpirationSeconds { get => _settings.Cluster.TributeDinoExpirationSeconds; set { _settings.Cluster.TributeDinoExpirationSeconds = value; OnPropertyChanged(); MarkDirty(); } }
    public int MaxTribeLogs { get => _settings.Cluster.MaxTribeLogs; set { _settings.Cluster.MaxTribeLogs = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── RCON ────────────────────────────────────────────────────
    public bool RCONEnabled { get => _settings.RCON.RCONEnabled; set { _settings.RCON.RCONEnabled = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// The RCON port and buffer are stored as given, with no range check here.
    /// </summary>
    public int RCONPort { get => _settings.RCON.RCONPort; set { _settings.RCON.RCONPort = value; OnPropertyChanged(); MarkDirty(); } }
    public int RCONServerGameLogBuffer { get => _settings.RCON.RCONServerGameLogBuffer; set { _settings.RCON.RCONServerGameLogBuffer = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── Search ──────────────────────────────────────────────────
    public string EngramSearch
    {
        // Raising FilteredEngrams makes the bound list re-run the filter on every keystroke.
        get => _engramSearch;
        set { SetField(ref _engramSearch, value); OnPropertyChanged(nameof(FilteredEngrams)); }
    }

    public string CreatureSearch
    {
        // Raising FilteredCreatures re-runs the creature filter in the same way.
        get => _creatureSearch;
        set { SetField(ref _creatureSearch, value); OnPropertyChanged(nameof(FilteredCreatures)); }
    }

    /// <summary>
    /// A blank or whitespace search returns the live Engrams collection. Otherwise it returns a
    /// fixed list of entries whose display or class name contains the text, ignoring case. For
    /// example, "metal" matches "Metal Pick". That list does not update on add or remove until the
    /// search changes or RefreshAllProperties notifies all properties.
    /// </summary>
    public IEnumerable<EngramOverride> FilteredEngrams =>
        string.IsNullOrWhiteSpace(EngramSearch)
            ? Engrams
            : Engrams.Where(e =>
                e.DisplayName.Contains(EngramSearch, StringComparison.OrdinalIgnoreCase) ||
                e.EngramClassName.Contains(EngramSearch, StringComparison.OrdinalIgnoreCase)).ToList();

    /// <summary>
    /// Same rule for creatures, matching on DisplayName or DinoClassName ignoring case. A non-blank
    /// search likewise gives a snapshot list.
    /// </summary>
    public IEnumerable<CreatureMultiplier> FilteredCreatures =>
        string.IsNullOrWhiteSpace(CreatureSearch)
            ? Creatures
            : Creatures.Where(c =>
                c.DisplayName.Contains(CreatureSearch, StringComparison.OrdinalIgnoreCase) ||
                c.DinoClassName.Contains(CreatureSearch, StringComparison.OrdinalIgnoreCase)).ToList();

    // ─── Templates ───────────────────────────────────────────────
    public IReadOnlyList<ServerTemplate> Templates => TemplateService.GetArkTemplates();

    // ─── Engram Library ──────────────────────────────────────────
    public IReadOnlyList<ArkEngram> EngramLibrary => EngramLibraryService.GetEngramsForGame(Game);

    // ─── Loot Container Library ───────────────────────────────────
    public IReadOnlyList<ArkLootContainer> LootContainerLibrary => EngramLibraryService.GetLootContainersForGame(Game);

    // ─── ARK Maps ────────────────────────────────────────────────
    public static IReadOnlyList<string> ArkMaps { get; } = new[]
    {
        "TheIsland", "ScorchedEarth_P", "Ragnarok", "Aberration_P", "Extinction",
        "Valguero_P", "Genesis", "CrystalIsles", "Gen2", "LostIsland", "Fjordur",
        "TheCenter", "TheIsland_WP", "ScorchedEarth_WP", "Aberration_WP",
        "Extinction_WP", "Genesis2_WP"
    };

    /// <summary>
    /// Written only by GeneratePreview. The copy commands read this text, so the clipboard receives
    /// the last generated preview.
    /// </summary>
    public string GeneratedGameIni { get => _generatedGameIni; private set => SetField(ref _generatedGameIni, value); }
    public string GeneratedGUS { get => _generatedGUS; private set => SetField(ref _generatedGUS, value); }

    /// <summary>
    /// Starts empty, but the constructor fills it before the view binds.
    /// </summary>
    private string _generatedGameIni = "";
    private string _generatedGUS = "";

    /// <summary>
    /// Switching tabs regenerates the preview. This picks up edits made directly on item objects or
    /// per-level rows, which do not go through MarkDirty in this class.
    /// </summary>
    public int SelectedTab { get => _selectedTab; set { SetField(ref _selectedTab, value); GeneratePreview(); } }

    /// <summary>
    /// All commands are created once in the constructor and never replaced.
    /// </summary>
    public ICommand SaveCommand { get; }
    public ICommand SaveAsFileCommand { get; }
    public ICommand CopyGameIniCommand { get; }
    public ICommand CopyGUSCommand { get; }
    public ICommand GoBackCommand { get; }
    public ICommand AddLootDropCommand { get; }
    public ICommand RemoveLootDropCommand { get; }
    public ICommand AddLootSetCommand { get; }
    public ICommand RemoveLootSetCommand { get; }
    public ICommand AddLootItemCommand { get; }
    public ICommand AddEngramCommand { get; }
    public ICommand RemoveEngramCommand { get; }
    public ICommand AddCreatureCommand { get; }
    public ICommand RemoveCreatureCommand { get; }
    public ICommand AddStackSizeCommand { get; }
    public ICommand RemoveStackSizeCommand { get; }
    public ICommand AddHarvestCommand { get; }
    public ICommand RemoveHarvestCommand { get; }
    public ICommand AddSpawnCommand { get; }
    public ICommand RemoveSpawnCommand { get; }
    public ICommand LoadTemplateCommand { get; }
    public ICommand ImportConfigCommand { get; }
    public ICommand ResetPerLevelStatsCommand { get; }
    public ICommand ResetCommand { get; }

    /// <summary>
    /// Flags the project as unsaved and then rebuilds the preview, so the displayed ini text
    /// matches the edit just made.
    /// </summary>
    private void MarkDirty() { IsDirty = true; GeneratePreview(); }

    /// <summary>
    /// SyncCollections must run first. Otherwise the generator would read stale lists; for example,
    /// a loot drop just added to LootDrops would be missing from Game.ini. The tuple assignment
    /// sets both texts, and each one raises its own change.
    /// </summary>
    public void GeneratePreview()
    {
        SyncCollections();
        (GeneratedGameIni, GeneratedGUS) = ArkConfigGeneratorService.Generate(_settings);
    }

    /// <summary>
    /// Replaces each settings list with a fresh List built from its collection, so the collections
    /// stay the editing source and the settings get a current copy. Per-level rows are written back
    /// at the end.
    /// </summary>
    private void SyncCollections()
    {
        _settings.LootDropOverrides = LootDrops.ToList();
        _settings.EngramOverrides = Engrams.ToList();
        _settings.CreatureMultipliers = Creatures.ToList();
        _settings.StackSizeOverrides = StackSizes.ToList();
        _settings.HarvestMultipliers = Harvests.ToList();
        _settings.SpawnOverrides = SpawnOverrides.ToList();
        SyncPerLevelStats();
    }

    /// <summary>
    /// Writes each row's six values into the matching arrays at the row's Index. For example, the
    /// row with Index 3 sets Player[3], PlayerTamed[3] and so on. Rows come from StatNames, so
    /// indexes run from 0 to StatNames.Length - 1, and every array must be at least that long.
    /// </summary>
    private void SyncPerLevelStats()
    {
        var s = _settings.PerLevelStats;
        foreach (var row in PerLevelRows)
        {
            s.Player[row.Index]         = row.Player;
            s.PlayerTamed[row.Index]    = row.PlayerTamed;
            s.DinoWild[row.Index]       = row.DinoWild;
            s.DinoTamed[row.Index]      = row.DinoTamed;
            s.DinoTamedAdd[row.Index]   = row.DinoTamedAdd;
            s.DinoTamedAffinity[row.Index] = row.DinoTamedAffinity;
        }
    }
    /// <summary>
    /// Creates one row per entry in PerLevelStats.StatNames, reading all six arrays at the same
    /// index. It returns a new collection; the constructor assigns it, while the later rebuilds
    /// copy its rows into the existing collection.
    /// </summary>
    private ObservableCollection<PerLevelStatRow> BuildPerLevelRows()
    {
        var s = _settings.PerLevelStats;
        var rows = new ObservableCollection<PerLevelStatRow>();
        for (int i = 0; i < PerLevelStats.StatNames.Length; i++)
            rows.Add(new PerLevelStatRow
            {
                Index = i,
                StatName = PerLevelStats.StatNames[i],
                Player = s.Player[i],
                PlayerTamed = s.PlayerTamed[i],
                DinoWild = s.DinoWild[i],
                DinoTamed = s.DinoTamed[i],
                DinoTamedAdd = s.DinoTamedAdd[i],
                DinoTamedAffinity = s.DinoTamedAffinity[i]
            });
        return rows;
    }

    /// <summary>
    /// Syncs, copies the name and description onto the project, stores the settings as JSON and
    /// saves. If saving fails, the error is shown and IsDirty stays true, but the project object
    /// still holds the new values.
    /// </summary>
    private async Task SaveAsync()
    {
        SyncCollections();
        _project.Name = ProjectName;
        _project.Description = ProjectDescription;
        _project.ConfigJson = JsonSerializer.Serialize(_settings);
        // Only the database call is inside the try block. Serialization errors are not caught
        // here.
        try { await _db.SaveProjectAsync(_project); }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Projekt konnte nicht gespeichert werden:\n{ex.Message}", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return;
        }
        // The project is marked clean only after the save has finished without an exception.
        IsDirty = false;
        System.Windows.MessageBox.Show("Projekt gespeichert!", "Gespeichert", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    /// <summary>
    /// The save dialog is used only to pick a folder; the chosen file name is ignored. For example,
    /// choosing foo.ini in folder D writes D\Game.ini and D\GameUserSettings.ini, replacing any
    /// files already there.
    /// </summary>
    private void SaveAsFile()
    {
        SyncCollections();
        var dlg = new SaveFileDialog { Title = "Config-Ordner wählen – Game.ini speichern", Filter = "INI Files (*.ini)|*.ini|All Files (*.*)|*.*", FileName = "Game.ini" };
        if (dlg.ShowDialog() != true) return;
        var dir = Path.GetDirectoryName(dlg.FileName)!;
        // Generates fresh text from the synced settings rather than reusing the preview strings.
        var (gameIni, gusIni) = ArkConfigGeneratorService.Generate(_settings);
        File.WriteAllText(Path.Combine(dir, "Game.ini"), gameIni);
        File.WriteAllText(Path.Combine(dir, "GameUserSettings.ini"), gusIni);
        System.Windows.MessageBox.Show($"Game.ini & GameUserSettings.ini gespeichert in:\n{dir}", "Export erfolgreich", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    private static void CopyToClipboard(string text)
    {
        // Copies whichever preview string the command passed in, then confirms with a message box.
        System.Windows.Clipboard.SetText(text);
        System.Windows.MessageBox.Show("In die Zwischenablage kopiert!", "Kopiert", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    /// <summary>
    /// Selecting the new drop also raises CurrentSets, so the set list switches to the new, empty
    /// drop.
    /// </summary>
    private void AddLootDrop()
    {
        var drop = new LootDropOverride { DropName = "Neuer Drop" };
        LootDrops.Add(drop); SelectedDrop = drop; MarkDirty();
    }

    private void RemoveLootDrop()
    {
        // Clearing SelectedDrop afterwards makes CurrentSets null, which empties the set list.
        if (SelectedDrop == null) return;
        LootDrops.Remove(SelectedDrop); SelectedDrop = null; MarkDirty();
    }

    private void AddLootSet()
    {
        if (SelectedDrop == null) return;
        // The name is numbered from the current set count. A drop with 2 sets gets "Set 3", and
        // after one of 3 sets is removed, the next new set can repeat an existing name.
        var set = new LootItemSet { SetName = $"Set {SelectedDrop.ItemSets.Count + 1}" };
        // CurrentSets must be raised here because it is a snapshot; without it the new set would
        // not show until the drop was selected again.
        SelectedDrop.ItemSets.Add(set); OnPropertyChanged(nameof(CurrentSets));
        SelectedSet = set; MarkDirty();
    }

    private void RemoveLootSet()
    {
        if (SelectedDrop == null || SelectedSet == null) return;
        // The set list is refreshed before the selection is cleared, so the view never shows the
        // removed set.
        SelectedDrop.ItemSets.Remove(SelectedSet); OnPropertyChanged(nameof(CurrentSets));
        SelectedSet = null; MarkDirty();
    }

    /// <summary>
    /// Each new item starts with the wood resource class as a placeholder. CurrentItems is raised
    /// because that list is a snapshot.
    /// </summary>
    private void AddLootItem()
    {
        if (SelectedSet == null) return;
        SelectedSet.Items.Add(new LootItem { DisplayName = "New Item", ItemClassString = "PrimalItemResource_Wood_C" });
        OnPropertyChanged(nameof(CurrentItems)); MarkDirty();
    }

    private void AddEngram()
    {
        // The new engram uses placeholder class and display names that the user is expected to
        // edit.
        var e = new EngramOverride { EngramClassName = "EngramEntry_NewEngram_C", DisplayName = "New Engram" };
        Engrams.Add(e); SelectedEngram = e; MarkDirty();
    }

    private void RemoveEngram()
    {
        // Removes the object by reference, which is the instance selected in the view.
        if (SelectedEngram == null) return;
        Engrams.Remove(SelectedEngram); SelectedEngram = null; MarkDirty();
    }

    private void AddCreature()
    {
        // The new creature gets placeholder display and class names and otherwise uses the type's
        // defaults.
        var c = new CreatureMultiplier { DisplayName = "New Creature", DinoClassName = "Dino_BP_C" };
        Creatures.Add(c); SelectedCreature = c; MarkDirty();
    }

    private void RemoveCreature()
    {
        if (SelectedCreature == null) return;
        Creatures.Remove(SelectedCreature); SelectedCreature = null; MarkDirty();
    }

    private void AddStackSize()
    {
        // A new stack override targets wood with a stack size of 500.
        var s = new StackSizeOverride { DisplayName = "Neuer Stack Override", ItemClassString = "PrimalItemResource_Wood_C", MaxItemQuantity = 500 };
        StackSizes.Add(s); SelectedStackSize = s; MarkDirty();
    }

    private void RemoveStackSize()
    {
        if (SelectedStackSize == null) return;
        StackSizes.Remove(SelectedStackSize); SelectedStackSize = null; MarkDirty();
    }

    private void AddHarvest()
    {
        // A new harvest override targets wood with a multiplier of 2.
        var h = new HarvestMultiplier { DisplayName = "Neuer Harvest Override", ClassName = "PrimalItemResource_Wood_C", Multiplier = 2f };
        Harvests.Add(h); SelectedHarvest = h; MarkDirty();
    }

    private void RemoveHarvest()
    {
        if (SelectedHarvest == null) return;
        Harvests.Remove(SelectedHarvest); SelectedHarvest = null; MarkDirty();
    }

    private void AddSpawn()
    {
        // Only the display name is set; every other field keeps the type's defaults.
        var s = new SpawnOverride { DisplayName = "Neuer Spawn Override" };
        SpawnOverrides.Add(s); SelectedSpawn = s; MarkDirty();
    }

    private void RemoveSpawn()
    {
        // The same remove-then-clear-selection pattern as the other lists, so the Remove command
        // disables itself afterwards.
        if (SelectedSpawn == null) return;
        SpawnOverrides.Remove(SelectedSpawn); SelectedSpawn = null; MarkDirty();
    }

    private void LoadTemplate(ServerTemplate? template)
    {
        // Does nothing when there is no template or it has no settings. It also asks for
        // confirmation, because every current setting except the server name is replaced.
        if (template?.Settings == null) return;
        var result = System.Windows.MessageBox.Show(
            $"Template \"{template.Name}\" laden?\nAlle aktuellen Einstellungen werden überschrieben!",
            "Template laden", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
        if (result != System.Windows.MessageBoxResult.Yes) return;

        // The current server name is saved first and restored after the swap, so a template never
        // changes the server's name.
        var currentName = _settings.ServerName;
        _settings = template.Settings;
        _settings.ServerName = currentName;
        // RefreshAllProperties must run after the swap so the collections and bindings read from
        // the new settings object. MarkDirty then regenerates the preview from it.
        RefreshAllProperties();
        MarkDirty();
    }

    /// <summary>
    /// Clears and refills the existing collections instead of creating new ones, because those
    /// properties are get-only and already bound. The empty property name raises a change for every
    /// property, which also refreshes the filters, CurrentSets and CurrentItems. Selection fields
    /// are left as they were.
    /// </summary>
    private void RefreshAllProperties()
    {
        LootDrops.Clear();
        foreach (var d in _settings.LootDropOverrides) LootDrops.Add(d);
        Engrams.Clear();
        foreach (var e in _settings.EngramOverrides) Engrams.Add(e);
        Creatures.Clear();
        foreach (var c in _settings.CreatureMultipliers) Creatures.Add(c);
        StackSizes.Clear();
        foreach (var s in _settings.StackSizeOverrides) StackSizes.Add(s);
        Harvests.Clear();
        foreach (var h in _settings.HarvestMultipliers) Harvests.Add(h);
        SpawnOverrides.Clear();
        foreach (var sp in _settings.SpawnOverrides) SpawnOverrides.Add(sp);
        PerLevelRows.Clear();
        foreach (var r in BuildPerLevelRows()) PerLevelRows.Add(r);
        OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Reads GameUserSettings.ini from the chosen file. Game.ini is taken from the same folder when
    /// it exists; otherwise a second, optional dialog asks for it. If that dialog is cancelled, the
    /// import runs with an empty Game.ini text.
    /// </summary>
    private void ImportConfig()
    {
        var fd = new OpenFileDialog
        {
            Title = "GameUserSettings.ini importieren",
            Filter = "INI Files (*.ini)|*.ini|All Files (*.*)|*.*",
            FileName = "GameUserSettings.ini"
        };
        if (fd.ShowDialog() != true) return;

        // Read errors from File.ReadAllText are not caught here, so they propagate out of the
        // command.
        var gusIni = File.ReadAllText(fd.FileName);
        var gameIni = "";

        // Try to find Game.ini in same folder
        var dir = Path.GetDirectoryName(fd.FileName)!;
        var gameIniPath = Path.Combine(dir, "Game.ini");
        if (File.Exists(gameIniPath))
            gameIni = File.ReadAllText(gameIniPath);
        else
        {
            // Ask user to select Game.ini too
            var fd2 = new OpenFileDialog { Title = "Game.ini importieren (optional)", Filter = "INI Files (*.ini)|*.ini", FileName = "Game.ini" };
            if (fd2.ShowDialog() == true)
                gameIni = File.ReadAllText(fd2.FileName);
        }

        var prevName = _settings.ServerName;
        // ConfigImportService builds a complete new settings object from the two texts, replacing
        // the current one.
        _settings = ConfigImportService.ImportArk(gusIni, gameIni);
        // If the imported file gives no server name, the previous name is kept.
        if (string.IsNullOrEmpty(_settings.ServerName)) _settings.ServerName = prevName;

        RefreshAllProperties();
        MarkDirty();
        System.Windows.MessageBox.Show("Config erfolgreich importiert!", "Import", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    /// <summary>
    /// Replaces only the per-level stats with a new default PerLevelStats and rebuilds the rows in
    /// place. UseCustomPerLevelStats and every other setting are unchanged.
    /// </summary>
    private void ResetPerLevelStats()
    {
        _settings.PerLevelStats = new PerLevelStats();
        PerLevelRows.Clear();
        foreach (var r in BuildPerLevelRows()) PerLevelRows.Add(r);
        MarkDirty();
    }

    /// <summary>
    /// After confirmation, replaces all settings with defaults, including the server name, which
    /// template load and import keep. The project name and description are not affected.
    /// </summary>
    private void ResetToDefaults()
    {
        var result = System.Windows.MessageBox.Show("Alle Einstellungen auf Standard zurücksetzen?", "Zurücksetzen",
            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
        if (result != System.Windows.MessageBoxResult.Yes) return;

        _settings = new ArkServerSettings();
        RefreshAllProperties();
        MarkDirty();
    }
}
