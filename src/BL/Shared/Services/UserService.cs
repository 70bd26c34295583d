/*
 * Fetches the user's profile over HTTP with basic authentication and keeps the latest result in a
 * static field. Every UserService instance shares that field, so the parameterless
 * GetUserInformation returns it without making a request.
 */
using CaldeZo.GarnoVan.BL.Shared.Model;
using RestSharp;
using RestSharp.Authenticators;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;

namespace CaldeZo.GarnoVan.BL.Shared.Services
{
    public class UserService
    {
        /// <summary>
        /// Null until the first async call completes; each later call overwrites it.
        /// </summary>
        public static UserInformation UserInformation;

        public static string ServiceUrl = "https://sso.service-portal.example/MobileApplicationApi/";

        public async Task<UserInformation> GetUserInformation(Credentials credentials)
        {

                var client = new RestClient(ServiceUrl);
                client.Authenticator = new HttpBasicAuthenticator(credentials.Username, new string(credentials.Password));

                var request = new RestRequest("MobileAPI.svc/user/{username}", Method.GET);
                request.AddUrlSegment("username", credentials.Username);
                request.AddHeader("Cache-Control", "no-cache");
                IRestResponse<UserInformation> response = await client.ExecuteTaskAsync<UserInformation>(request);

                // Only a 401 becomes an exception; any other status returns response.Data and
                // still replaces the cached value.
                if(response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new HttpRequestException();
                }

                return UserInformation = response.Data;
        }

        public UserInformation GetUserInformation()
        {
            return UserInformation;
        }
    }
}
