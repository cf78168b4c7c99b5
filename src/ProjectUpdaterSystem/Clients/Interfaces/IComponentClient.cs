/*
 * Fetches an organization's update manifest as a raw RestSharp response.
 */
using Clients.UpdateSystem.Models;
using RestSharp;

namespace Clients.UpdateSystem.Interfaces
{
    public interface IComponentClient
    {
        IRestResponse<UpdateManifest> GetUpdateManifest(string organizationKey);
    }
}
