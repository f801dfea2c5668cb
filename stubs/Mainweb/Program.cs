// Stand-in for the sign-in service (OpenID Connect) and the web portal API that TransferApp signs in
// through; neither can be had here. It knows the users in users.json, issues unsigned JWTs and keeps
// what it issued in memory only.
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.WebUtilities;

var jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
{
    ReadCommentHandling = JsonCommentHandling.Skip,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
};
var users = JsonSerializer.Deserialize<List<User>>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")), jsonOptions)!;

// Each code is used once; access tokens answer userinfo and the token exchange, portal tokens the
// portal API.
var codes = new ConcurrentDictionary<string, (User User, string ClientId, string Nonce)>();
var accessTokens = new ConcurrentDictionary<string, User>();
var portalTokens = new ConcurrentDictionary<string, User>();

var app = WebApplication.Create(args);

string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

string Encode(object value) => Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(value, jsonOptions));

string Issue(HttpRequest request, User user, string audience, string? nonce = null)
{
    var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    return Encode(new { alg = "none", typ = "JWT" }) + "." + Encode(new
    {
        iss = Issuer(request),
        aud = audience,
        sub = user.Id.ToString(),
        name = user.UserName,
        nonce,
        iat = now,
        exp = now + 3600,
        jti = Guid.NewGuid()
    }) + ".";
}

User? Bearer(HttpRequest request, ConcurrentDictionary<string, User> issued)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ") && issued.TryGetValue(header["Bearer ".Length..], out var user) ? user : null;
}

IResult SignInForm(string? redirectUri, string? state, string? nonce, string? clientId, string? message)
{
    string Hidden(string name, string? value) =>
        $"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(value)}\">";

    return Results.Content($"""
        <!DOCTYPE html>
        <html><head><title>Sign in</title></head><body>
        <h1>Sign in</h1>
        {(message == null ? "" : $"<p>{message}</p>")}
        <form method="post">
        {Hidden("redirect_uri", redirectUri)}{Hidden("state", state)}{Hidden("nonce", nonce)}{Hidden("client_id", clientId)}
        <label>User name <input name="username" autofocus></label>
        <button type="submit">Sign in</button>
        </form>
        </body></html>
        """, "text/html");
}

app.MapGet("/.well-known/openid-configuration", (HttpRequest request) => Results.Json(new Dictionary<string, object>
{
    ["issuer"] = Issuer(request),
    ["authorization_endpoint"] = Issuer(request) + "/connect/authorize",
    ["token_endpoint"] = Issuer(request) + "/connect/token",
    ["userinfo_endpoint"] = Issuer(request) + "/connect/userinfo",
    ["jwks_uri"] = Issuer(request) + "/.well-known/jwks",
    ["response_types_supported"] = new[] { "code" },
    ["subject_types_supported"] = new[] { "public" },
    ["id_token_signing_alg_values_supported"] = new[] { "none" }
}));

app.MapGet("/.well-known/jwks", () => Results.Json(new { keys = Array.Empty<object>() }));

// Only redirect_uri, state, nonce and client_id are read; response_type, scope and any PKCE
// code_challenge are ignored. Neither this form nor its POST checks the redirect address against a
// registered one, as a real OpenID Connect provider does.
app.MapGet("/connect/authorize", (string? redirect_uri, string? state, string? nonce, string? client_id) =>
    SignInForm(redirect_uri, state, nonce, client_id, null));

app.MapPost("/connect/authorize", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string userName = form["username"].ToString().Trim();
    var user = users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
    if (user == null)
        return SignInForm(form["redirect_uri"], form["state"], form["nonce"], form["client_id"],
            userName.Length == 0 ? "Enter a user name." : "Unknown user name.");

    var code = Guid.NewGuid().ToString("N");
    codes[code] = (user, form["client_id"].ToString(), form["nonce"].ToString());
    return Results.Redirect(QueryHelpers.AddQueryString(form["redirect_uri"].ToString(),
        new Dictionary<string, string?> { ["code"] = code, ["state"] = form["state"] }));
});

app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    // Only grant_type and the code are checked, and a code never expires. A real provider also
    // compares client_id and redirect_uri with the authorization request and tests a PKCE
    // code_verifier.
    if (form["grant_type"] != "authorization_code" || !codes.TryRemove(form["code"].ToString(), out var grant))
        return Results.Json(new { error = "invalid_grant" }, statusCode: StatusCodes.Status400BadRequest);

    var accessToken = Issue(request, grant.User, Issuer(request));
    accessTokens[accessToken] = grant.User;
    return Results.Json(new
    {
        access_token = accessToken,
        id_token = Issue(request, grant.User, grant.ClientId, grant.Nonce),
        token_type = "Bearer",
        expires_in = 3600
    });
});

app.MapGet("/connect/userinfo", (HttpRequest request) =>
    Bearer(request, accessTokens) is { } user
        ? Results.Json(new { sub = user.Id.ToString(), name = user.UserName })
        : Results.Unauthorized());

app.MapGet("/api/auth/temptoken", (HttpRequest request) =>
{
    if (Bearer(request, accessTokens) is not { } user)
        return Results.Unauthorized();
    var token = Issue(request, user, Issuer(request));
    portalTokens[token] = user;
    return Results.Json(new { token, userid = user.Id });
});

app.MapGet("/api/user/generalinformation", (HttpRequest request) =>
{
    if (Bearer(request, portalTokens) is not { } user)
        return Results.Unauthorized();
    var organization = user.Organizations.FirstOrDefault();
    return Results.Json(new
    {
        username = user.UserName,
        fullName = user.FullName,
        organizationName = organization?.OrganizationName,
        organizationNumber = organization?.OrgNo,
        organizationCustomerNo = organization?.CustomerNo,
        cultureCode = user.CultureCode,
        numberOfAvailableOrganizations = user.Organizations.Count
    });
});

app.MapGet("/api/organizations/switchable", (HttpRequest request) =>
    Bearer(request, portalTokens) is { } user
        ? Results.Json(new { allOrganizations = user.Organizations })
        : Results.Unauthorized());

app.Run("http://localhost:5443");

/// <summary>
/// A user of the stand-in, as users.json holds it.
/// </summary>
record User(int Id, string UserName, string FullName, string CultureCode, List<Organization> Organizations);

/// <summary>
/// One organisation a user can choose, with the fields of TransferApp's SwitchableOrganizationDto.
/// </summary>
record Organization(int OrganizationId, string OrganizationName, string OrgNo, string CustomerNo);
