using App.Providers;
using BRADENOR.Models;
using Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Tests.App;

public class MessageBusTests
{
    private class Notice { }
    private sealed class UrgentNotice : Notice { }

    private static IMessageBus Bus() => CompositionRoot.Build().GetRequiredService<IMessageBus>();

    [Fact]
    public void AMessage_ReachesEverySubscriber_WhateverNameTheyAndTheSenderUse()
    {
        var bus = Bus();
        var received = new List<string>();
        bus.Subscribe<TextHolder>(m => received.Add("Subscribe " + m.Value));
        // Send and Publier publish like Publish, and each subscribe name registers a handler that
        // receives like Subscribe.
        bus.A<TextHolder>(m => received.Add("A " + m.Value), null);
        bus.On<TextHolder>(m => received.Add("On " + m.Value));
        bus.RegisterMessageReceiver<TextHolder>(m => received.Add("Receiver " + m.Value));

        bus.Send(new TextHolder("one"));
        bus.Publier(new TextHolder("two"));

        // Each message reaches all handlers, in the order they were registered, before the next
        // message is sent.
        Assert.Equal(["Subscribe one", "A one", "On one", "Receiver one", "Subscribe two", "A two", "On two", "Receiver two"], received);
    }

    [Fact]
    public void Delivery_GoesByTheTypeTheMessageIsSentAs_NotByItsRuntimeType()
    {
        var bus = Bus();
        int received = 0;
        bus.Subscribe<Notice>(_ => received++);

        // The type argument is inferred as UrgentNotice, so the Notice handler is not reached.
        bus.Publish(new UrgentNotice());
        Assert.Equal(0, received);

        bus.Publish<Notice>(new UrgentNotice());
        Assert.Equal(1, received);
    }

    [Fact]
    public void Unsubscribing_DuringADelivery_StopsLaterDeliveries_AndRegisteringATargetAgainDropsItsHandlers()
    {
        var bus = Bus();
        int once = 0, always = 0;
        ISubscription? self = null;
        // self is assigned before any publish, so the handler can unsubscribe itself on its first
        // delivery.
        self = bus.On<GoogleCustomKeysChanged>(_ => { once++; bus.Unsubscribe(self!); });
        bus.On<GoogleCustomKeysChanged>(_ => always++);
        bus.Publish(new GoogleCustomKeysChanged());
        bus.Publish(new GoogleCustomKeysChanged());
        Assert.Equal((1, 2), (once, always));

        var owner = new object();
        int owned = 0;
        bus.Register<ProfileEdited>(_ => owned++, owner);
        // Registering the owner again drops the handlers it registered before.
        bus.Register(owner);
        bus.Publish(new ProfileEdited());
        Assert.Equal(0, owned);

        // Disposing the subscription ends it, just as Unsubscribe does.
        var subscription = (Subscription<ProfileEdited>)bus.Subscribe<ProfileEdited>(_ => owned++);
        subscription.Dispose();
        bus.Publish(new ProfileEdited());
        Assert.Equal(0, owned);
    }
}
