using System.Collections.ObjectModel;
using App.Providers;
using BrireBex.Core.Entity;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// The address bar of the file browser: the folders from the drive's root to the one shown.
    /// </summary>
    public class AddressBarViewModel : ViewModelBase
    {
        private readonly IMessageBus _messageBus;
        private readonly ILogger<AddressBarViewModel> _logger;
        private ObservableCollection<DriveFileEntity> _actualPath;

        public AddressBarViewModel(ObservableCollection<DriveFileEntity> actualPath, IMessageBus messageBus, ILogger<AddressBarViewModel> logger)
        {
            _actualPath = actualPath;
            _messageBus = messageBus;
            _logger = logger;
        }

        public ObservableCollection<DriveFileEntity> ActualPath
        {
            get => _actualPath;
            set => this.RaiseAndSetIfChanged(ref _actualPath, value);
        }
    }
}
