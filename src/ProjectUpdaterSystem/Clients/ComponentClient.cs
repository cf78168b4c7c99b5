/*
 * Client for the update system: GetUpdateManifest sends GET manifest/{organizationKey} relative to
 * the base URL and returns the RestSharp response, which holds the status code and the
 * deserialized UpdateManifest for callers to check. The key acme gives a path ending in
 * manifest/acme.
 */
using Clients.UpdateSystem.Interfaces;
using Clients.UpdateSystem.Models;
using RestSharp;

namespace Clients.UpdateSystem
{
    public class ComponentClient : IComponentClient
    {
        private readonly RestClient _restClient;

        public ComponentClient(string baseUrl)
        {
            _restClient = new RestClient(baseUrl);
        }

        public IRestResponse<UpdateManifest> GetUpdateManifest(string organizationKey)
        {
            var request = new RestRequest("manifest/{organizationKey}", Method.GET)
                .AddUrlSegment("organizationKey", organizationKey);

            return _restClient.Execute<UpdateManifest>(request);
        }
    }
}
