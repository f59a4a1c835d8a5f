// The program's files name the contracts of the Envelope and Crypto libraries by the names below. Each alias
// joins such a name to the class that already holds that contract, so there is
// one copy of each; the callers' member calls use that class's names. IMessageBus is named here
// because the view models also import ReactiveUI, which has a type of the same name.
global using IMessageBus = App.Providers.IMessageBus;
global using PublicKey = Crypto.PairItem;
global using RemoteAesEntry = Crypto.Token;
global using EncryptionKey = Crypto.IRecipient;
global using GroupInfo = Support.RsaKeyStore;
global using CertificateOptions = Crypto.IRsaKeyStore;
global using IGroupFilter = Crypto.IRecipientResolver;
global using SessionKey = Crypto.IPayloadSerializer;
global using ICryptToolProvider = Crypto.IKeyRing;
global using HeaderCodec = Crypto.ISymmetricCipher;
global using RecipientListReader = Crypto.IEnvelopeCipher;
global using IConnectionStore = Crypto.IHybridCipher;
global using IAesKeyManager = Crypto.IKeyMaterial;
global using IEncryptManager = Envelope.AesGcmCipher;
global using InvalidFileException = Crypto.DecryptionException;
global using EncryptionException = Crypto.CryptoException;
global using KeyAccessException = Crypto.InvalidKeyException;
global using BackupKeyEncryptor = Attestation.HybridKeyWrapper;
global using EncryptedFileReader = Envelope.DecryptingStream;
global using EncryptionStream = Envelope.EncryptedZipStream;
global using DecryptionSession = Crypto.AttestedStream;
global using DecryptionStatus = Crypto.AttestationStatus;
global using EncryptionHeaderFactory = Crypto.CertificateBundle;
global using EncryptionFlags = Crypto.FormatKind;
global using GroupDecoder = Envelope.KeyBundleReader;
global using AttestationProvider = Envelope.AttestationIssuer;
global using EmailValue = Crypto.TextNormalizer;
