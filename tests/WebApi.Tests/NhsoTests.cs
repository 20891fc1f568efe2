/*
 * Integration tests for the rights search: UCSearch gets a token from the Smart Health service
 * configured as SmartHealthUrl, then looks the person up by pid. The tests share the HIS database
 * collection and expect the service to answer the seeded pid.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RendaZo.Services;
using Xunit;

namespace RendaZo.Tests
{
    // Runs against the Smart Health stand-in that stubs/start.sh starts.
    [Collection("HIS database")]
    public class NhsoTests : IClassFixture<WebApplicationFactory<Startup>>
    {
        private const string Pid = "1234567890123";
        private readonly INhsoClass _nhso;
        private readonly ISmartHealthID _smartHealthId;

        public NhsoTests(WebApplicationFactory<Startup> factory)
        {
            // The in-memory source is added last, so its SmartHealthUrl overrides other
            // configuration for this host only.
            WebApplicationFactory<Startup> local = factory.WithWebHostBuilder(builder => builder.ConfigureAppConfiguration((context, config) =>
                config.AddInMemoryCollection(new Dictionary<string, string> { ["SmartHealthUrl"] = "http://127.0.0.1:5100" })));
            _nhso = local.Services.GetRequiredService<INhsoClass>();
            _smartHealthId = local.Services.GetRequiredService<ISmartHealthID>();
        }

        [Fact]
        public void UCSearchFetchesATokenAndFindsThePerson()
        {
            JObject answer = JObject.Parse(_nhso.UCSearch(Pid));
            Assert.Equal(Pid, (string)answer["personId"]);
            Assert.Equal("สมชาย", (string)answer["fname"]);
        }

        [Fact]
        public void UCSearchRefreshesAStaleToken()
        {
            _smartHealthId.Token = "stale";
            // The stale token makes the first search answer an error, which is expected to replace
            // the token, so the next search succeeds; this relies on UCSearch using the same
            // ISmartHealthID instance resolved here.
            Assert.True((bool)JObject.Parse(_nhso.UCSearch(Pid))["error"]);
            Assert.NotEqual("stale", _smartHealthId.Token);
            Assert.Equal(Pid, (string)JObject.Parse(_nhso.UCSearch(Pid))["personId"]);
        }
    }
}
