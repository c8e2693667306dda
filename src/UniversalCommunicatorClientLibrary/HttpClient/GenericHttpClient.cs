/*
 * Sends one Request through the wrapped HttpClient and deserializes the reply into a Response<T>.
 * The message takes the request's method and path, and the HttpClient resolves a relative path
 * against its BaseAddress. A Json body is turned into content by a helper. A non-success status
 * throws HttpRequestException before any body is read.
 */
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models;
using System.Net.Http;
using System.Threading.Tasks;
using UniversalCommunicatorClientLibrary.Helpers;

namespace Clients.General.HttpClient
{
    internal class GenericHttpClient : IGenericHttpClient
    {
        private readonly System.Net.Http.HttpClient _client;

        public GenericHttpClient(System.Net.Http.HttpClient client)
        {
            _client = client;
        }

        public async Task<Response<T>> ExecuteAsync<T>(Request request)
        {
            using (var message = new HttpRequestMessage(request.Method, request.Path))
            {
                if (request.ContentType == ContentType.Json)
                    message.Content = request.Body.TryGetJsonContent();

                // ConfigureAwait(false) keeps the continuations off the caller's synchronization
                // context, so callers that block on the task don't deadlock.
                using (var response = await _client.SendAsync(message).ConfigureAwait(false))
                {
                    //Неуспешный статус ответа - HttpRequestException
                    response.EnsureSuccessStatusCode();
                    return new Response<T>() { Body = await response.TryGetSerializeHttpResponse<T>().ConfigureAwait(false) };
                }
            }
        }
    }
}
