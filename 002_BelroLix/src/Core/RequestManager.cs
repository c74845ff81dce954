using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BelroLix.Core {

    /// <summary>
    /// HTTP client for the backend: each GET or POST runs as a coroutine through the coroutine
    /// starter and calls back with the response body and a status.
    /// </summary>
    public class RequestManager {

        public enum EResponseStatus
        {
            OK,
            FAILED,
            // Second spelling of OK used by some services.
            SUCCESS = OK,
        }

        private static readonly HttpClient s_Client = new HttpClient();

        private ICoroutineStarter m_CoroutineStarter;

        public RequestManager(ICoroutineStarter coroutineStarter)
        {
            m_CoroutineStarter = coroutineStarter;
        }

        public void MakeGetRequestAsync(string url, Action<string, EResponseStatus> callback)
        {
            m_CoroutineStarter.ExecuteCoroutine(RunRequest(SendAsync(HttpMethod.Get, url, null, EContentType.TEXT), callback));
        }

        public void MakePostRequestAsync(string url, Action<string, EResponseStatus> callback, string content, EContentType contentType)
        {
            m_CoroutineStarter.ExecuteCoroutine(RunRequest(SendAsync(HttpMethod.Post, url, content, contentType), callback));
        }

        private static IEnumerator RunRequest(Task<KeyValuePair<string, bool>> request, Action<string, EResponseStatus> callback)
        {
            // Each frame waits a moment for the answer, so frames run no faster than the network.
            while (!((IAsyncResult)request).AsyncWaitHandle.WaitOne(100))
            {
                yield return null;
            }
            // A request that could not be sent at all (or timed out) gives no body.
            bool sent = request.IsCompletedSuccessfully;
            string body = sent ? request.Result.Key : null;
            bool succeeded = sent && request.Result.Value;
            if (callback != null)
            {
                callback(body, succeeded ? EResponseStatus.OK : EResponseStatus.FAILED);
            }
        }

        private static async Task<KeyValuePair<string, bool>> SendAsync(HttpMethod method, string url, string content, EContentType contentType)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(method, url))
            {
                if (content != null)
                {
                    request.Content = new StringContent(content, Encoding.UTF8, GetMediaType(contentType));
                }
                using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return new KeyValuePair<string, bool>(body, response.IsSuccessStatusCode);
                }
            }
        }

        private static string GetMediaType(EContentType contentType)
        {
            switch (contentType)
            {
                case EContentType.JSON:
                    return "application/json";
                case EContentType.URL_ENCODED:
                    return "application/x-www-form-urlencoded";
                default:
                    return "text/plain";
            }
        }
    }

}
