// The envelope code names the contracts it shares with the Crypto project's namespace (and one of its own
// key stores) by the names below. Each alias joins such a name to the class that already holds
// that contract, so there is one copy of each; the callers' member calls use the class's names.
global using KeyEntry = Crypto.PairItem;
global using CertificateEntry = Crypto.Token;
global using KeyConfiguration = Crypto.IRecipient;
global using PrivateKeyHolder = Support.RsaKeyStore;
global using IKeyHolder = Crypto.IRsaKeyStore;
global using AttestationOptions = Crypto.IRecipientResolver;
global using KeyProvider = Crypto.IPayloadSerializer;
