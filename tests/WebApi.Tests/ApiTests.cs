/*
 * Integration tests run the web API in memory through WebApplicationFactory and check its answers
 * against rows written straight into the HIS database through the program's own IMySQLDb service.
 * xUnit builds a new class instance per test, so the constructor reseeds users, groups, positions,
 * clinics, a nation and one patient before every test. Each test then calls endpoints through Send
 * with a token header, or calls services resolved from the factory. The asserted values follow
 * from those seed rows, so changing a seed means changing its asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RendaZo.Services;
using Xunit;

namespace RendaZo.Tests
{
    // The tests share the stand-in database's rows: one collection, so that they don't run at once.
    [Collection("HIS database")]
    public class ApiTests : IClassFixture<WebApplicationFactory<Startup>>
    {
        /// <summary>
        /// Sent in the token header by Send and CheckLogin; the tests expect the server to accept
        /// this value, and to refuse "wrong".
        /// </summary>
        private const string Token = "YOUR_API_TOKEN";
        private readonly WebApplicationFactory<Startup> _factory;
        private readonly HttpClient _client;
        private readonly IServiceProvider _services;
        private readonly IMySQLDb _db;

        public ApiTests(WebApplicationFactory<Startup> factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
            _services = factory.Services;
            _db = _services.GetRequiredService<IMySQLDb>();
            // REPLACE INTO overwrites rows by key, so reseeding before every test never duplicates
            // them. netpass holds md5('646'), which the login check matches for "secret", and T2
            // has status 'off'.
            _db.ExcuteCommand("REPLACE INTO hosdata.`user` (userid, userlogin, username, groupcode, position, netpass, status) VALUES ('T1', 'tester', 'Test User', 'G1', 'P1', md5('646'), 'pass1'), ('T2', 'leaver', 'Old User', 'G1', 'P1', md5('646'), 'off')");
            _db.ExcuteCommand("REPLACE INTO hos.groupuser VALUES ('G1', 'Nurses')");
            _db.ExcuteCommand("REPLACE INTO hos.userposition VALUES ('P1', 'Head nurse')");
            _db.ExcuteCommand("REPLACE INTO hos.clinic VALUES ('T1', 'Test clinic B', '01', '00100'), ('T2', 'Test clinic A', '02', '00200')");
            _db.ExcuteCommand("REPLACE INTO hos.nations VALUES ('99', 'ไทย')");
            // pt.pt is emptied so the lookups find only this patient; the cardid is stored with
            // dashes, yet the tests search and expect 13 plain digits.
            _db.ExcuteCommand("DELETE FROM pt.pt");
            _db.ExcuteCommand("INSERT INTO pt.pt (hn, cardid, ptfname, ptnation) VALUES ('0001234', '1-2345-67890-12-3', 'สมชาย', '99')");
        }

        /// <summary>
        /// Returns the body whatever the status code, so refusals are checked by their text.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string url, string token, Dictionary<string, string> form = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, url);
            request.Headers.Add("token", token);
            if (form != null)
            {
                request.Content = new FormUrlEncodedContent(form);
            }
            HttpResponseMessage response = await _client.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }

        private Task<string> CheckLogin(string username, string password)
        {
            return Send(HttpMethod.Post, "api/CheckLogin", Token, new Dictionary<string, string> { ["username"] = username, ["password"] = password });
        }

        [Fact]
        public async Task CheckLoginAcceptsOnlyTheRightPasswordOfAnActiveUser()
        {
            // "secret" adds up to 646 in character codes
            Assert.Equal("true", await CheckLogin("tester", "secret"));
            // 'T' is 84 against 116 for 't', so "secreT" sums to 614 and is refused; the leaver
            // has the right password but status 'off'.
            Assert.Equal("flase", await CheckLogin("tester", "secreT"));
            Assert.Equal("flase", await CheckLogin("leaver", "secret"));
            Assert.Equal("flase", await CheckLogin("nobody", "secret"));
        }

        [Fact]
        public async Task WrongTokenIsRefused()
        {
            // The form carries every field both endpoints read, so only the token can cause the
            // refusal.
            Dictionary<string, string> form = new Dictionary<string, string> { ["username"] = "tester", ["password"] = "secret", ["sqlCommand"] = "SELECT 1" };
            Assert.Equal("token ไม่ถูกต้อง", await Send(HttpMethod.Post, "api/CheckLogin", "wrong", form));
            Assert.Equal("token ไม่ถูกต้อง", await Send(HttpMethod.Post, "api/GetData", "wrong", form));
            // FindPerson puts the refusal in a JSON result field; the other two answer it as plain
            // text.
            Assert.Equal("token ไม่ถูกต้อง", (string)JObject.Parse(await Send(HttpMethod.Get, "api/FindPerson?hn=1234", "wrong"))["result"]);
        }

        [Fact]
        public async Task ExcuteCommandCarriesTheStatementOut()
        {
            // Removes T3 first so a row left by an earlier run cannot make the count 1 before the
            // request acts.
            _db.ExcuteCommand("DELETE FROM hos.clinic WHERE code = 'T3'");
            await Send(HttpMethod.Post, "api/ExcuteCommand", Token, new Dictionary<string, string> { ["sql"] = "INSERT INTO hos.clinic VALUES ('T3', 'Test clinic C', '03', '00300')" });
            int rows = 0;
            // Polls up to 50 times at 100 ms, about five seconds, so the test holds whether the
            // insert runs before or after the endpoint answers.
            for (int i = 0; i < 50 && rows == 0; i++)
            {
                await Task.Delay(100);
                rows = _db.GetData("SELECT code FROM hos.clinic WHERE code = 'T3'").Rows.Count;
            }
            Assert.Equal(1, rows);
        }

        [Fact]
        public async Task FindPersonByHnOrCid()
        {
            // hn 1234 is expected to reach the stored 0001234, and the nation comes back as the
            // name looked up from code '99'.
            JObject byHn = JObject.Parse(await Send(HttpMethod.Get, "api/FindPerson?hn=1234", Token));
            Assert.Equal("1234567890123", (string)byHn["cid"]);
            Assert.Equal("สมชาย", (string)byHn["ptfname"]);
            Assert.Equal("ไทย", (string)byHn["nation"]);
            JObject byCid = JObject.Parse(await Send(HttpMethod.Get, "api/FindPerson?cid=1234567890123", Token));
            Assert.Equal("0001234", (string)byCid["hn"]);
            // A missing patient and a request with neither parameter each get a plain-text
            // message, not JSON.
            Assert.Equal("ไม่พบข้อมูล", await Send(HttpMethod.Get, "api/FindPerson?hn=99", Token));
            Assert.Equal("กรุณาระบบ hn หรือ cid", await Send(HttpMethod.Get, "api/FindPerson", Token));
        }

        [Fact]
        public async Task GetClinicListsClinicsByName()
        {
            // Sent without a token header, so GetClinic is expected to answer without one.
            JArray clinics = JArray.Parse(await _client.GetStringAsync("api/GetClinic"));
            List<string> codes = clinics.Select(c => (string)c["clinic_code"]).ToList();
            // Ordered by name: T2's "Test clinic A" precedes T1's "Test clinic B", the reverse of
            // code order.
            Assert.True(codes.IndexOf("T2") < codes.IndexOf("T1"));
            JToken clinic = clinics[codes.IndexOf("T1")];
            Assert.Equal("Test clinic B", (string)clinic["clinic_name"]);
            Assert.Equal("01", (string)clinic["clinic_depart"]);
            Assert.Equal("00100", (string)clinic["clinic_stdcode"]);
        }

        [Fact]
        public async Task GetDataAnswersTheRows()
        {
            Dictionary<string, string> form = new Dictionary<string, string> { ["sqlCommand"] = "SELECT code, NAME FROM hos.clinic WHERE code IN ('T1', 'T2') ORDER BY code" };
            string answer = await Send(HttpMethod.Post, "api/GetData", Token, form);
            Assert.Equal("[{\"code\":\"T1\",\"NAME\":\"Test clinic B\"},{\"code\":\"T2\",\"NAME\":\"Test clinic A\"}]", answer);

            // requests at the same time share the program's one connection
            string[] answers = await Task.WhenAll(Enumerable.Range(0, 20).Select(i => Send(HttpMethod.Post, "api/GetData", Token, form)));
            Assert.All(answers, a => Assert.Equal(answer, a));

            // a query that fails shows no details of the program outside development
            using HttpClient production = _factory.WithWebHostBuilder(builder => builder.UseEnvironment("Production")).CreateClient();
            production.DefaultRequestHeaders.Add("token", Token);
            HttpResponseMessage failed = await production.PostAsync("api/GetData", new FormUrlEncodedContent(new Dictionary<string, string> { ["sqlCommand"] = "SELECT nothing FROM nowhere" }));
            Assert.Equal(500, (int)failed.StatusCode);
            // A 500 whose body lacks the exception type name shows that the failure's details stay
            // on the server.
            Assert.DoesNotContain("MySqlException", await failed.Content.ReadAsStringAsync());
        }

        [Fact]
        public void BridezoClassLooksUpTheHisDatabase()
        {
            IBridezoClass bridezo = _services.GetRequiredService<IBridezoClass>();
            _db.ExcuteCommand("DELETE FROM opd.opd WHERE hn = '0001234'");
            // Visits numbered 1 and 2 on one day make GetFrequency answer 3, the next number; a
            // day with no visits answers 1.
            _db.ExcuteCommand("INSERT INTO opd.opd VALUES ('2026-01-05', '0001234', 1), ('2026-01-05', '0001234', 2)");
            Assert.Equal("3", bridezo.GetFrequency("2026-01-05", "0001234"));
            Assert.Equal("1", bridezo.GetFrequency("2026-01-06", "0001234"));
            Assert.Equal("0001234", bridezo.GetHN("1234567890123"));
            Assert.Equal("", bridezo.GetHN("9999999999999"));

            // confighos is emptied so GetHospcode can only read the one row inserted next.
            _db.ExcuteCommand("DELETE FROM hosdata.confighos");
            _db.ExcuteCommand("INSERT INTO hosdata.confighos (codehos, nameHos) VALUES ('10999', 'Test hospital')");
            Assert.Equal("10999", bridezo.GetHospcode());

            // The date is compared with the test machine's local date, and the time must be a
            // 24-hour HH:mm:ss string.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), bridezo.GetServerDate());
            Assert.Matches("^[0-2][0-9]:[0-5][0-9]:[0-5][0-9]$", bridezo.GetServerTime());

            // GetUser's answer carries the group and position names joined from hos.groupuser and
            // hos.userposition.
            JObject user = JObject.Parse(bridezo.GetUser("T1"));
            Assert.Equal("tester", (string)user["userlogin"]);
            Assert.Equal("Nurses", (string)user["groupname"]);
            Assert.Equal("Head nurse", (string)user["posname"]);
            Assert.Equal("T1", (string)JObject.Parse(bridezo.GetUserByUserlogin("tester"))["userid"]);
        }
    }
}
