/*
 * Settings HttpClientFabric reads: an absolute base URL and the HttpClient timeout.
 */
using System;

namespace Clients.General.HttpClient.Models.Configurations
{
    public class HttpClientOptions
    {
        public string BaseUrl { get; set; }
        public TimeSpan Timeout { get; set; }
    }
}
