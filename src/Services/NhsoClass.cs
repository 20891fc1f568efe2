/*
 * Queries a patient's coverage by national id from the service at SmartHealthUrl and returns its
 * JSON reply unchanged. Each call reads the user id and smart card token from nhsoToken.txt. It
 * uses the jwt token cached on the shared ISmartHealthID singleton, fetching one first when none
 * is cached.
 */
using System;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.IO;
using Newtonsoft.Json;
using System.Threading;
using Microsoft.Extensions.Configuration;

namespace RendaZo.Services
{
    public class NhsoClass : INhsoClass
    {
        private readonly ISmartHealthID _smartHealthId;
        private readonly IConfiguration _configuration;

        public NhsoClass(ISmartHealthID smartHealthId, IConfiguration configuration)
        {
            _smartHealthId = smartHealthId;
            _configuration = configuration;
        }
        public string UCSearch(string pid)
        {
            string json = File.ReadAllText("nhsoToken.txt");
            JObject nhsoToken = JObject.Parse(json);

            if (string.IsNullOrEmpty(_smartHealthId.Token))
            {
                _smartHealthId.Token = _smartHealthId.GetToken();
            }

            // pid and the values from the file are appended to the query string as they are,
            // without URL encoding.
            var client = new RestClient(_configuration["SmartHealthUrl"] + "/phps/api/nhsodata/v1/search_by_pid?userPersonId=" + nhsoToken["Cid"] + "&smctoken=" + nhsoToken["Token"] + "&personId=" + pid + "");

            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddHeader("jwt-token", _smartHealthId.Token);

            IRestResponse response = client.Execute(request);
            JObject jsonMOPH = JObject.Parse(response.Content);
            // When the reply reports error true, a new jwt token is fetched for the next call, but
            // this call still returns the error reply. A reply without an error field, or with a
            // non-boolean value, throws inside the try and is ignored.
            try
            {
                if (Boolean.Parse(jsonMOPH["error"].ToString()))
                {
                    _smartHealthId.Token = _smartHealthId.GetToken();//refresh token;
                }
            }
            catch { };
            return JsonConvert.SerializeObject(jsonMOPH);
        }
    }
}
