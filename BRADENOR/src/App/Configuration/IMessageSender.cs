/*
 * Declares async sending of plain notices and of public-key batches to a target, with batch
 * success returned as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Configuration;

public interface IMessageSender
{
    Task SendNotice(string message);
    Task<bool> SendBatch(string target, List<PublicKey> publicKeys, string[]? options = null);
}
