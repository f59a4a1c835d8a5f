/*
 * Extends the ReactiveUI IScreen with typed navigation to a RoutableViewModelBase, an optional
 * action on it, and Clear.
 */
using ReactiveUI;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface ICYDScreen : IScreen
    {
        void Navigate<T>(Action<T>? complement = null) where T : RoutableViewModelBase;
        void Clear();
    }
}
