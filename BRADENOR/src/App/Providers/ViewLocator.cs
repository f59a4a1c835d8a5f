/*
 * Maps popup and alert view models to their views for ReactiveUI's routing. ResolveView
 * pattern-matches the runtime type of the view model, creates a fresh view of the matching type
 * and sets its DataContext to that view model. The contract argument is not used, so each view
 * model type always gets the same view.
 */
using App.Alerts;
using BRADENOR.ViewModels;
using ReactiveUI;
using Splat;
using System;

namespace App.Providers
{
    public class ViewLocator : IViewLocator, IEnableLogger
    {
        /// <summary>
        /// Arms are tried top to bottom, so if one listed view model ever derived from another, the
        /// earlier arm would win.
        /// </summary>
        public IViewFor ResolveView<T>(T viewModel, string? contract = null) => viewModel switch
        {
            AlertViewModel context => new AlertView() { DataContext = context },
            AccountCertificationRequiredPopupViewModel context => new AccountCertificationRequiredPopup() { DataContext = context },
            CertificationInformationPopupViewModel context => new CertificationInformationPopup() { DataContext = context },
            CertifRequestSentPopupViewModel context => new CertifRequestSentPopup() { DataContext = context },
            ModalErrorViewModel context => new ModalError() { DataContext = context },
            ModalSuccessViewModel context => new ModalSuccess() { DataContext = context },
            ChangePasswordPopupViewModel context => new ChangePasswordPopupView() { DataContext = context },
            PlatformTrustPopupViewModel context => new PlatformTrustPopup() { DataContext = context },
            PairingCodePopupViewModel context => new PairingCodePopup { DataContext = context },
            NextcloudClientApprovalPopupViewModel context => new NextcloudClientApprovalPopup() { DataContext = context },
            NextcloudClientConnectPopupViewModel context => new NextcloudClientConnectPopup() { DataContext = context },
            _ => throw new ArgumentOutOfRangeException(nameof(viewModel))
        };
    }
}
