/*
 * Base for view models that raise PropertyChanged: SetField stores a new value only when it
 * differs by the type's default equality comparer, then reports the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GsConfigTool.Helpers;

public abstract class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
