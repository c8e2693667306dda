/*
 * Holds a deserialized reply body; GenericHttpClient fills Body from the response.
 */
namespace Clients.General.HttpClient.Models
{
    public class Response<T>
    {
        public T Body { get; set; }
    }
}
