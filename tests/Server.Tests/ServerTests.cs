using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using MelriZo.Server;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server.Tests;

public sealed class ServerFixture : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("server-").FullName;

    public ServerFixture()
    {
        App = StubServer.Start(0, folder);
        Origin = App.Urls.Single();
    }

    public WebApplication App { get; }

    public string Origin { get; }

    /// <summary>
    /// Signs in as the browser would and gives a client that sends the bearer token.
    /// </summary>
    public async Task<(HttpClient Client, JObject Token)> SignIn(string email)
    {
        using var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var answer = await browser.GetAsync($"{Origin}/authorize?response_type=token&client_id=melrizo-app&redirect_uri=melrizo%3A%2F%2Fcallback&login_hint={Uri.EscapeDataString(email)}");
        var fragment = HttpUtility.ParseQueryString(answer.Headers.Location!.Fragment.TrimStart('#'));
        var token = new JObject(fragment.AllKeys.Select(k => new JProperty(k!, fragment[k])));
        var client = new HttpClient { BaseAddress = new Uri(Origin + "/api/") };
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
        return (client, token);
    }

    public void Dispose()
    {
        App.StopAsync().GetAwaiter().GetResult();
        Directory.Delete(folder, true);
    }
}

public class ServerTests : IClassFixture<ServerFixture>
{
    private readonly ServerFixture server;

    public ServerTests(ServerFixture server)
    {
        this.server = server;
    }

    private static async Task<(HttpStatusCode Status, JToken Json)> Send(HttpClient client, HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, path);
        if (body != null)
        {
            request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        var answer = await client.SendAsync(request);
        var text = await answer.Content.ReadAsStringAsync();
        return (answer.StatusCode, text.StartsWith('{') || text.StartsWith('[') ? JToken.Parse(text) : text);
    }

    private static string NewEmail() => $"user-{Guid.NewGuid():N}@example.org";

