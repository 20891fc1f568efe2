// Stand-in for the ministry's Smart Health service, which can't be reached here: it gives tokens to any
// request with a username and a password, and answers the rights search from persons.json for those tokens.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

WebApplication app = WebApplication.CreateBuilder(args).Build();
ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();
JsonObject persons = JsonNode.Parse(File.ReadAllText("persons.json")).AsObject();

app.MapPost("/phps/public/api/v3/gettoken", (JsonObject login) =>
{
    if (string.IsNullOrEmpty((string)login["username"]) || string.IsNullOrEmpty((string)login["password"]))
    {
        return Results.Json(new { error = true, message = "username and password are required" }, statusCode: 401);
    }
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens[token] = true;
    return Results.Json(new { jwt_token = token });
});

app.MapGet("/phps/api/nhsodata/v1/search_by_pid", (HttpRequest request, string personId) =>
{
    if (!tokens.ContainsKey(request.Headers["jwt-token"].ToString()))
    {
        return Results.Json(new { error = true, message = "invalid or expired token" });
    }
    JsonNode person = persons[personId ?? ""];
    return person == null ? Results.Json(new { message = "not found", personId }) : Results.Json(person);
});

app.Run();
