/*
 * Wraps a stream as HttpContent and can pass the body through a caller-supplied stream wrapper
 * while it is serialized. StreamContentFactory returns a plain StreamContent when no interceptor
 * is given, and a TransformedContent otherwise. On serialization, TransformedContent calls the
 * interceptor with the destination stream and copies the source into the wrapper it returns, so
 * the wrapper sees every byte sent. TeeStream fits this shape.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace AuthCallback
{
    class TransformedContent : HttpContent
    {
        private Func<Stream, Stream> _contentInterceptor;
        private Stream _content;
        /// <summary>
        /// When true, the wrapper returned by the interceptor is disposed right after the copy.
        /// When false, it is only flushed and left undisposed.
        /// </summary>
        private bool _disposeInterceptedContent = true;

        public TransformedContent(
            Stream content,
            Func<Stream, Stream> contentInterceptor, bool disposeInterceptedContent = true)
        {
            _contentInterceptor = contentInterceptor;
            _content = content;
            _disposeInterceptedContent = disposeInterceptedContent;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext? context)
        {
            if (_disposeInterceptedContent)
            {
                using (var contentInterceptor = _contentInterceptor(stream))
                {
                    await _content.CopyToAsync(contentInterceptor);
                    // Flushes the source rather than the wrapper; in the non-disposing path the
                    // wrapper is flushed but not disposed here.
                    await _content.FlushAsync();
                }
            }
            else
            {
                var contentInterceptor = _contentInterceptor(stream);
                await _content.CopyToAsync(contentInterceptor);
                await contentInterceptor.FlushAsync();
            }
        }

        /// <summary>
        /// Returning false with -1 marks the length as unknown, so the sender cannot set
        /// Content-Length up front and has to stream the body.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1;
            return false;
        }
    }

    public static class StreamContentFactory
    {
        public static HttpContent Create(
            Stream content,
            Func<Stream, Stream>? contentInterceptor,
            bool disposeInterceptedContent = true)
        {
            // A null interceptor skips wrapping entirely, and disposeInterceptedContent then has
            // no effect.
            if (contentInterceptor == null)
            {
                return new StreamContent(content);
            }

            return new TransformedContent(content, contentInterceptor, disposeInterceptedContent);
        }
    }

}
