/*
 * Holds the jwt token for the smart health service and fetches new ones. The class is registered
 * as a singleton, so the Token property is shared by every NhsoClass instance. GetToken only
 * returns the new value and leaves storing it to the caller.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;

namespace RendaZo.Services
{
    public class SmartHealthID : ISmartHealthID
    {
        private readonly IConfiguration _configuration;

        public SmartHealthID(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        private string _token;
        public string Token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
            }
        }

        public string GetToken()
        {
            // Posts the account credentials as JSON to the gettoken endpoint of SmartHealthUrl and
            // returns the jwt_token field of the reply. A reply without that field throws.
            var client = new RestClient(_configuration["SmartHealthUrl"] + "/phps/public/api/v3/gettoken");
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", "{\n\"username\":\"smarthealth.user@example.com\",\"password\":\"YOUR_PASSWORD\"\n}", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            JObject tokenResult = JObject.Parse(response.Content);
            return tokenResult["jwt_token"].ToString();
        }


    }
}
