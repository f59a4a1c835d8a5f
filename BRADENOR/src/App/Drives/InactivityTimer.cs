/*
 * Publishes a close-dropdown and a cache-reset message on the UI thread after a period without
 * pointer presses. The timer starts disabled, and each ResetTimer call arms it once for the
 * configured minutes, so it never fires until ResetTimer is first called.
 */
using App.Configuration;
using App.Providers;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using Core;

namespace App.Drives
{
    public class InactivityTimer : IBackgroundService, IDisposable
    {
        private readonly Timer _timer;
        private readonly ISettingsStore _settingsManager;
        private IMessageBus _events;

        public InactivityTimer(IMessageBus ev, ISettingsStore settingsManager)
        {
            _events = ev;
            _settingsManager = settingsManager;
            _timer = new Timer(OnTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The timeout is read on every reset, so a changed setting applies from the next pointer
        /// press; the infinite period makes each arming one-shot.
        /// </summary>
        public void ResetTimer() => _timer.Change(TimeSpan.FromMinutes(_settingsManager.GetInactivityTimeoutMinutes()), Timeout.InfiniteTimeSpan);

        private void OnTimerElapsed(object? state) => Task.Run(GoInactive); // Fermer dans un thread secondaire

        public void OnPointerPressed(TopLevel topLevel, PointerPressedEventArgs e) => ResetTimer();

        public void Dispose() => _timer?.Dispose();

        private void GoInactive() => Dispatcher.UIThread.Post(DoGoInactive);

        private void DoGoInactive()
        {
            _events.Publish(new CloseDropDownMessage(false));
            _events.Publish(new CacheResetMessage(true));
        }
    }
}
