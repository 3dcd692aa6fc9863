/*
 * Backs the project list. It loads all saved projects from DatabaseService into an observable
 * collection and lets the user open the selected one through MainViewModel or delete it after
 * confirmation. It also offers shortcuts to new editors. Loading starts in the constructor without
 * awaiting and shows errors in a message box instead of throwing.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GsConfigTool.Helpers;
using GsConfigTool.Models;
using GsConfigTool.Services;

namespace GsConfigTool.ViewModels;

public class ProjectsViewModel : BaseViewModel
{
    private readonly DatabaseService _db;
    private readonly MainViewModel _main;

    private ObservableCollection<ServerProject> _projects = new();
    private ServerProject _selectedProject;
    private bool _isLoading;

    public ProjectsViewModel(DatabaseService db, MainViewModel main)
    {
        _db = db;
        _main = main;

        // Open and Delete are enabled only while a project is selected. WPF re-evaluates that
        // through CommandManager.RequerySuggested, because RelayCommand forwards CanExecuteChanged
        // there.
        OpenCommand = new RelayCommand(() => _main.OpenProject(SelectedProject), () => SelectedProject != null);
        DeleteCommand = new RelayCommand(DeleteSelected, () => SelectedProject != null);
        RefreshCommand = new RelayCommand(async () => await LoadAsync());
        NewArkSECommand = new RelayCommand(() => _main.NavigateTo("ArkSE"));
        NewArkSACommand = new RelayCommand(() => _main.NavigateTo("ArkSA"));
        NewPalworldCommand = new RelayCommand(() => _main.NavigateTo("Palworld"));

        _ = LoadAsync();
    }

    public ObservableCollection<ServerProject> Projects
    {
        get => _projects;
        set => SetField(ref _projects, value);
    }

    public ServerProject SelectedProject
    {
        get => _selectedProject;
        set => SetField(ref _selectedProject, value);
    }

    public bool IsLoading
    {
        get => _isLoading;
        set => SetField(ref _isLoading, value);
    }

    public ICommand OpenCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand RefreshCommand { get; }
    public ICommand NewArkSECommand { get; }
    public ICommand NewArkSACommand { get; }
    public ICommand NewPalworldCommand { get; }

    private async Task LoadAsync()
    {
        // IsLoading is cleared in finally, so it drops back to false on both success and failure.
        IsLoading = true;
        try
        {
            var list = await _db.GetAllProjectsAsync();
            // The whole collection is replaced rather than refilled, so the Projects setter raises
            // the change that rebinds the list.
            Projects = new ObservableCollection<ServerProject>(list);
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Projekte konnten nicht geladen werden:\n{ex.Message}", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        finally { IsLoading = false; }
    }

    private async void DeleteSelected()
    {
        // This guard repeats the CanExecute check in case the command is invoked directly.
        if (SelectedProject == null) return;
        var result = System.Windows.MessageBox.Show(
            $"Projekt \"{SelectedProject.Name}\" wirklich löschen?",
            "Löschen bestätigen",
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Warning);
        if (result != System.Windows.MessageBoxResult.Yes) return;
        // On failure the method returns without reloading. After a successful delete the list is
        // reloaded from the database.
        try { await _db.DeleteProjectAsync(SelectedProject.Id); }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show($"Projekt konnte nicht gelöscht werden:\n{ex.Message}", "Fehler", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            return;
        }
        await LoadAsync();
    }
}
