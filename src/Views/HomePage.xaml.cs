/*
 * Code-behind for the home page; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace GsConfigTool.Views;

public partial class HomePage : UserControl
{
    public HomePage()
    {
        InitializeComponent();
    }
}
