using BRADENOR.ViewModels;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;

namespace Tests.Screens;

/// <summary>
/// The host the routed popups navigate on. The program's host, MainWindowViewModel, cannot be made
/// here: its services read hidden texts as they are built. This one navigates as it does: the
/// popup from the program's ViewModelFactory, given this screen, then the stack reset to it.
/// </summary>
internal sealed class TestScreen(ViewModelFactory factory) : ICYDScreen
{
    public RoutingState Router { get; } = new RoutingState(null);

    public void Navigate<T>(Action<T>? complement = null) where T : RoutableViewModelBase
    {
        var popup = factory.Create<T>();
        popup.SELSAVIAScreen = this;
        Router.NavigateAndReset.Execute(popup).Subscribe();
        complement?.Invoke(popup);
    }

    public void Clear() => Router.NavigationStack.Clear();
}
