using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace VideoOS.Transact
{
    /// <summary>
    /// Client sink provider that writes the URL each call goes to into a transport header.
    /// </summary>
    public class UrlClientSinkProvider : IClientChannelSinkProvider
    {
        /// <summary>Header that carries the URL of the call</summary>
        public static readonly string UrlHeader = "Transact-Url";

        /// <summary>Next provider in the chain</summary>
        public IClientChannelSinkProvider Next { get; set; }

        /// <summary>Create the sink for a channel and URL</summary>
        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            IClientChannelSink next = Next != null ? Next.CreateSink(channel, url, remoteChannelData) : null;
            return new UrlClientSink(next, url);
        }

        private class UrlClientSink : BaseChannelSinkWithProperties, IClientChannelSink
        {
            private readonly IClientChannelSink _next;
            private readonly string _url;

            public UrlClientSink(IClientChannelSink next, string url)
            {
                _next = next;
                _url = url;
            }

            public IClientChannelSink NextChannelSink { get { return _next; } }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                requestHeaders[UrlHeader] = _url;
                _next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
                // Read the reply here and close its stream: Mono's binary formatter leaves it open,
                // which keeps the HTTP connection taken until the client runs out of connections
                MemoryStream reply = new MemoryStream();
                responseStream.CopyTo(reply);
                responseStream.Close();
                reply.Position = 0;
                responseStream = reply;
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                headers[UrlHeader] = _url;
                _next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                sinkStack.AsyncProcessResponse(headers, stream);
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
            {
                return _next.GetRequestStream(msg, headers);
            }
        }
    }
}
