/*
 * Builds a new MqttBridge on each call, each with its own logger from the injected factory, so
 * every caller gets a separate client.
 */
using Microsoft.Extensions.Logging;
using App.Configuration;

namespace App.Drives
{
    public class MqttBridgeFactory : BridgeClientFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        public MqttBridgeFactory(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public BridgeClient CreateClient()
        {
            return new MqttBridge(_loggerFactory.CreateLogger<MqttBridge>());
        }
    }
}
