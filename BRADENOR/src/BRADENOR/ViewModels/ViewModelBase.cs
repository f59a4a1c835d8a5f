/*
 * Shared base that gives every view model ReactiveUI change notification.
 */
using ReactiveUI;

namespace BRADENOR.ViewModels;

public class ViewModelBase : ReactiveObject
{
}
