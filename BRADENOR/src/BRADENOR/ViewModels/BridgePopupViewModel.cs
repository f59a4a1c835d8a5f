using System.Reactive;
using App.Providers;
using BRADENOR.Services.Bridge;
using Core;
using BRADENOR.ViewModels.Interfaces;
using Microsoft.Extensions.Logging;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Moves the account to another device, from this one: on the account screen's request it
    /// opens the bridge, shows the code the other device sends, and on confirmation sends the
    /// profile.
    /// </summary>
    public class BridgePopupViewModel : ViewModelBase, IBridgePopupViewModel
    {
        /// <summary>The steps of the popup, in order.</summary>
        public enum BridgeStep
        {
            Start,
            Code,
            Failed,
            Done
        }

        private readonly IBridgeServerService _bridge;
        private readonly ILogger<BridgePopupViewModel> _logger;
        private BridgeStep _currentStep;
        private bool _isBusy;
        private string _popupMessage;
        private string _actionCompletedMessage;

        public BridgePopupViewModel(IBridgeServerService bridge, IMessageBus messageBus, ILogger<BridgePopupViewModel> logger)
        {
            _bridge = bridge;
            _logger = logger;
            OnConfirmCommand = ReactiveCommand.CreateFromTask(Confirm);
            OnCancelCommand = ReactiveCommand.CreateFromTask(Cancel);
            OnCloseCommand = ReactiveCommand.Create(() => { IsBusy = false; });
            messageBus.Subscribe<BridgeExportRequestedMessage>(_ =>
            {
                CurrentStep = BridgeStep.Start;
                IsBusy = true;
            });
            // The bridge tells of a broken connection this way.
            messageBus.Subscribe<BrokerConnectionLost>(_ => CurrentStep = BridgeStep.Failed);
        }

        public BridgeStep CurrentStep
        {
            get => _currentStep;
            set => this.RaiseAndSetIfChanged(ref _currentStep, value);
        }

        /// <summary>The popup is open.</summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public string PopupMessage
        {
            get => _popupMessage;
            set => this.RaiseAndSetIfChanged(ref _popupMessage, value);
        }

        /// <summary>The code the other device shows, to compare before the profile goes.</summary>
        public string ActionCompletedMessage
        {
            get => _actionCompletedMessage;
            set => this.RaiseAndSetIfChanged(ref _actionCompletedMessage, value);
        }

        public ReactiveCommand<Unit, Unit> OnConfirmCommand { get; }
        public ReactiveCommand<Unit, Unit> OnCancelCommand { get; }
        public ReactiveCommand<Unit, Unit> OnCloseCommand { get; }

        private async Task Confirm()
        {
            switch (CurrentStep)
            {
                case BridgeStep.Start:
                    // Waits for the other device's code, then offers this device's key to it.
                    await _bridge.RegisterConfirmationCode(code =>
                    {
                        ActionCompletedMessage = code;
                        CurrentStep = BridgeStep.Code;
                    });
                    await _bridge.PostPublicKey();
                    break;
                case BridgeStep.Code:
                    await _bridge.SendProfile();
                    CurrentStep = BridgeStep.Done;
                    break;
                default:
                    IsBusy = false;
                    break;
            }
        }

        private async Task Cancel()
        {
            IsBusy = false;
            await _bridge.InvalidateService();
        }
    }
}
