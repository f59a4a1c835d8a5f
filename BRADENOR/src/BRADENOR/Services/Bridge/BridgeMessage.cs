namespace BRADENOR.Services.Bridge
{
    /// <summary>
    /// PayLoad holds the message body as a string, read according to Type.
    /// </summary>
    public class BridgeMessage
    {
        public MessageType Type { get; set; }
        public string PayLoad { get; set; }
    }

    public class AesAndCodePayload
    {
        public string AesKey { get; set; }
        public string Code { get; set; }
    }
}
