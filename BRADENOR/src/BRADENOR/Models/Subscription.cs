using System;
using App.Providers;

namespace BRADENOR.Models;

/// <summary>
/// One handler registered on the message bus for messages of type T. Disposing it removes it from
/// the bus; a disposed subscription is skipped by deliveries already under way.
/// </summary>
public class Subscription<T> : ISubscription, IDisposable
{
    private readonly IMessageBus _bus;

    public Subscription(Action<T> action, IMessageBus bus)
    {
        Action = action;
        _bus = bus;
    }

    public Action<T> Action { get; }

    public bool IsDisposed { get; private set; }

    public Type MessageType => typeof(T);

    public object? Target { get; set; }

    public void Dispose()
    {
        if (IsDisposed)
            return;
        IsDisposed = true;
        _bus.Unsubscribe(this);
    }
}
