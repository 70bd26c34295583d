// Stand-in for the portal's single sign-on REST service (UserService's server), on loopback only.
// GET /MobileApplicationApi/MobileAPI.svc/user/{username} with HTTP Basic authentication, answered from
// users.json in the content root, read on every request; 401 for an unknown user, a wrong password or
// a Basic user that is not the path's user.
using System.Text;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
string usersFile = Path.Combine(app.Environment.ContentRootPath, "users.json");

app.MapGet("/MobileApplicationApi/MobileAPI.svc/user/{username}", (string username, HttpRequest request) =>
{
    JsonNode user = JsonNode.Parse(File.ReadAllText(usersFile)).AsArray()
        .FirstOrDefault(u => (string)u["Username"] == username);
    string authorization = request.Headers.Authorization.ToString();
    if (user == null || !authorization.StartsWith("Basic "))
        return Results.Unauthorized();
    string password = string.Concat(user["Password"].AsArray().Select(c => (string)c));
    string basic = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
    if (basic != username + ":" + password)
        return Results.Unauthorized();
    return Results.Text(new JsonObject { ["GetUserInformationResult"] = user.DeepClone() }.ToJsonString(), "application/json");
});

app.Run();
