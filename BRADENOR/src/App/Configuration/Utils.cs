/*
 * Helpers for the configuration views and the file-key flow. These cover path text boxes, building
 * and deduplicating per-recipient key entries, wrapping download streams, and uploading key lists.
 * SaveFileKeysAsync checks authentication, separates complete entries from incomplete ones, and
 * posts a single guest list. It then reports success, or the unsaved codes, through the message
 * bus.
 */
using App.Drives;
using App.Localization2;
using App.Providers;
using Avalonia.Controls;
using Avalonia.Data;
using SELSAVIA.Requestor.Requestor;
using Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace App.Configuration
{
    /// <summary>
    /// Turns PathValidator exceptions into a flag. The flag is only ever set, never cleared, so one
    /// flag can collect the results of several checks.
    /// </summary>
    public class TextBoxValidator
    {
        private PathValidator _pathValidator;

        public TextBoxValidator()
        {
            _pathValidator = new PathValidator();
        }

        /// <summary>
        /// Trims the text and writes back the normalized path. On a validation error the text box
        /// keeps its old content and isInvalid is set to true.
        /// </summary>
        public void TrimAndApplyTextBox(ref TextBox textBox, ref bool isInvalid)
        {
            string value = textBox.Text;

            // Null or empty text is left as is and does not mark the box invalid.
            if (string.IsNullOrEmpty(value))
                return;

            value = value.Trim();

            try
            {
                _pathValidator.NormalizePath(ref value);
                textBox.Text = value;
            }
            catch (DataValidationException)
            {
                isInvalid = true;
            }

        }

        /// <summary>
        /// Sets isInvalid to true when the name fails validation, and leaves it unchanged otherwise.
        /// </summary>
        public void ApplyValue(string value, ref bool isInvalid)
        {
            try
            {
                _pathValidator.ValidateName(value);
            }
            catch (DataValidationException)
            {
                isInvalid = true;
            }

        }
    }

    public static class RequestHelpers
    {
        public static string CreateOptionalId(bool isSelected) =>
            !isSelected ? null : Guid.NewGuid().ToString();

        /// <summary>
        /// Adds the owner, drops nulls and keeps one entry per key. Within a key, the first entry
        /// with a non-null value wins, otherwise the first entry. For example, a value-less entry
        /// followed by one with a value collapses to the second. Since the owner comes last, an
        /// earlier entry with a value outranks it.
        /// </summary>
        public static PublicKey[] MergeUniqueEntries(IEnumerable<PublicKey> entries, PublicKey owner)
        {
            return (entries ?? Enumerable.Empty<PublicKey>())
                .Where(e => e is not null)
                .Append(owner)
                .Where(e => e is not null)
                .GroupBy(e => e.GetKey())
                .Select(g =>
                {
                    return g.FirstOrDefault(e => e.GetValue() != null)
                    ?? g.First();
                })
                .ToArray();
        }

        /// <summary>
        /// Every email gets the same file id. Null or empty input gives null, not an empty array.
        /// </summary>
        public static RemoteAesEntry[] BuildEntries(string[] emails, string fileId)
        {
            if (emails == null || emails.Length == 0)
                return null;
            return emails.Select(mail => new RemoteAesEntry(mail, fileId)).ToArray();
        }

        /// <summary>
        /// Keeps each usable entry's code under one fresh shared id and discards the old labels.
        /// Entries that are null or have a blank code are dropped. Null or empty input is returned
        /// unchanged.
        /// </summary>
        public static RemoteAesEntry[] AssignNewIds(RemoteAesEntry[] entries)
        {
            if (entries == null ||
                entries.Length == 0)
            {
                return entries;
            }

            var id = Guid.NewGuid().ToString();

            return entries.Where(e => e != null && !string.IsNullOrWhiteSpace(e.GetCode())).Select(e => new RemoteAesEntry(e.GetCode(), id)).ToArray();
        }

        /// <summary>
        /// The returned task is already complete.
        /// </summary>
        public static Task<EncryptedFileReader> WrapStreamResult(Stream stream, EncryptionKey encryptionKey, ISessionProvider sessionProvider, IGroupFilter groupFilter)
        {
            SessionKey session = sessionProvider.GetSession();

            return Task.FromResult(new EncryptedFileReader(new ForwardingStream(stream), encryptionKey, session, groupFilter));
        }

        public static async Task SaveFileKeysAsync(IHttpRequestor httpRequestor, IMessageBus messenger, IRequestAuthenticator authenticator, RemoteAesEntry[] entries, byte[] aesKey, string filename, bool keepGroups = true)
        {
            if (entries == null || entries.Length == 0 || aesKey == null)
                return;

            if (authenticator == null || !authenticator.CanAuthenticate())
            {
                messenger.A(new AccountCertificationRequiredEvent(LocalizedStrings.H()));
                return;
            }

            // Incomplete entries are reported by code, with a StringTable placeholder when the
            // entry or its code is null.
            var missingEmails = entries
                .Where(e => e is null || string.IsNullOrWhiteSpace(e.GetCode()) || string.IsNullOrWhiteSpace(e.GetLabel()))
                .Select(e => e?.GetCode() ?? StringTable.km())
                .ToList();

            var validEntries = entries
                .Where(e => e is not null && !string.IsNullOrWhiteSpace(e.GetCode()) && !string.IsNullOrWhiteSpace(e.GetLabel())).ToArray();

            if (validEntries.Length != 0)
            {
                // Codes are grouped ignoring case, so duplicates that differ only in case become
                // one key. Each key maps to keepGroups.
                var guestList = validEntries.GroupBy(
                        e => e.GetCode(),
                        StringComparer.OrdinalIgnoreCase
                ).ToDictionary(
                    g => g.Key,
                    g => keepGroups,
                    StringComparer.OrdinalIgnoreCase);

                var aesRemoteGuestListDto = new AesRemoteGuestListDto
                {
                    AesKey = aesKey,
                    FileId = validEntries[0].GetLabel(),
                    Filename = filename,
                    GuestList = guestList
                };

                try
                {
                    var response = await httpRequestor.SaveFileKeys(authenticator, aesRemoteGuestListDto);

                    // This returns straight after the event, so neither the success notice nor the
                    // missing notice is published.
                    if (response.StatusCode == HttpStatusCode.Unauthorized ||
                       response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        messenger.A(new AccountCertificationRequiredEvent(LocalizedStrings.H()));
                        return;
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        missingEmails.AddRange(guestList.Keys);
                    }
                }
                catch
                {
                    // Any exception from the request is swallowed here, and the whole guest list
                    // counts as unsaved.
                    missingEmails.AddRange(guestList.Keys);
                }
            }

            // Success is shown only when valid entries were sent and nothing is missing. A mixed
            // outcome shows only the missing notice.
            if (validEntries.Any() && !missingEmails.Any())
            {
                messenger.A(new TextHolder(LocalizedStrings.br()));
            }

            if (missingEmails.Any())
            {
                messenger.A(new LocalizedNotice(StringTable.kN() + string.Join(StringTable.aC(), missingEmails)));
            }
        }

        /// <summary>
        /// Presents a stream as forward-only. Length, Position and Seek throw
        /// NotSupportedException, while reads, writes, Flush and SetLength pass through to the
        /// source.
        /// </summary>
        private sealed class ForwardingStream : Stream
        {
            private readonly Stream _source;

            public ForwardingStream(Stream source)
            {
                _source = source;
            }

            public override bool CanRead => _source.CanRead;
            public override bool CanSeek => false;
            public override bool CanWrite => _source.CanWrite;

            public override long Length => throw new NotSupportedException();
            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override void Flush() => _source.Flush();

            public override int Read(byte[] buffer, int offset, int count)
                => _source.Read(buffer, offset, count);

            public override long Seek(long offset, SeekOrigin origin)
                => throw new NotSupportedException();

            public override void SetLength(long value)
                => _source.SetLength(value);

            public override void Write(byte[] buffer, int offset, int count)
                => _source.Write(buffer, offset, count);
        }
    }
}
