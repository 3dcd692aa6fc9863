/*
 * Acts as the navigation root of the application. It owns the single DatabaseService, holds the
 * page view model shown in CurrentPage, and is passed to every page so pages can navigate or open
 * projects. Startup initializes the database and then shows the start page. NavigateTo builds a
 * new view model for each page key, and OpenProject picks the key from a project's game.
 */
using System.Windows.Input;
using GsConfigTool.Helpers;
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.ViewModels;

public class MainViewModel : BaseViewModel
{
    private readonly DatabaseService _db;

    private BaseViewModel _currentPage;
    private string _currentPageName = "Home";
    private ServerProject _activeProject;

    public MainViewModel()
    {
        _db = new DatabaseService();
        // This is started without awaiting, so the constructor returns at once. CurrentPage stays
        // null until database initialization has finished or failed, and Home is shown after
        // either outcome.
        InitAsync();

        NavigateHomeCommand      = new RelayCommand(() => NavigateTo("Home"));
        NavigateProjectsCommand  = new RelayCommand(() => NavigateTo("Projects"));
        OpenProjectCommand       = new RelayCommand<ServerProject>(OpenProject);
        NewArkSECommand          = new RelayCommand(() => NavigateTo("ArkSE"));
        NewArkSACommand          = new RelayCommand(() => NavigateTo("ArkSA"));
        NewPalworldCommand       = new RelayCommand(() => NavigateTo("Palworld"));
    }

    public BaseViewModel CurrentPage
    {
        get => _currentPage;
        set => SetField(ref _currentPage, value);
    }

    public string CurrentPageName
    {
        get => _currentPageName;
        set => SetField(ref _currentPageName, value);
    }

    public ServerProject ActiveProject
    {
        get => _activeProject;
        set => SetField(ref _activeProject, value);
    }

    public ICommand NavigateHomeCommand     { get; }
    public ICommand NavigateProjectsCommand { get; }
    public ICommand OpenProjectCommand      { get; }
    public ICommand NewArkSECommand         { get; }
    public ICommand NewArkSACommand         { get; }
    public ICommand NewPalworldCommand      { get; }

    private async Task InitAsync()
    {
        try { await _db.InitializeAsync(); }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Datenbank konnte nicht geöffnet werden:\n{ex.Message}", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        NavigateTo("Home");
    }

    /// <summary>
    /// Each call creates a new page view model, so the state of the page being left is not kept. A
    /// parameter that is not a ServerProject becomes null, which opens an editor on a new project.
    /// An unknown key shows Home while CurrentPageName keeps the given key.
    /// </summary>
    public void NavigateTo(string page, object parameter = null)
    {
        CurrentPageName = page;
        CurrentPage = page switch
        {
            "Home"     => new HomeViewModel(this),
            "Projects" => new ProjectsViewModel(_db, this),
            "ArkSE"    => new ArkConfigViewModel(_db, this, GameType.ArkSurvivalEvolved, parameter as ServerProject),
            "ArkSA"    => new ArkConfigViewModel(_db, this, GameType.ArkSurvivalAscended, parameter as ServerProject),
            "Palworld" => new PalworldConfigViewModel(_db, this, parameter as ServerProject),
            _          => new HomeViewModel(this),
        };
    }

    public void OpenProject(ServerProject project)
    {
        // A null selection does nothing.
        if (project == null) return;
        ActiveProject = project;
        string page = project.Game switch
        {
            GameType.ArkSurvivalEvolved  => "ArkSE",
            GameType.ArkSurvivalAscended => "ArkSA",
            GameType.Palworld            => "Palworld",
            _ => "Home"
        };
        NavigateTo(page, project);
    }
}