    [Fact]
    public async Task OnlyTheServersOwnLiveTokensAreAccepted()
    {
        using var anonymous = new HttpClient { BaseAddress = new Uri(server.Origin + "/api/") };
        Assert.Equal(HttpStatusCode.OK, (await Send(anonymous, HttpMethod.Get, "config/android/1.0?api-version=3.0")).Status);
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(anonymous, HttpMethod.Get, "users/current")).Status);
        anonymous.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "eyJhbGciOiJIUzI1NiJ9.eyJzdWIiOiJ4In0.c2lnbmF0dXJl");
        Assert.Equal(HttpStatusCode.Unauthorized, (await Send(anonymous, HttpMethod.Get, "users/current")).Status);

        var (client, token) = await server.SignIn(NewEmail());
        Assert.Equal(HttpStatusCode.OK, (await Send(client, HttpMethod.Get, "users/current")).Status);

        using var form = new HttpClient { BaseAddress = new Uri(server.Origin) };
        var refresh = new FormUrlEncodedContent(new[] { KeyValuePair.Create("grant_type", "refresh_token"), KeyValuePair.Create("client_id", "melrizo-app"), KeyValuePair.Create("refresh_token", (string)token["refresh_token"]) });
        Assert.Equal(HttpStatusCode.OK, (await form.PostAsync("oauth/token", refresh)).StatusCode);
        await form.PostAsync("oauth/revoke", new FormUrlEncodedContent(new[] { KeyValuePair.Create("client_id", "melrizo-app"), KeyValuePair.Create("token", (string)token["refresh_token"]) }));
        Assert.Equal(HttpStatusCode.Forbidden, (await form.PostAsync("oauth/token", refresh)).StatusCode);
    }

    [Fact]
    public async Task ARecordIsReadBackByItsOwnerOnly()
    {
        var (ann, _) = await server.SignIn(NewEmail());
        var (bob, _) = await server.SignIn(NewEmail());
        var annId = (string)(await Send(ann, HttpMethod.Get, "users/current")).Json["Id"];

        await Send(ann, HttpMethod.Post, "information", new { EncryptedJson = "c2VjcmV0", CategoryId = 3, Id = "info-1", OwnerKey = (string)null, Timestamp = 0 });

        var record = (await Send(ann, HttpMethod.Get, "information")).Json.Single();
        Assert.Equal(("info-1", "c2VjcmV0", annId), ((string)record["Id"], (string)record["EncryptedJson"], (string)record["OwnerKey"]));
        Assert.True((long)record["Timestamp"] > 0);
        Assert.Empty((await Send(bob, HttpMethod.Get, "information")).Json);
    }

    [Fact]
    public async Task ASoftDeletedAttachmentAppearsInChangesAsDeleted()
    {
        var (client, _) = await server.SignIn(NewEmail());
        var attachment = new { Filename = "attachment-a.jpg.aes", Id = "attachment-a", Timestamp = 0, OwnerKey = (string)null, IsDeleted = false };
        var created = (await Send(client, HttpMethod.Post, "attachments", attachment)).Json;
        await Send(client, HttpMethod.Put, "attachments", new { attachment.Filename, attachment.Id, Timestamp = 0, OwnerKey = (string)created["OwnerKey"], IsDeleted = true });

        var change = (await Send(client, HttpMethod.Get, "changes?lastSyncTimestamp=0&lastSyncAgentTimestamp=0")).Json.Single();
        Assert.Equal(("attachment-a", true), ((string)change["Id"], (bool)change["IsDeleted"]));
        Assert.True((long)change["Timestamp"] > (long)created["Timestamp"]);
        Assert.Empty((await Send(client, HttpMethod.Get, $"changes?lastSyncTimestamp={change["Timestamp"]}&lastSyncAgentTimestamp=0")).Json);
        Assert.Equal(HttpStatusCode.NotFound, (await Send(client, HttpMethod.Get, "attachments/attachment-a")).Status);
    }

    [Fact]
    public async Task AnUploadedBlobDownloadsByteForByte()
    {
        var (client, _) = await server.SignIn(NewEmail());
        var bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
        var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "attachment", "attachment-b.jpg.aes" } };
        var upload = JObject.Parse(await (await client.PostAsync("attachments/blobs", form)).Content.ReadAsStringAsync());
        Assert.Equal("attachment-b.jpg.aes", (string)upload["FileName"]);

        var owner = (string)(await Send(client, HttpMethod.Post, "attachments", new { Filename = "attachment-b.jpg.aes", Id = "attachment-b", OwnerKey = (string)null })).Json["OwnerKey"];
        Assert.Equal(bytes, await client.GetByteArrayAsync($"attachments/blobs/attachment-b?ownerId={owner}"));
    }

    [Fact]
    public async Task AppLicensesAreReservedOnlyWhileTheBundlesHoldOne()
    {
        var (admin, _) = await server.SignIn(NewEmail());
        var (customer, _) = await server.SignIn(NewEmail());
        var customerId = (string)(await Send(customer, HttpMethod.Get, "users/current")).Json["Id"];
        await Send(admin, HttpMethod.Post, "sponsors", new { Name = "Harbor Lane Insurance", Id = "sponsor-h", OwnerKey = (string)null });
        await Send(admin, HttpMethod.Post, "sponsors/sponsor-h/licenses", new { Quantity = 1, Comment = "first" });

        var first = await Send(admin, HttpMethod.Post, "sponsors/sponsor-h/applicense/session1", "");
        Assert.Contains("session1", (string)first.Json["id"]);
        Assert.Equal(HttpStatusCode.Conflict, (await Send(admin, HttpMethod.Post, "sponsors/sponsor-h/applicense/session2", "")).Status);

        var refused = (await Send(admin, HttpMethod.Put, $"users//{customerId}/register", new { SponsorId = "sponsor-h", AppLicenseId = "session2" })).Json;
        Assert.False((bool)refused["Successful"]);
        var registered = (await Send(admin, HttpMethod.Put, $"users//{customerId}/register", new { SponsorId = "sponsor-h", AppLicenseId = "session1" })).Json;
        Assert.True((bool)registered["Successful"]);
        Assert.Equal("sponsor-h", (string)(await Send(customer, HttpMethod.Get, "users/current")).Json["RegisteredSponsor"]["Id"]);
    }

    [Fact]
    public async Task ANewUserIsNotEnabledUntilTheStoreReportsAPurchasePaid()
    {
        var (client, _) = await server.SignIn(NewEmail());
        var user = (await Send(client, HttpMethod.Get, "users/current")).Json;
        Assert.Equal((false, 0, 0), ((bool)user["Features"]["AppEnabled"], (int)user["SubscriptionType"], (int)user["SubscriptionDaysRemaining"]));

        // The receipt as the app's store makes it while it buys: the purchase's JSON.
        var (token, product) = (Guid.NewGuid().ToString("N"), $"belrato.{Guid.NewGuid():N}");
        var receipt = $"{{\"orderId\":\"GPA.1\",\"productId\":\"{product}\",\"purchaseToken\":\"{token}\"}}";
        var purchase = new { Id = "GPA.1", PurchaseToken = token, ProductId = product, TransactionDate = 0L, ExpirationDate = 4102444800000L, PackageName = "app" };
        Assert.Equal(HttpStatusCode.Forbidden, (await Send(client, HttpMethod.Post, "googleplay/verify", receipt)).Status);
        Assert.Equal(HttpStatusCode.Forbidden, (await Send(client, HttpMethod.Post, "googleplay/completed", purchase)).Status);
        Assert.False((bool)(await Send(client, HttpMethod.Get, "users/current")).Json["Features"]["AppEnabled"]);

        StoreReceipts.SetProductPaid(product, DateTimeOffset.UtcNow.AddDays(30));
        Assert.Equal(token, (string)(await Send(client, HttpMethod.Post, "googleplay/verify", receipt)).Json["PurchaseToken"]);
        await Send(client, HttpMethod.Post, "googleplay/completed", purchase);
        user = (await Send(client, HttpMethod.Get, "users/current")).Json;
        Assert.Equal((true, 30), ((bool)user["Features"]["AppEnabled"], (int)user["SubscriptionDaysRemaining"]));
    }
}
