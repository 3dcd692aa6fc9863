using System.Windows;

namespace GsConfigTool;

public partial class App : Application
{
}
