/*
 * Describes a subscription by message type, disposed state and a settable target.
 */
using System;
using System.Reactive.Subjects;

namespace BRADENOR.Models;

public interface ISubscription
{
    bool IsDisposed { get; }
    Type MessageType { get; }
    object? Target { get; set; }
}
