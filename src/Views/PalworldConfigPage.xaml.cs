/*
 * Code-behind for the Palworld configuration page; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace GsConfigTool.Views;

public partial class PalworldConfigPage : UserControl
{
    public PalworldConfigPage()
    {
        InitializeComponent();
    }
}
