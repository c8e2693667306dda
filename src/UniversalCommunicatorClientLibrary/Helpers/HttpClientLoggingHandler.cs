/*
 * Logs each HTTP exchange made through this handler: the request and its masked body before
 * sending, the response and its body after, and the request with its exception on failure, which
 * is then rethrown. As an HttpClientHandler subclass it performs the send itself through
 * base.SendAsync.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UniversalCommunicatorClientLibrary.Helpers
{
    internal class HttpClientLoggingHandler : HttpClientHandler
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Serilog templates; the two arguments after a template fill {Request} and {Body} in
        /// order.
        /// </summary>
        private readonly string _templateRequestString = $"[HttpClient] Request:\r\n" + "{Request}\r\nBody:\r\n{Body}";
        private readonly string _templateResponseString = $"[HttpClient] Response:\r\n" + "{Response}\r\nBody:\r\n{Body}";

        public HttpClientLoggingHandler(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Replaces the value of any "token" string property with ***, e.g. {"token" : "abc"}
        /// becomes {"token" : "***"}; a null body stays null.
        /// </summary>
        private static string MaskToken(string body) =>
            body == null ? null : Regex.Replace(body, "(\"token\"\\s*:\\s*\")[^\"]*(\")", "$1***$2");

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                //Логируем запрос
                _logger?.Information(_templateRequestString, request.ToString(), MaskToken(request.Content?.ReadAsStringAsync().Result));

                /*отправка запроса на конечный адрес*/
                var response = await base.SendAsync(request, cancellationToken);

                //Логируем ответ
                _logger?.Information(_templateResponseString, response.ToString(), response.Content?.ReadAsStringAsync().Result);

                return response;
            }
            catch (Exception ex)
            {
                _logger?.Information(ex, _templateRequestString, request.ToString(), MaskToken(request.Content?.ReadAsStringAsync().Result));
                throw;
            }
        }
    }


}
