/*
 * Code-behind for the main window; its constructor only loads the XAML layout.
 */
using System.Windows;

namespace GsConfigTool;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
