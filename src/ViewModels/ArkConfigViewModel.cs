/*
 * Edits one ARK server project, Survival Evolved or Ascended, as a view model. Every bound setting
 * writes straight into the ArkServerSettings instance, marks the project dirty and rebuilds the
 * INI text in GeneratedConfig through ArkConfigGeneratorService. Saving copies the name, the
 * description and the settings serialized as JSON into the ServerProject and hands it to
 * DatabaseService. Exporting writes the current preview text to a file, and copying puts it on the
 * clipboard. Resetting swaps in a fresh settings object and tells bindings that every property
 * changed.
 */
using System.IO;
using System.Text.Json;
using System.Windows.Input;
using GsConfigTool.Helpers;
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.ViewModels;

public class ArkConfigViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly MainViewModel _main;

    /// <summary>
    /// _project is the database record and _settings is the deserialized form of its ConfigJson.
    /// The setting properties read and write only _settings, so replacing it, as reset does,
    /// changes every property at once.
    /// </summary>
    private ServerProject _project;
    private ArkServerSettings _settings;
    private bool _isDirty = false;

    // UI state
    private string _projectName;
    private string _projectDescription;
    private string _generatedConfig = "";

    public ArkConfigViewModel(DatabaseService db, MainViewModel main, GameType game, ServerProject project = null)
    {
        _db = db;
        _main = main;

        // An existing project's ConfigJson is deserialized, and if that yields null (for example
        // the JSON literal null), default settings for the requested game are used. A new project
        // gets a default name built from the game: ArkSurvivalEvolved gives "Neuer ArkSE Server",
        // and any other game value gives the ArkSA label.
        if (project != null)
        {
            _project = project;
            _settings = JsonSerializer.Deserialize<ArkServerSettings>(project.ConfigJson) ?? new ArkServerSettings { Game = game };
        }
        else
        {
            _project = new ServerProject { Game = game, Name = $"Neuer {(game == GameType.ArkSurvivalEvolved ? "ArkSE" : "ArkSA")} Server" };
            _settings = new ArkServerSettings { Game = game };
        }

        // Name and description are held in separate fields and are copied back into _project only
        // on save, so edits to them stay local until SaveAsync runs.
        _projectName = _project.Name;
        _projectDescription = _project.Description;

        // The async save is wrapped in a plain Action, so the command returns at the first await.
        // SaveAsync catches database errors itself.
        SaveCommand = new RelayCommand(async () => await SaveAsync());
        SaveAsFileCommand = new RelayCommand(SaveAsFile);
        CopyConfigCommand = new RelayCommand(() => CopyToClipboard(GeneratedConfig));
        GoBackCommand = new RelayCommand(() => _main.NavigateTo("Home"));
        ResetCommand = new RelayCommand(ResetToDefaults);

        // Fills the preview once, so the output pane shows the loaded or default settings before
        // the first edit.
        GeneratePreview();
    }

    // ─── Project Meta ────────────────────────────────────────────────────────

    public bool IsDirty { get => _isDirty; set => SetField(ref _isDirty, value); }
    /// <summary>
    /// These two mark the project dirty but do not regenerate the preview, because neither value is
    /// part of _settings or of the generated INI. IsDirty is set on every assignment, even when the
    /// value is unchanged.
    /// </summary>
    public string ProjectName { get => _projectName; set { SetField(ref _projectName, value); IsDirty = true; } }
    public string ProjectDescription { get => _projectDescription; set { SetField(ref _projectDescription, value); IsDirty = true; } }

    // ─── ServerSettings Eigenschaften ────────────────────────────────────────

    public string SessionName
    {
        // Each setting property below follows the same pattern. The getter reads _settings, and
        // the setter writes into it, raises change notification for itself and calls MarkDirty,
        // which also rebuilds GeneratedConfig. Values are stored as given, without range checks.
        get => _settings.SessionName;
        set { _settings.SessionName = value; OnPropertyChanged(); MarkDirty(); }
    }
    public string ServerPassword
    {
        get => _settings.ServerPassword;
        set { _settings.ServerPassword = value; OnPropertyChanged(); MarkDirty(); }
    }
    public string ServerAdminPassword
    {
        get => _settings.ServerAdminPassword;
        set { _settings.ServerAdminPassword = value; OnPropertyChanged(); MarkDirty(); }
    }
    public int MaxPlayers
    {
        get => _settings.MaxPlayers;
        set { _settings.MaxPlayers = value; OnPropertyChanged(); MarkDirty(); }
    }
    public int Port
    {
        get => _settings.Port;
        set { _settings.Port = value; OnPropertyChanged(); MarkDirty(); }
    }
    public int QueryPort
    {
        get => _settings.QueryPort;
        set { _settings.QueryPort = value; OnPropertyChanged(); MarkDirty(); }
    }
    public int RCONPort
    {
        get => _settings.RCONPort;
        set { _settings.RCONPort = value; OnPropertyChanged(); MarkDirty(); }
    }
    public string RCONPassword
    {
        get => _settings.RCONPassword;
        set { _settings.RCONPassword = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool EnableRCON
    {
        get => _settings.EnableRCON;
        set { _settings.EnableRCON = value; OnPropertyChanged(); MarkDirty(); }
    }

    // Rate Settings
    public float XPMultiplier
    {
        get => _settings.XPMultiplier;
        set { _settings.XPMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float TamingSpeedMultiplier
    {
        get => _settings.TamingSpeedMultiplier;
        set { _settings.TamingSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float HarvestAmountMultiplier
    {
        get => _settings.HarvestAmountMultiplier;
        set { _settings.HarvestAmountMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float PlayerDamageMultiplier
    {
        get => _settings.PlayerDamageMultiplier;
        set { _settings.PlayerDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float PlayerResistanceMultiplier
    {
        get => _settings.PlayerResistanceMultiplier;
        set { _settings.PlayerResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float DinoDamageMultiplier
    {
        get => _settings.DinoDamageMultiplier;
        set { _settings.DinoDamageMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float DinoResistanceMultiplier
    {
        get => _settings.DinoResistanceMultiplier;
        set { _settings.DinoResistanceMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float MatingSpeedMultiplier
    {
        get => _settings.MatingSpeedMultiplier;
        set { _settings.MatingSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float EggHatchSpeedMultiplier
    {
        get => _settings.EggHatchSpeedMultiplier;
        set { _settings.EggHatchSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float BabyMatureSpeedMultiplier
    {
        get => _settings.BabyMatureSpeedMultiplier;
        set { _settings.BabyMatureSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float CropGrowthSpeedMultiplier
    {
        get => _settings.CropGrowthSpeedMultiplier;
        set { _settings.CropGrowthSpeedMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float ResourcesRespawnPeriodMultiplier
    {
        get => _settings.ResourcesRespawnPeriodMultiplier;
        set { _settings.ResourcesRespawnPeriodMultiplier = value; OnPropertyChanged(); MarkDirty(); }
    }

    // Day/Night Cycle
    public float DayCycleSpeedScale
    {
        get => _settings.DayCycleSpeedScale;
        set { _settings.DayCycleSpeedScale = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float DayTimeSpeedScale
    {
        get => _settings.DayTimeSpeedScale;
        set { _settings.DayTimeSpeedScale = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float NightTimeSpeedScale
    {
        get => _settings.NightTimeSpeedScale;
        set { _settings.NightTimeSpeedScale = value; OnPropertyChanged(); MarkDirty(); }
    }

    // Toggles
    public bool ShowMapPlayerLocation
    {
        get => _settings.ShowMapPlayerLocation;
        set { _settings.ShowMapPlayerLocation = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool ServerPVE
    {
        get => _settings.ServerPVE;
        set { _settings.ServerPVE = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool AllowCaveBuildingPVE
    {
        get => _settings.AllowCaveBuildingPVE;
        set { _settings.AllowCaveBuildingPVE = value; OnPropertyChanged(); MarkDirty(); }
    }
    public float AutoSavePeriodMinutes
    {
        get => _settings.AutoSavePeriodMinutes;
        set { _settings.AutoSavePeriodMinutes = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool EnableSpectatingOverride
    {
        get => _settings.EnableSpectatingOverride;
        set { _settings.EnableSpectatingOverride = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool AllowFlyerCarryPVE
    {
        get => _settings.AllowFlyerCarryPVE;
        set { _settings.AllowFlyerCarryPVE = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool DisableStructurePlacementCollision
    {
        get => _settings.DisableStructurePlacementCollision;
        set { _settings.DisableStructurePlacementCollision = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool PreventSpawnAnimations
    {
        get => _settings.PreventSpawnAnimations;
        set { _settings.PreventSpawnAnimations = value; OnPropertyChanged(); MarkDirty(); }
    }
    public bool DisablePvEGamma
    {
        get => _settings.DisablePvEGamma;
        set { _settings.DisablePvEGamma = value; OnPropertyChanged(); MarkDirty(); }
    }

    // URLs
    public string RemoteClusterServersListRemoteURL
    {
        get => _settings.RemoteClusterServersListRemoteURL;
        set { _settings.RemoteClusterServersListRemoteURL = value; OnPropertyChanged(); MarkDirty(); }
    }
    public string JoinServerPassword
    {
        get => _settings.JoinServerPassword;
        set { _settings.JoinServerPassword = value; OnPropertyChanged(); MarkDirty(); }
    }
    public string AdditionalNotificationURLs
    {
        get => _settings.AdditionalNotificationURLs;
        set { _settings.AdditionalNotificationURLs = value; OnPropertyChanged(); MarkDirty(); }
    }

    // ─── Generated Output ────────────────────────────────────────────────────

    public string GeneratedConfig
    {
        // This is set only internally by GeneratePreview, so the text reflects _settings as of the
        // last change.
        get => _generatedConfig;
        private set => SetField(ref _generatedConfig, value);
    }

    // ─── Commands ────────────────────────────────────────────────────────────

    public ICommand SaveCommand { get; }
    public ICommand SaveAsFileCommand { get; }
    public ICommand CopyConfigCommand { get; }
    public ICommand GoBackCommand { get; }
    public ICommand ResetCommand { get; }

    /// <summary>
    /// Every setting change goes through here, so the dirty flag and the preview text cannot drift
    /// apart from the settings.
    /// </summary>
    private void MarkDirty() { IsDirty = true; GeneratePreview(); }

    public void GeneratePreview()
    {
        // Regenerates the whole INI text from the current settings object on every call; there is
        // no incremental update.
        GeneratedConfig = ArkConfigGeneratorService.Generate(_settings);
    }

    private async Task SaveAsync()
    {
        // The editable name and description are written into the project first. The settings are
        // then serialized, so ConfigJson matches what is on screen at the moment of saving.
        _project.Name = ProjectName;
        _project.Description = ProjectDescription;
        _project.ConfigJson = JsonSerializer.Serialize(_settings);

        // On failure the error is shown and the method returns before clearing IsDirty, so the
        // editor still counts as unsaved.
        try { await _db.SaveProjectAsync(_project); }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Projekt konnte nicht gespeichert werden:\n{ex.Message}", "Fehler",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return;
        }
        IsDirty = false;
        System.Windows.MessageBox.Show("Projekt gespeichert!", "Gespeichert",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    private void SaveAsFile()
    {
        var dlg = new Microsoft.Win32.SaveFileDialog
        {
            Title = "GameUserSettings.ini speichern",
            Filter = "INI Files (*.ini)|*.ini|All Files (*.*)|*.*",
            FileName = "GameUserSettings.ini"
        };
        // ShowDialog returns a nullable bool, and comparing it with true treats both cancel
        // (false) and null as no export.
        if (dlg.ShowDialog() == true)
        {
            // Writes the cached preview text, which MarkDirty keeps in step with _settings, so no
            // fresh generation is needed here.
            File.WriteAllText(dlg.FileName, GeneratedConfig);
            System.Windows.MessageBox.Show($"Config gespeichert:\n{dlg.FileName}", "Export erfolgreich",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }
    }

    private static void CopyToClipboard(string text)
    {
        // Both the clipboard and the message box are WPF calls, so this runs on the UI thread,
        // where command handlers are invoked.
        System.Windows.Clipboard.SetText(text);
        System.Windows.MessageBox.Show("In die Zwischenablage kopiert!", "Kopiert",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    private void ResetToDefaults()
    {
        var result = System.Windows.MessageBox.Show("Alle Einstellungen auf Standard zurücksetzen?", "Zurücksetzen",
            System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);
        // Any answer other than Yes leaves the current settings untouched.
        if (result != System.Windows.MessageBoxResult.Yes) return;

        // The game is taken from the project, so a reset ArkSA project stays ArkSA. The new object
        // holds whatever defaults ArkServerSettings defines.
        _settings = new ArkServerSettings { Game = _project.Game };
        // An empty property name tells WPF bindings that all properties changed. This is needed
        // because every setting getter now reads from the new object. MarkDirty then rebuilds the
        // preview and flags the project as unsaved.
        OnPropertyChanged(string.Empty);
        MarkDirty();
    }
}
