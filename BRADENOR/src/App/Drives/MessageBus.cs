/*
 * In-process publish/subscribe keyed by message type. Subscriptions live in two indexes guarded by
 * one lock: by message type, which Publish uses, and by an optional target object, so
 * UnsubscribeTarget can drop everything one owner registered at once. Publish copies the matching
 * list under the lock and then invokes handlers outside it, synchronously on the caller's thread,
 * so a handler can subscribe or unsubscribe without changing the list being iterated. Matching
 * uses the generic type argument exactly: a message published as a derived type does not reach
 * subscribers of its base type.
 */
using System;
using System.Collections.Generic;
using BRADENOR.Models;
using App.Localization2;
using Microsoft.Extensions.Logging;
using App.Providers;

namespace App.Drives
{
    public class MessageBus : IMessageBus
    {
        private readonly object syncRoot = new object();
        private readonly ILogger<MessageBus> logger;
        private readonly Dictionary<Type, List<ISubscription>> subscriptionsByType = new Dictionary<Type, List<ISubscription>>();
        private readonly Dictionary<object, List<ISubscription>> subscriptionsByTarget = new Dictionary<object, List<ISubscription>>();

        public MessageBus(ILogger<MessageBus> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The key is the compile-time TMessageType, not message.GetType(). An exception thrown by
        /// a handler propagates to the publisher and skips the handlers after it.
        /// </summary>
        public void Publish<TMessageType>(TMessageType message)
        {
            // Skips building the log call when debug logging is off.
            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug(StringTable.KJ(), typeof(TMessageType).Name);
            }

            ISubscription[] list;
            lock (this.syncRoot)
            {
                if (!this.subscriptionsByType.TryGetValue(typeof(TMessageType), out var list2) || list2.Count == 0)
                {
                    return;
                }

                list = list2.ToArray();
            }

            foreach (ISubscription item in list)
            {
                // Skips subscriptions disposed after the snapshot was taken and any whose generic
                // type differs.
                if (!(item is Subscription<TMessageType> { IsDisposed: false } subscription))
                {
                    continue;
                }

                subscription.Action(message);
            }
        }

        /// <summary>
        /// Subscribing the same action twice creates two subscriptions, and both are invoked on
        /// every publish.
        /// </summary>
        public ISubscription Subscribe<TMessageType>(Action<TMessageType> action, object target = null)
        {
            Subscription<TMessageType> subscription = new Subscription<TMessageType>(action, this)
            {
                Target = target
            };

            lock (this.syncRoot)
            {
                AddToIndex(this.subscriptionsByType, typeof(TMessageType), subscription);

                if (target != null)
                {
                    AddToIndex(this.subscriptionsByTarget, target, subscription);
                }
            }

            return subscription;
        }

        /// <summary>
        /// Removes the subscription from both indexes; a null or unknown subscription has no
        /// effect.
        /// </summary>
        public void Unsubscribe(ISubscription subscription)
        {
            if (subscription == null)
            {
                return;
            }

            lock (this.syncRoot)
            {
                this.RemoveFromTypeIndex(subscription);

                if (subscription.Target != null && this.subscriptionsByTarget.TryGetValue(subscription.Target, out var value))
                {
                    value.Remove(subscription);
                    if (value.Count == 0)
                    {
                        this.subscriptionsByTarget.Remove(subscription.Target);
                    }
                }
            }
        }

        /// <summary>
        /// Targets are matched by the dictionary's default equality, and only subscriptions
        /// registered with that target are removed.
        /// </summary>
        public void UnsubscribeTarget(object target)
        {
            if (target == null)
            {
                return;
            }

            lock (this.syncRoot)
            {
                if (!this.subscriptionsByTarget.TryGetValue(target, out var value))
                {
                    return;
                }

                foreach (ISubscription item in value)
                {
                    this.RemoveFromTypeIndex(item);
                }

                this.subscriptionsByTarget.Remove(target);
            }
        }

        /// <summary>
        /// Emptied lists stay in the type index; Publish treats a list with Count 0 as having no
        /// subscribers.
        /// </summary>
        private void RemoveFromTypeIndex(ISubscription subscription)
        {
            if (this.subscriptionsByType.TryGetValue(subscription.MessageType, out var value))
            {
                value.Remove(subscription);
            }
        }

        /// <summary>
        /// Creates the list the first time a key is seen, so callers never need to check for it.
        /// </summary>
        private static void AddToIndex<TKey>(Dictionary<TKey, List<ISubscription>> dictionary, TKey key, ISubscription subscription)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = new List<ISubscription>();
                dictionary[key] = value;
            }

            value.Add(subscription);
        }
    }
}
