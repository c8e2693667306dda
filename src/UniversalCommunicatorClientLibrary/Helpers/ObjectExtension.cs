/*
 * Two JSON helpers that swallow failures. TryGetJsonContent wraps an object's Newtonsoft
 * serialization in UTF-8 application/json StringContent, or returns null if serialization throws.
 * TryGetSerializeHttpResponse reads a response body and deserializes it to T, returning
 * default(T), which is null for reference types, when reading or parsing throws, including on
 * malformed JSON.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UniversalCommunicatorClientLibrary.Helpers
{
    public static class ObjectExtension
    {
        public static StringContent TryGetJsonContent(this object content)
        {
            try
            {
                return new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            }
            catch
            {
                return null;
            }
        }

        public static async Task<T> TryGetSerializeHttpResponse<T>(this HttpResponseMessage content)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(await content.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
