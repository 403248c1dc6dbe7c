using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace VideoOS.Transact
{
    /// <summary>
    /// Server sink provider that hands the custom transport headers of a call (such as the URL
    /// that <see cref="UrlClientSinkProvider"/> writes) to the call context of the server.
    /// </summary>
    public class CustomHeaderServerSinkProvider : IServerChannelSinkProvider
    {
        /// <summary>Create the provider (configuration properties and provider data are not used)</summary>
        public CustomHeaderServerSinkProvider(IDictionary properties, ICollection providerData)
        {
        }

        /// <summary>Next provider in the chain</summary>
        public IServerChannelSinkProvider Next { get; set; }

        /// <summary>Create the sink for a channel</summary>
        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            IServerChannelSink next = Next != null ? Next.CreateSink(channel) : null;
            return new CustomHeaderServerSink(next);
        }

        /// <summary>No channel data</summary>
        public void GetChannelData(IChannelDataStore channelData)
        {
        }

        private class CustomHeaderServerSink : BaseChannelSinkWithProperties, IServerChannelSink
        {
            private readonly IServerChannelSink _next;

            public CustomHeaderServerSink(IServerChannelSink next)
            {
                _next = next;
            }

            public IServerChannelSink NextChannelSink { get { return _next; } }

            public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                object url = requestHeaders != null ? requestHeaders[UrlClientSinkProvider.UrlHeader] : null;
                if (url != null)
                    CallContext.SetData(UrlClientSinkProvider.UrlHeader, url);
                return _next.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);
            }

            public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                sinkStack.AsyncProcessResponse(msg, headers, stream);
            }

            public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
            {
                return null;
            }
        }
    }
}
