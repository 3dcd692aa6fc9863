/*
 * Edits one Palworld server project as a view model. Each bound setting writes into a
 * PalworldServerSettings object, marks the project dirty and rebuilds the INI preview through
 * PalworldConfigGeneratorService. Besides saving to the database, exporting and copying, it can
 * replace the whole settings object from an imported INI file via ConfigImportService, or from a
 * template offered by TemplateService. Both keep the current server name. After any such
 * replacement it raises a change for all properties, so bindings re-read the new object.
 */
using System.IO;
using System.Text.Json;
using System.Windows.Input;
using GsConfigTool.Helpers;
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.ViewModels;

public class PalworldConfigViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly MainViewModel _main;

    private ServerProject _project;
    /// <summary>
    /// All setting properties read and write this object directly. Import and template loading
    /// replace the reference rather than copying values into it.
    /// </summary>
    private PalworldServerSettings _settings;
    private bool _isDirty = false;

    private string _projectName;
    private string _projectDescription;
    private string _generatedConfig = "";

    /// <summary>
    /// These are fixed choice lists for the Difficulty and DeathPenalty string settings. The
    /// properties themselves accept any string; these lists only offer values to pick from.
    /// </summary>
    public List<string> DifficultyOptions { get; } = new() { "None", "Normal", "Difficult" };
    public List<string> DeathPenaltyOptions { get; } = new() { "None", "Item", "ItemAndEquipment", "All" };

    public PalworldConfigViewModel(DatabaseService db, MainViewModel main, ServerProject project = null)
    {
        _db = db;
        _main = main;

        if (project != null)
        {
            _project = project;
            // A null deserialization result falls back to default settings. Unlike the ARK editor,
            // no game is stored on the settings, only on the project.
            _settings = JsonSerializer.Deserialize<PalworldServerSettings>(project.ConfigJson) ?? new PalworldServerSettings();
        }
        else
        {
            // A new project is tagged as Palworld here, which OpenProject later uses to route it
            // back to this editor.
            _project = new ServerProject { Game = GameType.Palworld, Name = "Neuer Palworld Server" };
            _settings = new PalworldServerSettings();
        }

        // Name and description stay in these fields until SaveAsync copies them into _project.
        _projectName = _project.Name;
        _projectDescription = _project.Description;

        // SaveAsync runs through an async lambda in a plain Action and reports its own database
        // errors.
        SaveCommand = new RelayCommand(async () => await SaveAsync());
        SaveAsFileCommand = new RelayCommand(SaveAsFile);
        CopyConfigCommand = new RelayCommand(() => CopyToClipboard(GeneratedConfig));
        // Back replaces this editor with the start page through NavigateTo, with no prompt about
        // unsaved changes.
        GoBackCommand = new RelayCommand(() => _main.NavigateTo("Home"));
        ImportConfigCommand = new RelayCommand(ImportConfig);
        // This command is typed, so the bound parameter must be a ServerTemplate or null, since
        // RelayCommand<T> casts it.
        LoadTemplateCommand = new RelayCommand<ServerTemplate>(LoadTemplate);

        // Builds the first preview, so the output reflects the loaded or default settings before
        // any edit.
        GeneratePreview();
    }

    public bool IsDirty { get => _isDirty; set => SetField(ref _isDirty, value); }
    /// <summary>
    /// Setting the name or description flags the project dirty on every assignment but leaves the
    /// preview alone, as neither belongs to the generated INI.
    /// </summary>
    public string ProjectName { get => _projectName; set { SetField(ref _projectName, value); IsDirty = true; } }
    public string ProjectDescription { get => _projectDescription; set { SetField(ref _projectDescription, value); IsDirty = true; } }

    // ─── Basis ───────────────────────────────────────────────
    public string ServerName         { get => _settings.ServerName;          set { _settings.ServerName = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// Every setting property follows one pattern: read from _settings, write into it, notify for
    /// itself, then call MarkDirty, which sets IsDirty and regenerates GeneratedConfig. No value is
    /// range-checked or validated here.
    /// </summary>
    public string ServerDescription  { get => _settings.ServerDescription;   set { _settings.ServerDescription = value; OnPropertyChanged(); MarkDirty(); } }
    public string AdminPassword      { get => _settings.AdminPassword;       set { _settings.AdminPassword = value; OnPropertyChanged(); MarkDirty(); } }
    public string ServerPassword     { get => _settings.ServerPassword;      set { _settings.ServerPassword = value; OnPropertyChanged(); MarkDirty(); } }
    public string PublicIP           { get => _settings.PublicIP;            set { _settings.PublicIP = value; OnPropertyChanged(); MarkDirty(); } }
    public int    PublicPort         { get => _settings.PublicPort;          set { _settings.PublicPort = value; OnPropertyChanged(); MarkDirty(); } }
    public int    CoopPlayerMaxNum   { get => _settings.CoopPlayerMaxNum;    set { _settings.CoopPlayerMaxNum = value; OnPropertyChanged(); MarkDirty(); } }
    public int    ServerPlayerMaxNum { get => _settings.ServerPlayerMaxNum;  set { _settings.ServerPlayerMaxNum = value; OnPropertyChanged(); MarkDirty(); } }
    public string Region             { get => _settings.Region;              set { _settings.Region = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// Difficulty is stored as free text, and DifficultyOptions only lists the suggested values.
    /// </summary>
    public string Difficulty         { get => _settings.Difficulty;          set { _settings.Difficulty = value; OnPropertyChanged(); MarkDirty(); } }

    // ─── Rates ───────────────────────────────────────────────
    public float DayTimeSpeedRate   { get => _settings.DayTimeSpeedRate;    set { _settings.DayTimeSpeedRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float NightTimeSpeedRate { get => _settings.NightTimeSpeedRate;  set { _settings.NightTimeSpeedRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float ExpRate            { get => _settings.ExpRate;             set { _settings.ExpRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalCaptureRate     { get => _settings.PalCaptureRate;      set { _settings.PalCaptureRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalSpawnNumRate    { get => _settings.PalSpawnNumRate;     set { _settings.PalSpawnNumRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float EnemyDropItemRate  { get => _settings.EnemyDropItemRate;   set { _settings.EnemyDropItemRate = value; OnPropertyChanged(); MarkDirty(); } }
    /// <summary>
    /// Like Difficulty, this is stored as text, and its choices come from DeathPenaltyOptions.
    /// </summary>
    public string DeathPenalty      { get => _settings.DeathPenalty;        set { _settings.DeathPenalty = value; OnPropertyChanged(); MarkDirty(); } }

    // Pal stats
    public float PalDamageRateAttack           { get => _settings.PalDamageRateAttack;           set { _settings.PalDamageRateAttack = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalDamageRateDefense          { get => _settings.PalDamageRateDefense;          set { _settings.PalDamageRateDefense = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalStomachDecreaseRate        { get => _settings.PalStomachDecreaseRate;        set { _settings.PalStomachDecreaseRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalStaminaDecreaseRate        { get => _settings.PalStaminaDecreaseRate;        set { _settings.PalStaminaDecreaseRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalAutoHPRegeneRate           { get => _settings.PalAutoHPRegeneRate;           set { _settings.PalAutoHPRegeneRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PalAutoHpRegeneRateInSleep    { get => _settings.PalAutoHpRegeneRateInSleep;    set { _settings.PalAutoHpRegeneRateInSleep = value; OnPropertyChanged(); MarkDirty(); } }

    // Player stats
    public float PlayerDamageRateAttack        { get => _settings.PlayerDamageRateAttack;        set { _settings.PlayerDamageRateAttack = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerDamageRateDefense       { get => _settings.PlayerDamageRateDefense;       set { _settings.PlayerDamageRateDefense = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerStomachDecreaseRate     { get => _settings.PlayerStomachDecreaseRate;     set { _settings.PlayerStomachDecreaseRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerStaminaDecreaseRate     { get => _settings.PlayerStaminaDecreaseRate;     set { _settings.PlayerStaminaDecreaseRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerAutoHPRegeneRate        { get => _settings.PlayerAutoHPRegeneRate;        set { _settings.PlayerAutoHPRegeneRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float PlayerAutoHpRegeneRateInSleep { get => _settings.PlayerAutoHpRegeneRateInSleep; set { _settings.PlayerAutoHpRegeneRateInSleep = value; OnPropertyChanged(); MarkDirty(); } }

    // Build/Inventory
    public float BuildObjectDamageRate              { get => _settings.BuildObjectDamageRate;              set { _settings.BuildObjectDamageRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float BuildObjectDeteriorationDamageRate { get => _settings.BuildObjectDeteriorationDamageRate; set { _settings.BuildObjectDeteriorationDamageRate = value; OnPropertyChanged(); MarkDirty(); } }

    // Camp / Guild
    public int   BaseCampMaxNum         { get => _settings.BaseCampMaxNum;         set { _settings.BaseCampMaxNum = value; OnPropertyChanged(); MarkDirty(); } }
    public int   BaseCampWorkerMaxNum   { get => _settings.BaseCampWorkerMaxNum;   set { _settings.BaseCampWorkerMaxNum = value; OnPropertyChanged(); MarkDirty(); } }
    public float CollectionDropRate     { get => _settings.CollectionDropRate;     set { _settings.CollectionDropRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float CollectionObjectHpRate { get => _settings.CollectionObjectHpRate; set { _settings.CollectionObjectHpRate = value; OnPropertyChanged(); MarkDirty(); } }
    public float CollectionObjectRespawnSpeedRate { get => _settings.CollectionObjectRespawnSpeedRate; set { _settings.CollectionObjectRespawnSpeedRate = value; OnPropertyChanged(); MarkDirty(); } }

    // Features
    public bool bIsPvP                         { get => _settings.bIsPvP;                         set { _settings.bIsPvP = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnablePlayerToPlayerDamage     { get => _settings.bEnablePlayerToPlayerDamage;     set { _settings.bEnablePlayerToPlayerDamage = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableFriendlyFire             { get => _settings.bEnableFriendlyFire;             set { _settings.bEnableFriendlyFire = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableInvaderEnemy             { get => _settings.bEnableInvaderEnemy;             set { _settings.bEnableInvaderEnemy = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bCanPickupOtherGuildDeathPenaltyDrop { get => _settings.bCanPickupOtherGuildDeathPenaltyDrop; set { _settings.bCanPickupOtherGuildDeathPenaltyDrop = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableDefenseOtherGuildPlayer  { get => _settings.bEnableDefenseOtherGuildPlayer;  set { _settings.bEnableDefenseOtherGuildPlayer = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableFastTravel               { get => _settings.bEnableFastTravel;               set { _settings.bEnableFastTravel = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bIsStartLocationSelectByMap     { get => _settings.bIsStartLocationSelectByMap;     set { _settings.bIsStartLocationSelectByMap = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bExistPlayerAfterLogout         { get => _settings.bExistPlayerAfterLogout;         set { _settings.bExistPlayerAfterLogout = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableNonLoginPenalty          { get => _settings.bEnableNonLoginPenalty;          set { _settings.bEnableNonLoginPenalty = value; OnPropertyChanged(); MarkDirty(); } }
    public int  DropItemMaxNum                  { get => _settings.DropItemMaxNum;                  set { _settings.DropItemMaxNum = value; OnPropertyChanged(); MarkDirty(); } }
    public float DropItemAliveForPlayerTime     { get => _settings.DropItemAliveForPlayerTime;      set { _settings.DropItemAliveForPlayerTime = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableAimAssistPad             { get => _settings.bEnableAimAssistPad;             set { _settings.bEnableAimAssistPad = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bEnableAimAssistKeyboard        { get => _settings.bEnableAimAssistKeyboard;        set { _settings.bEnableAimAssistKeyboard = value; OnPropertyChanged(); MarkDirty(); } }
    public bool bActiveUNKO                     { get => _settings.bActiveUNKO;                     set { _settings.bActiveUNKO = value; OnPropertyChanged(); MarkDirty(); } }

    // Network
    public bool   RCONEnabled  { get => _settings.RCONEnabled;  set { _settings.RCONEnabled = value; OnPropertyChanged(); MarkDirty(); } }
    public int    RCONPort     { get => _settings.RCONPort;      set { _settings.RCONPort = value; OnPropertyChanged(); MarkDirty(); } }
    public bool   bUseAuth     { get => _settings.bUseAuth;      set { _settings.bUseAuth = value; OnPropertyChanged(); MarkDirty(); } }
    public string BanListURL   { get => _settings.BanListURL;    set { _settings.BanListURL = value; OnPropertyChanged(); MarkDirty(); } }

    public string GeneratedConfig { get => _generatedConfig; private set => SetField(ref _generatedConfig, value); }

    /// <summary>
    /// This is computed on each read by calling TemplateService, so every binding refresh gets the
    /// list from that call rather than from a cached copy.
    /// </summary>
    public IReadOnlyList<ServerTemplate> Templates => TemplateService.GetPalworldTemplates();

    public ICommand SaveCommand { get; }
    public ICommand SaveAsFileCommand { get; }
    public ICommand CopyConfigCommand { get; }
    public ICommand GoBackCommand { get; }
    public ICommand ImportConfigCommand { get; }
    public ICommand LoadTemplateCommand { get; }

    /// <summary>
    /// This is the single path for all setting changes, which keeps the dirty flag and the preview
    /// in step with _settings.
    /// </summary>
    private void MarkDirty() { IsDirty = true; GeneratePreview(); }
    /// <summary>
    /// Regenerates the full INI text from _settings on every call. Setters call it through
    /// MarkDirty, and the constructor calls it once.
    /// </summary>
    public void GeneratePreview() => GeneratedConfig = PalworldConfigGeneratorService.Generate(_settings);

    private async Task SaveAsync()
    {
        // Name, description and the JSON form of the settings are written into the project just
        // before the database call, so the saved record matches the editor.
        _project.Name = ProjectName;
        _project.Description = ProjectDescription;
        _project.ConfigJson = JsonSerializer.Serialize(_settings);
        // If saving throws, the error is shown and IsDirty stays set, so the project still reads
        // as unsaved.
        try { await _db.SaveProjectAsync(_project); }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Projekt konnte nicht gespeichert werden:\n{ex.Message}", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return;
        }
        IsDirty = false;
        System.Windows.MessageBox.Show("Projekt gespeichert!", "Gespeichert", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    private void SaveAsFile()
    {
        var dlg = new Microsoft.Win32.SaveFileDialog
        {
            Title = "PalWorldSettings.ini speichern",
            Filter = "INI Files (*.ini)|*.ini|All Files (*.*)|*.*",
            FileName = "PalWorldSettings.ini"
        };
        // Only an explicit true from the dialog exports. Cancel returns false, and null is treated
        // the same way.
        if (dlg.ShowDialog() == true)
        {
            // Regenerates the text from _settings rather than reading GeneratedConfig. Both come
            // from the same generator and settings, so the file matches the preview.
            File.WriteAllText(dlg.FileName, PalworldConfigGeneratorService.Generate(_settings));
            System.Windows.MessageBox.Show($"Config gespeichert:\n{dlg.FileName}", "Export erfolgreich", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }
    }

    private void ImportConfig()
    {
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Title = "PalWorldSettings.ini importieren",
            Filter = "INI Files (*.ini)|*.ini|All Files (*.*)|*.*",
            FileName = "PalWorldSettings.ini"
        };
        // Cancelling the dialog leaves the current settings untouched.
        if (dlg.ShowDialog() != true) return;

        // The server name is remembered before the import replaces the whole settings object. If
        // the imported file yields a null or empty ServerName, the old name is put back, so
        // importing a file without a server name keeps "My Server".
        var prevName = _settings.ServerName;
        _settings = ConfigImportService.ImportPalworld(File.ReadAllText(dlg.FileName));
        if (string.IsNullOrEmpty(_settings.ServerName)) _settings.ServerName = prevName;

        // An empty property name tells WPF that every property changed, which is needed because
        // all getters now read from the new object. MarkDirty then rebuilds the preview and marks
        // the project unsaved.
        OnPropertyChanged(string.Empty);
        MarkDirty();
        System.Windows.MessageBox.Show("Config erfolgreich importiert!", "Import", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }

    private void LoadTemplate(ServerTemplate template)
    {
        // Does nothing for a null template, or for one without Palworld settings, before any
        // prompt is shown.
        if (template?.PalSettings == null) return;
        var result = System.Windows.MessageBox.Show(
            $"Template \"{template.Name}\" laden?\nAlle aktuellen Einstellungen werden überschrieben!",
            "Template laden", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
        // Any answer other than Yes keeps the current settings.
        if (result != System.Windows.MessageBoxResult.Yes) return;

        // The current server name survives the template load; every other setting comes from the
        // template.
        var currentName = _settings.ServerName;
        _settings = template.PalSettings;
        _settings.ServerName = currentName;
        // Signals that all properties changed, so bindings re-read the new object. MarkDirty then
        // regenerates the preview and flags the project unsaved.
        OnPropertyChanged(string.Empty);
        MarkDirty();
    }

    private static void CopyToClipboard(string text)
    {
        // Copies the given text, here the cached preview, and confirms with a message box.
        System.Windows.Clipboard.SetText(text);
        System.Windows.MessageBox.Show("In die Zwischenablage kopiert!", "Kopiert", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
    }
}
