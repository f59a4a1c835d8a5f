/*
 * Wraps an MQTT client for one bridge topic. The client it holds is a generated proxy without a
 * target, so every call is forwarded by a BridgeConnectionProxy to a real client created in
 * Connect. Connect reads broker settings, and then the proxy builds, connects and subscribes a new
 * client. Connect therefore has to run before Listen or any send, because the proxy has no client
 * to forward to until then. Sending and receiving both use the topic "bridge." plus the given
 * topic name, with exactly-once delivery and the retain flag.
 */
using System;
using System.Threading.Tasks;
using App.Configuration;
using App.Providers;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Microsoft.Extensions.Logging;
using System.Threading;
using MQTTnet.Exceptions;
using Castle.DynamicProxy;

namespace BRADENOR.Services.Bridge
{
    public class BridgeConnection {

        /// <summary>
        /// Every member call on this field, including adding event handlers, goes through the
        /// interceptor instead of a concrete client.
        /// </summary>
        private IMqttClient _mqttClientt;
        private string _clientId; 
        private string _topic;
        private ILogger _logger;
        private IInterceptor _proxy;
        private CertificateLocator _settings;
        private string _lastSentMessage;

        public BridgeConnection(string clientId, string topic, CertificateLocator config, ILogger log
            , ProxyGenerator proxyGen,  IMessageBus eventAggregator)
        {
            // The field is kept as IInterceptor and cast back to BridgeConnectionProxy in Connect
            // and Disconnect.
            _proxy = new BridgeConnectionProxy(log, eventAggregator);
            
            _mqttClientt = (IMqttClient)proxyGen.CreateInterfaceProxyWithoutTarget(typeof(IMqttClient),
                _proxy);
           _settings = config;

            _clientId = clientId;
            _topic = topic;
            _logger = log;
        }

        public async Task Connect() {

            // Settings are read on each Connect; when the login is null, the client connects
            // without credentials.
            var login = await _settings.GetSettingOrDefaultAsync("mqttLogin", null);
            var password = await _settings.GetSettingOrDefaultAsync("mqttPassword", null);
            var address = await _settings.GetSettingOrDefaultAsync("mqttAddress", null);

            // Errors raised inside this initializer are logged and published as
            // BrokerConnectionLost by the proxy, so Connect itself still completes normally.
            await ((BridgeConnectionProxy)_proxy).Init(async (mqttClient) =>
            {
                var mqttClientOptions = new MqttClientOptionsBuilder()
                    .WithTcpServer(address)
                    .WithProtocolVersion(MqttProtocolVersion.V500)
                    .WithClientId(_clientId);

             
                if(login != null) {
                    mqttClientOptions.WithCredentials(login, password);
                }
                   
               var options = mqttClientOptions.Build();
                await mqttClient.ConnectAsync(options, CancellationToken.None);
            
                var mqttFactory = new MqttClientFactory();

                // NoLocal keeps this client's own publications from coming back to it, so each
                // side receives only the peer's messages on the shared topic.
                var subscribeOptions = mqttFactory.CreateSubscribeOptionsBuilder()
                    .WithTopicFilter(f =>
                    {
                        f.WithTopic("bridge." + _topic);
                        f.WithRetainAsPublished(true);
                        f.WithExactlyOnceQoS();
                        f.WithNoLocal(true);
                    })
                    .Build();

               await mqttClient.SubscribeAsync(subscribeOptions, CancellationToken.None);
            });
        }

        /// <summary>
        /// Handlers only accumulate; each one receives every message on the topic, and none is ever
        /// removed.
        /// </summary>
        public void Listen( Func<MqttApplicationMessageReceivedEventArgs, Task> handler )
        {
            _mqttClientt.ApplicationMessageReceivedAsync += handler;
        }


        public async Task SendMessage(string msg = "DefaultMessage")
        {
            this._lastSentMessage = msg;   // remember last msg sent in order to resend it if necessary
            await InternalSendMessage(msg);     
        }

        public async Task ReSendLastMessage()
        {
           // If nothing has been sent yet, this does nothing.
           if(this._lastSentMessage is not null ) 
                await InternalSendMessage(this._lastSentMessage);
        }


        private async Task InternalSendMessage(string msg) {
            // With the retain flag the broker keeps the last message on the topic and delivers it
            // to a client that subscribes later.
            var message = new MqttApplicationMessageBuilder()
                    .WithTopic("bridge." + _topic)
                    .WithPayload(msg)
                    .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.ExactlyOnce)
                    .WithRetainFlag(true)
                    .Build();
            await _mqttClientt.PublishAsync(message, CancellationToken.None);
        }

        /// <summary>
        /// This disconnects the real client through the proxy.
        /// </summary>
        public async Task Disconnect() {
            await ((BridgeConnectionProxy)_proxy).Destroy();
        }

    }
}
