/*
 * Plain data models for an address-book entry, which holds identity fields, public keys, a signing
 * certificate, an attestation and drive–mail pairs. ContactPermission adds a writer flag exposed
 * as a selector index.
 */
using System;
using System.Collections.Generic;

namespace BRADENOR.Models
{
    public class Contact
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public string PublicKey { get; set; } = "";
        public string KyberPublicKey { get; set; }   // clé publique post-quantique Kyber

        public string SigningCertificate { get; set; }
        public string Attestation { get; set; }
        public List<DriveMail> driveMails { get; set; }
        public ContactSource Source { get; set; }
    }

    public class ContactPermission : Contact
    {

        public bool IsWriter { get; set; }

        /// <summary>
        /// Index 1 means IsWriter is true. Setting any other value, such as 0, 2 or -1, clears
        /// IsWriter, so reading it back gives 0.
        /// </summary>
        public int SelectedIndex
        {
            get => IsWriter ? 1 : 0;
            set => IsWriter = value == 1;
        }
    }
}
