/*
 * One named recipient paired with its raw byte data.
 */
namespace LanroRen.Core.Interco;

public sealed record KeyRecipient(string Name, byte[] Data);
