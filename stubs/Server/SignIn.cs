// Stands in for the app's backend: its sign-in service (authorize, token refresh, revoke) and the bearer tokens that it alone accepts.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace MelriZo.Server
{
    public class SignIn
    {
        public const string ClientId = "melrizo-app";

        private readonly Data data;
        private readonly SymmetricSecurityKey key;
        private readonly string audience;
        private readonly int lifetimeSeconds;

        /// <summary>
        /// The HMAC signing key is made on first start and kept in the data folder.
        /// </summary>
        public SignIn(Data data, string audience, int tokenMinutes)
        {
            this.data = data;
            this.audience = audience;
            lifetimeSeconds = tokenMinutes * 60;
            var keyFile = Path.Combine(data.Folder, "signing.key");
            if (!File.Exists(keyFile))
            {
                File.WriteAllText(keyFile, Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));
            }

            key = new SymmetricSecurityKey(Convert.FromBase64String(File.ReadAllText(keyFile)));
        }

        public void Map(WebApplication app)
        {
            // Signs in the user whose e-mail the browser gives, creating the account on first sign-in.
            app.MapGet("/authorize", (HttpRequest request) =>
            {
                string redirect = request.Query["redirect_uri"], email = request.Query["login_hint"];
                if (string.IsNullOrEmpty(redirect))
                {
                    return Results.BadRequest("redirect_uri is missing.");
                }

                if (request.Query["client_id"] != ClientId)
                {
                    return Results.Redirect($"{redirect}#error=unauthorized_client&error_description={Uri.EscapeDataString("Unknown client.")}");
                }

                if (string.IsNullOrWhiteSpace(email))
                {
                    return Results.Redirect($"{redirect}#error=access_denied&error_description={Uri.EscapeDataString("No user to sign in.")}");
                }

                email = email.Trim().ToLowerInvariant();
                var user = data.Users.Values.FirstOrDefault(u => u.Email == email);
                if (user == null)
                {
                    user = new User { Id = "user-" + Guid.NewGuid().ToString("N"), Email = email, Timestamp = data.Stamp() };
                    data.Users[user.Id] = user;
                    data.Users.Save();
                }

                var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
                data.RefreshTokens[refresh] = user.Id;
                data.RefreshTokens.Save();
                return Results.Redirect($"{redirect}#access_token={Issue(user)}&refresh_token={refresh}&token_type=Bearer&expires_in={lifetimeSeconds}");
            });

            app.MapPost("/oauth/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["grant_type"] != "refresh_token")
                {
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                }

                string refresh = form["refresh_token"];
                if (refresh == null || !data.RefreshTokens.TryGetValue(refresh, out var userId) || !data.Users.TryGetValue(userId, out var user))
                {
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 403);
                }

                return Results.Json(new { access_token = Issue(user), refresh_token = refresh, token_type = "Bearer", expires_in = lifetimeSeconds });
            });

            app.MapPost("/oauth/revoke", async (HttpRequest request) =>
            {
                string refresh = (await request.ReadFormAsync())["token"];
                if (refresh != null && data.RefreshTokens.Remove(refresh))
                {
                    data.RefreshTokens.Save();
                }

                return Results.Ok();
            });
        }

        /// <summary>
        /// The user of a valid bearer token of this server, or null.
        /// </summary>
        public User UserOf(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            try
            {
                var parameters = new TokenValidationParameters { ValidAudience = audience, ValidateIssuer = false, IssuerSigningKey = key, ClockSkew = TimeSpan.Zero };
                new JwtSecurityTokenHandler().ValidateToken(authorization.Substring(7).Trim(), parameters, out var token);
                return data.Users.GetValueOrDefault(((JwtSecurityToken)token).Subject);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string Issue(User user)
        {
            var token = new JwtSecurityToken(
                audience: audience,
                claims: new[] { new Claim("sub", user.Id), new Claim("email", user.Email) },
                expires: DateTime.UtcNow.AddSeconds(lifetimeSeconds),
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
