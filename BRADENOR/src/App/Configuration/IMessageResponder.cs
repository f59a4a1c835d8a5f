/*
 * Declares a contract that maps a PairingContext to a GroupCatalogBase.
 */
namespace App.Configuration;

public interface IMessageResponder
{
    GroupCatalogBase Respond(PairingContext context);
}
