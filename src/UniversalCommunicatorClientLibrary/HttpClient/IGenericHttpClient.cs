/*
 * Contract for sending a Request and getting its reply body typed as T.
 */
using Clients.General.HttpClient.Models;
using System.Threading.Tasks;

namespace Clients.General.HttpClient.Interfaces
{
    public interface IGenericHttpClient
    {
        Task<Response<T>> ExecuteAsync<T>(Request request);
    }
}
