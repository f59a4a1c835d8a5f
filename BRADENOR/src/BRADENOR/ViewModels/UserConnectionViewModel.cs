/*
 * Represents one row of the account list built by UserArrayViewModel. A row is either a login and
 * provider icon tied to a UserConnection, or, with IsButtonDrive false, the add-account entry that
 * has no connection.
 */
using Avalonia.Media;
using BRADENOR.Models;
using ReactiveUI;

namespace BRADENOR.ViewModels;

public class UserConnectionViewModel : ViewModelBase
{
    private string _login = null!;
    private IImage _icon = null!;

    public string Login
    {
        get => _login;
        set => this.RaiseAndSetIfChanged(ref _login, value);
    }

    public IImage Icon
    {
        get => _icon;
        set => this.RaiseAndSetIfChanged(ref _icon, value);
    }

    public UserConnection UserConnection { get; internal set; } = null!;

    public bool IsButtonDrive { get; set; }
}
