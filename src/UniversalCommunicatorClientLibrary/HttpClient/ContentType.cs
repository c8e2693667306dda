/*
 * Body formats a Request can declare; GenericHttpClient attaches content only for Json.
 */
namespace Clients.General.HttpClient
{
    public enum ContentType
    {
        Json
    }
}
