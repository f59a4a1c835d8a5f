/*
 * Acts as the interceptor behind the generated IMqttClient proxy, forwarding each call by
 * reflection to a real client that Init creates. If a call throws synchronously with an MQTT
 * communication error, it publishes BrokerConnectionLost and rethrows. Init reports its own
 * failures the same way and does not throw. The constructor also subscribes to ItemHolder messages
 * and publishes BrokerConnectionLost whenever an incremental sync mode is announced.
 */
using System;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using App.Providers;
using Core;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Exceptions;

namespace BRADENOR.Services.Bridge
{
	public class BridgeConnectionProxy : IInterceptor
	{
        private IMqttClient _mqttClient;
        private ILogger _logger;
        private Func<IMqttClient, Task> _initMethod;
        private IMessageBus _eventAggregator;

        public BridgeConnectionProxy(ILogger log, IMessageBus eventAggregator)
        {
            _logger = log;
            _eventAggregator = eventAggregator;
            // Each proxy instance adds its own subscription, so every BridgeConnection adds one
            // more.
            _eventAggregator.Subscribe<ItemHolder>(logInStatus => {
                if(logInStatus.Item == SyncMode.Incremental) {
                    _eventAggregator.Publish(new BrokerConnectionLost());
                }
            });
        }

        void CreateConnection() {

            // create the client
            var mqttFactory = new MqttClientFactory();
            _mqttClient = mqttFactory.CreateMqttClient();

        }

        /// <summary>
        /// MethodInfo.Invoke wraps synchronous exceptions in TargetInvocationException, which is
        /// why the inner exception is tested. A faulted Task returned by an async member passes
        /// through without being caught here.
        /// </summary>
        public void Intercept(IInvocation invocation)
        {
            try
            {
                invocation.ReturnValue = invocation.Method.Invoke(this._mqttClient, invocation.Arguments);
            } catch(Exception e)  {
                if(e.InnerException != null && typeof(MqttCommunicationException).IsAssignableFrom(e.InnerException.GetType())) {
                    _eventAggregator.Publish(new BrokerConnectionLost());
                }
                // The reflection wrapper is rethrown unchanged, so callers see
                // TargetInvocationException rather than the MQTT exception.
                throw;
            }
        }

        /// <summary>
        /// Each call replaces the real client with a new one, so later forwarded calls go to that
        /// new client.
        /// </summary>
        public async Task Init(Func<IMqttClient, Task> initializer)
        {
            try {
                 _initMethod = initializer;
                CreateConnection();
                await _initMethod(_mqttClient);
            } catch(Exception e) {
                _logger.LogWarning(e, "Mqtt Connection error");
                _eventAggregator.Publish(new BrokerConnectionLost());
            }
           
        }

        public async Task Destroy()
        {
           await this._mqttClient.DisconnectAsync();
        }

    }
}
