/*
 * Builds a new GenericHttpClient on each call, each backed by a new HttpClient whose handler is
 * HttpClientLoggingHandler, bound to the fabric's logger. BaseUrl must be an absolute URI, or the
 * Uri constructor throws. Timeout is passed through unchanged.
 */
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using Serilog;
using System;
using UniversalCommunicatorClientLibrary.Helpers;

namespace Clients.General.HttpClient
{
    public class HttpClientFabric
    {
        private readonly ILogger _logger;

        public HttpClientFabric(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Создает клиент, запросы и ответы которого логируются с маскированным токеном
        /// </summary>
        public IGenericHttpClient Client(HttpClientOptions options) =>
            new GenericHttpClient(new System.Net.Http.HttpClient(new HttpClientLoggingHandler(_logger))
            {
                BaseAddress = new Uri(options.BaseUrl),
                Timeout = options.Timeout
            });
    }
}
