/*
 * Shows or hides an empty-state element to match the project count once a ProjectsViewModel
 * becomes the data context, and passes a clicked button's project to the main window's view model
 * to open it.
 */
using System.Windows;
using System.Windows.Controls;
using GsConfigTool.Models;
using GsConfigTool.ViewModels;

namespace GsConfigTool.Views;
/// <summary>Interaction logic for ProjectsPage.xaml</summary>
public partial class ProjectsPage : UserControl
{
    public ProjectsPage()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is ProjectsViewModel vm)
        {
            vm.Projects.CollectionChanged += (_, _) => UpdateEmptyState(vm);
            vm.PropertyChanged += (_, args) => { if (args.PropertyName == nameof(ProjectsViewModel.Projects)) UpdateEmptyState(vm); };
            // Sets the initial visibility, since no change event fires for projects already
            // present.
            UpdateEmptyState(vm);
        }
    }

    private void UpdateEmptyState(ProjectsViewModel vm)
    {
        if (EmptyState is not null)
            EmptyState.Visibility = vm.Projects.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OpenProject_Click(object sender, RoutedEventArgs e)
    {
        // Other senders or tags are ignored.
        if (sender is Button btn && btn.Tag is ServerProject project)
        {
            // Without a main window or a MainViewModel context, nothing opens.
            var mainVm = Application.Current.MainWindow?.DataContext as MainViewModel;
            mainVm?.OpenProject(project);
        }
    }
}
