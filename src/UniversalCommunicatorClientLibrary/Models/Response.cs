/*
 * Base reply: an error flag and a message text.
 */
namespace UniversalCommunicatorClientLibrary.Models
{
    public class Response
    {
        public bool Error { get; set; }
        public string Message { get; set; }
    }
}
