using System.Net.Http.Headers;
using System.Text;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using selmeRex.Core.Exceptions;

namespace selmeRex.Core.Services.Base
{
    /// <summary>
    /// SetBaseURL must run before GetAsync or PostAsync, since both use _httpClient and its
    /// BaseAddress.
    /// </summary>
    public class RestServiceBase
    {
        private HttpClient _httpClient;
        private IConnectivity _connectivity;        

        protected RestServiceBase(IConnectivity connectivity)
            {
            _connectivity = connectivity;
        }

        // Need to setbaseurl in the constructor
        protected void SetBaseURL(string apiBaseUrl)
        {
            // Relative resources resolve against this base. With "a/b/" plus "c" the result is
            // "a/b/c", but with "a/b" it is "a/c", so keep the trailing slash.
            _httpClient = new HttpClient() { BaseAddress = new Uri(apiBaseUrl) };            
        }

        // Handles the GET requests
        protected async Task<T> GetAsync<T>(string resource)
        {
            var data = await GetJsonAsync(resource).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<T>(data);
        }

        // Helper method that wraps the call to the API and returns the raw JSON result
        private async Task<string> GetJsonAsync(string resource)
        {
            // Check if we have a connection internet
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                // Any state other than Internet, including ConstrainedInternet, is rejected before
                // a request is made.
                throw new InternetConnectionException();
            }

            // Combine the base URL with the resource path. The rest of the request does not need the
            // caller's context, so a caller that blocks on the task does not wait for itself.
            var result = await _httpClient.GetAsync(new Uri(_httpClient.BaseAddress, resource)).ConfigureAwait(false);
            // A non-2xx status throws here, so the body is never deserialized.
            result.EnsureSuccessStatusCode();
            return await result.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        // Helper to make POST requests when making a call to the API
        protected async Task<HttpResponseMessage> PostAsync<T>(string uri, T payload)
        {
            if (_connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                throw new InternetConnectionException();
            }

            var httpContent = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
            
            var response = await _httpClient.PostAsync(new Uri(_httpClient.BaseAddress, uri), httpContent);
            // Callers only ever receive successful responses.
            response.EnsureSuccessStatusCode();

            return response;
        }
    }
}
