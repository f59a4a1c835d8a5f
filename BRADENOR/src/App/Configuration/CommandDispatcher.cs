using System;
using System.Collections.Generic;
using System.Runtime.Loader;
using App.Drives;
using App.Localization2;
using App.Providers;
using Microsoft.Extensions.DependencyInjection;

namespace App.Configuration;

/// <summary>
/// Maps lower-cased command names to commands, with one shared instance each.
/// </summary>
public class CommandDispatcher
{
    private System.Collections.Generic.Dictionary<string, IMessageSender> commands;
    
    public CommandDispatcher (FileManager fileManager, BRADENOR.Models.IContactManager contactManager, IMessageBus messageBus, EncryptionKey encryptionKey,
        CertificateLocator certificateLocator, SELSAVIA.Requestor.Requestor.IHttpRequestor authority, SELSAVIA.Requestor.Requestor.IRequestAuthenticator authenticator)
    {
        // Keys are added as given; GetCommand lower-cases its lookup, so a key containing capitals
        // can never be found, and a duplicate key throws here.
        commands = new System.Collections.Generic.Dictionary<string, IMessageSender>();
        commands.Add(StringTable.ac(), new DecryptFileCommand(fileManager));
        commands.Add(StringTable.ax(), new ContactImportCommand(fileManager, contactManager, messageBus, encryptionKey, certificateLocator));
        commands.Add(StringTable.BM(), new EncryptedFileUploader(fileManager, encryptionKey, certificateLocator, authenticator, authority, messageBus));
        commands.Add(StringTable.Bm(), new NullCommand());
    }

    /// <summary>
    /// An unknown name or a null commandName falls back to the StringTable.BM() entry instead of
    /// throwing.
    /// </summary>
    public IMessageSender GetCommand (string commandName)
    {
        try
        {
            // ToLower uses the current culture.
            return commands[commandName.ToLower()];
        }
        catch
        {
            // ignored
        }
        
        return commands[StringTable.BM()];
    }
}
