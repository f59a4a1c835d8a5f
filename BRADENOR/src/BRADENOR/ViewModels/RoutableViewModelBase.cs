/*
 * Base for routable view models: HostScreen forwards to the settable SELSAVIAScreen, and
 * UrlPathSegment is the first five characters of a new GUID.
 */
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;
using System;

namespace BRADENOR.ViewModels
{
    public class RoutableViewModelBase : ViewModelBase, IRoutableViewModel
    {
        public IScreen HostScreen => SELSAVIAScreen;
        public ICYDScreen SELSAVIAScreen { get; set; }
        public string UrlPathSegment { get; } = Guid.NewGuid().ToString().Substring(0, 5);
    }
}
