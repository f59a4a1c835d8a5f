using System;
using System.IO;
using System.Threading.Tasks;
using App.Alerts;
using App.Configuration;
using App.Localization2;
using App.Providers;
using BRADENOR.Models;
using BRADENOR.Services.Bridge;

namespace App.Drives
{
    /// <summary>
    /// Imports contacts from a file, or encrypts a file for the user's own public key and deletes
    /// the plaintext original.
    /// </summary>
    public class ContactImportCommand: IMessageSender
    {
        private readonly FileManager fileManager;
        private BRADENOR.Models.IContactManager contactManager;
        private IMessageBus messageBus;
        private EncryptionKey encryptionKey;
        private CertificateLocator certificateLocator;
        public ContactImportCommand (FileManager fileManagerArg, BRADENOR.Models.IContactManager contactManagerArg, IMessageBus messageBusArg, EncryptionKey encryptionKeyArg, CertificateLocator certificateLocatorArg)
        {
            fileManager = fileManagerArg;
            contactManager = contactManagerArg;
            messageBus = messageBusArg;
            encryptionKey = encryptionKeyArg;
            certificateLocator = certificateLocatorArg;
        }
    
        public async Task SendNotice (string uri)
        {
            // The notice is posted only after the import completes; a failing import throws before
            // it.
            await contactManager.ImportContactFromFile(uri);

            messageBus.A(new NameHolder(StringTable.CK()));
        }

        public async Task<bool> SendBatch (string uri, System.Collections.Generic.List<PublicKey> paths, System.String[]? names = null)
        {
            // Recipients come from the user's own key only; the paths and names arguments are not
            // used here.
            var all = await RecipientKeyExtensions.GetPublicKeysAsync(certificateLocator, new PublicKey[] { encryptionKey.GetPublicKey() });

            // The output sits next to the input with the Constants.dotcyd suffix appended, and
            // FileMode.Create overwrites an existing file of that name.
            using (Stream readStream = File.OpenRead(uri))
            using (FileStream sourceFileStream = new FileStream((uri + BRADENOR.Models.Constants.dotcyd), FileMode.Create, FileAccess.Write))
            using (Stream encodedStream = fileManager.A(sourceFileStream, null, all))
            {
                readStream.CopyTo(encodedStream);
            }

            // Deletion happens only after the using block has closed every stream; any exception
            // above leaves the original in place.
            File.Delete(uri);

            return true;
        }
    }

    /// <summary>
    /// Decrypts a file from its path and deletes the encrypted input when that succeeds.
    /// </summary>
    public class DecryptFileCommand: IMessageSender
    {
        private readonly FileManager fileManager;
        public DecryptFileCommand (FileManager fileManagerArg)
        {
            fileManager = fileManagerArg;
        }
    
        public async Task SendNotice (string uri)
        {
            fileManager.A(uri);
        }

        /// <summary>
        /// Any exception yields false and leaves the input file on disk; deletion is reached only
        /// after decryption finished.
        /// </summary>
        public async Task<bool> SendBatch (string path, System.Collections.Generic.List<PublicKey> paths, System.String[]? names = null)
        {
            try
            {
                using (Stream readStream = File.OpenRead(path))
                {
                    await fileManager.A(readStream, INotificationService.A(path));
                }

                // The read stream is closed by this point, so the file is no longer held open when
                // it is deleted.
                File.Delete(path);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }

        }
    }
}
