using App.Configuration;
using App.Providers;
using SELSAVIA.NextcloudGateway;
using ReactiveUI;
using System.Collections.Generic;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the popup asking whether a Nextcloud client may connect with one of the
    /// applicant's accounts. The user either allows it with the chosen account or refuses.
    /// </summary>
    public class NextcloudClientApprovalPopupViewModel : RoutableViewModelBase
    {
        private ClientApproval? _approval;
        private GatewayAccount? _selectedAccount;

        public ClientApproval? Approval
        {
            get => _approval;

            set
            {
                _approval = value;

                // Preselects the first account; an approval with an empty account list would throw
                // here.
                SelectedAccount = value?.Accounts()[0];

                // These properties read the approval on each get, so they are raised by hand
                // rather than tracked.
                this.RaisePropertyChanged(nameof(Message));
                this.RaisePropertyChanged(nameof(Accounts));
                this.RaisePropertyChanged(nameof(HasSeveralAccounts));
            }
        }

        public string? Message => _approval is null ? null : string.Format(LocalizedStrings.NextcloudServerApprovalMessage(), _approval.Applicant());

        public IReadOnlyList<GatewayAccount>? Accounts => _approval?.Accounts();

        /// <summary>
        /// Whether the screen must offer a choice rather than name the single account.
        /// </summary>
        public bool HasSeveralAccounts => _approval is not null && _approval.Accounts().Count > 1;

        public GatewayAccount? SelectedAccount
        {
            get => _selectedAccount;

            set => this.RaiseAndSetIfChanged(ref _selectedAccount, value);
        }

        /// <summary>
        /// Authorises the request with the account the user chose.
        /// </summary>
        public void Allow()
        {
            SELSAVIAScreen.Clear();
            // TrySetResult makes a second answer a no-op, so a later Allow or Cancel cannot change
            // the decision already given.
            _approval?.Decision.TrySetResult(SelectedAccount);
        }

        /// <summary>
        /// Declines the request, reported as no account at all.
        /// </summary>
        public void Cancel()
        {
            SELSAVIAScreen.Clear();
            // A refusal completes the decision with null rather than cancelling it, so the waiting
            // side sees no exception.
            _approval?.Decision.TrySetResult(null);
        }
    }
}
