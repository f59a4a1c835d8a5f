/*
 * Wraps one MQTTnet client as a BridgeClient that connects over TLS with a client certificate,
 * subscribes and publishes JSON objects at QoS 1, and raises inbound messages as ReceivedMessage
 * events. The constructor wires the client's receive and disconnect callbacks once, so the same
 * instance can connect again later. Inbound payloads are parsed as JSON, and only JSON objects
 * reach OnMessage. The _intentionalDisconnect flag is set by DisconnectAsync and cleared by
 * ConnectAsync, so only an unrequested loss raises Disconnected.
 */
using System.Buffers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Formatter;
using App.Configuration;

namespace App.Drives
{
    /// <summary>
    /// Connects the desktop Gateway to the SELSAVIA VMs's relay as a
    /// client over MQTT+ mTLS.
    /// </summary>
    public class MqttBridge : BridgeClient, IAsyncDisposable
    {
        private readonly IMqttClient _mqtt;
        private readonly ILogger<MqttBridge> _logger;
        /// <summary>
        /// Kept only so DisposeAsync can dispose it, which means the bridge takes ownership of the
        /// certificate passed to ConnectAsync.
        /// </summary>
        private X509Certificate2? _cert;
        /// <summary>
        /// Volatile because callers write it while the client's disconnect callback reads it, and
        /// that callback may run on another thread.
        /// </summary>
        private volatile bool _intentionalDisconnect;

        public MqttBridge(ILogger<MqttBridge> logger)
        {
            _logger = logger;
            _mqtt = new MqttClientFactory().CreateMqttClient();
            _mqtt.ApplicationMessageReceivedAsync += OnApplicationMessageReceivedAsync;
            _mqtt.DisconnectedAsync += OnDisconnectedAsync;
        }

        // Called for every inbound message.
        public event Func<ReceivedMessage, Task>? OnMessage;

        // Called when a connection that was up is lost without a requested disconnect.
        public event Func<Task>? Disconnected;

        /// <summary>
        /// Connects to the relay and authenticates via mTLS using the provided
        /// client certificate.
        /// </summary>
        public async Task ConnectAsync(BrokerOptions broker, X509Certificate2 certificate, string clientId)
        {
            _cert = certificate;

            // The server certificate must validate with no policy errors at all, or the handshake
            // is rejected. Host is also the name checked against that certificate.
            var tlsOptions = new MqttClientTlsOptionsBuilder()
                .UseTls()
                .WithTargetHost(broker.Host)
                .WithClientCertificates([certificate])
                .WithCertificateValidationHandler(args => args.SslPolicyErrors == SslPolicyErrors.None)
                .Build();

            var options = new MqttClientOptionsBuilder()
                .WithTcpServer(broker.Host, broker.Port)
                .WithTlsOptions(tlsOptions)
                .WithProtocolVersion(MqttProtocolVersion.V500)
                .WithClientId(clientId)
                // Fresh session each connect.
                .WithCleanSession(true)
                .Build();

            // Cleared before connecting, so a later unexpected drop raises Disconnected even after
            // an earlier DisconnectAsync.
            _intentionalDisconnect = false;
            await _mqtt.ConnectAsync(options);
            _logger.LogInformation("Connected to SELSAVIA broker {Host}:{Port}", broker.Host, broker.Port);
        }

        public async Task SubscribeAsync(string topic)
        {
            // The subscription is at QoS 1, so the broker may redeliver and OnMessage handlers can
            // see the same message more than once.
            var options = new MqttClientFactory()
                .CreateSubscribeOptionsBuilder()
                .WithTopicFilter(topic, MqttQualityOfServiceLevel.AtLeastOnce)
                .Build();

            await _mqtt.SubscribeAsync(options);
        }

        public async Task PublishAsync(string topic, JsonObject payload)
        {
            // The object is sent as UTF-8 JSON text. Retain is off, so the broker keeps no copy
            // for later subscribers.
            var message = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(Encoding.UTF8.GetBytes(payload.ToJsonString()))
                .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                .WithRetainFlag(false)
                .Build();

            await _mqtt.PublishAsync(message);
        }

        /// <summary>Disconnect cleanly without disposing the client object.</summary>
        public async Task DisconnectAsync()
        {
            // Set before disconnecting so OnDisconnectedAsync treats the resulting event as
            // requested. ConnectAsync clears it again, so a reconnected bridge raises Disconnected.
            _intentionalDisconnect = true;
            // Skipping the call when not connected lets DisposeAsync run on a bridge that never
            // connected or has already dropped.
            if (_mqtt.IsConnected)
                await _mqtt.DisconnectAsync();
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                await DisconnectAsync();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Error during MQTT shutdown");
            }
            finally
            {
                _mqtt.Dispose();
                _cert?.Dispose();
                GC.SuppressFinalize(this);
            }
        }

        private async Task OnApplicationMessageReceivedAsync(MQTTnet.MqttApplicationMessageReceivedEventArgs eventArgs)
        {
            // The local copy means an unsubscribe between the null check and the call cannot cause
            // a null invocation. With no subscriber the message is dropped without parsing.
            var handler = OnMessage;
            if (handler == null)
                return;

            var topic = eventArgs.ApplicationMessage.Topic;

            JsonObject? json;
            try
            {
                // The cast yields null for valid JSON that is not an object, such as an array, a
                // number or the literal null. That case is handled below.
                json = JsonNode.Parse(eventArgs.ApplicationMessage.Payload.ToArray()) as JsonObject;
            }
            catch (JsonException ex)
            {
                _logger.LogWarning(ex, "Non-JSON payload received, dropping: {Topic}", topic);
                return;
            }

            if (json == null)
            {
                _logger.LogWarning("Null JSON payload received, dropping: {Topic}", topic);
                return;
            }

            await handler(new ReceivedMessage(topic, json));
        }

        private async Task OnDisconnectedAsync(MQTTnet.MqttClientDisconnectedEventArgs eventArgs)
        {
            var disconnected = Disconnected;
            // A failed first connect has ClientWasConnected false, so only the loss of an
            // established, unrequested connection reaches subscribers.
            if (!_intentionalDisconnect && eventArgs.ClientWasConnected && disconnected != null)
            {
                _logger.LogWarning(eventArgs.Exception, "Connection lost, reason: {Reason}", eventArgs.Reason);
                await disconnected();
            }
        }
    }
}
