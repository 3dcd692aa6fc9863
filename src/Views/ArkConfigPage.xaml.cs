/*
 * Code-behind for the Ark configuration page; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace GsConfigTool.Views;

public partial class ArkConfigPage : UserControl
{
    public ArkConfigPage()
    {
        InitializeComponent();
    }
}
