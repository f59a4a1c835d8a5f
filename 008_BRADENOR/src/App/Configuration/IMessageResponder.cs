namespace App.Configuration;

/// <summary>
/// Turns a pairing context into the reply message sent back during pairing.
/// </summary>
public interface IMessageResponder
{
    ResponseMessage Respond(PairingContext context);
}
