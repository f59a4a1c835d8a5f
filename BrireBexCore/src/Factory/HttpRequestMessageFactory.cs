/*
 * Builds the two kinds of HttpRequestMessage the drive code sends: bearer-authorized API calls and
 * form-encoded token requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace BrireBex.Core.Factory
{
    public class HttpRequestMessageFactory
    {
        /// <summary>
        /// The token is appended after "Bearer " as given, and content may be null for calls with
        /// no body. new Uri throws UriFormatException if uri is not an absolute address.
        /// </summary>
        public HttpRequestMessage HttpRequesterDefault(HttpMethod method, string uri, string accessToken, HttpContent content = null)
        {
            HttpRequestMessage request = new HttpRequestMessage()
            {
                Method = method,
                RequestUri = new Uri(uri),
                Headers =
                {
                    { HttpRequestHeader.Authorization.ToString(), "Bearer " + accessToken },
                },
                Content = content
            };

            return request;
        }

        /// <summary>
        /// FormUrlEncodedContent encodes each dictionary pair as key=value joined by &amp;, so {a:
        /// 1, b: 2} becomes the body a=1&amp;b=2.
        /// </summary>
        public HttpRequestMessage HttpRequesterForAccessToken(HttpMethod method, string uri, Dictionary<string, string> content)
        {
            HttpRequestMessage request = new HttpRequestMessage()
            {
                Method = method,
                RequestUri = new Uri(uri),
                Headers =
                {
                    { HttpRequestHeader.ContentType.ToString(), "application/x-www-form-urlencoded" },
                },
                Content = new FormUrlEncodedContent(content)
            };

            return request;
        }
    }
}
