using System.Net;
using System.Text.Json.Nodes;
using BradaVel.Backend;
using BradaVel.Backend.Firestore;
using BradaVel.Tests.Support;

namespace BradaVel.Tests.Firebase;

public sealed class FirestoreRestClientTests
{
    [Fact]
    public async Task DocumentsAreSetMaskedReadListedByPageAndDeleted()
    {
        var rider = await StandInServer.NewRiderAsync();
        var firestore = rider.Firestore;
        var notes = $"users/{rider.Uid()}/notes";
        await firestore.SetAsync($"{notes}/a", new Dictionary<string, object?> { ["kept"] = "yes", ["changed"] = 1 });
        await firestore.SetAsync($"{notes}/a", new Dictionary<string, object?> { ["changed"] = 2, ["unmasked"] = true }, ["changed"]);
        var read = (await firestore.GetAsync($"{notes}/a")).Value!;
        Assert.Equal<(string, object?, object?, bool)>(("a", "yes", 2L, false), (read.Id, read.Fields["kept"], read.Fields["changed"], read.Fields.ContainsKey("unmasked")));

        foreach (var id in new[] { "b", "c", "d", "e" })
        {
            await firestore.SetAsync($"{notes}/{id}", new Dictionary<string, object?> { ["n"] = id });
        }
        Assert.Equal(["a", "b", "c", "d", "e"], (await firestore.ListAsync(notes, pageSize: 2)).Value!.Select(d => d.Id));

        Assert.True((await firestore.DeleteAsync($"{notes}/a")).Succeeded);
        Assert.Equal(FirestoreOutcome.Missing, (await firestore.GetAsync($"{notes}/a")).Outcome);
        Assert.Empty((await firestore.ListAsync($"users/{rider.Uid()}/none")).Value!);
    }

    [Fact]
    public async Task ConditionalSetCreatesOnceAndRefusesAStaleUpdateTime()
    {
        var rider = await StandInServer.NewRiderAsync();
        var path = $"users/{rider.Uid()}/trainingPlans/p";
        Dictionary<string, object?> Fields(int n) => new() { ["n"] = n };
        Assert.True((await rider.Firestore.SetIfUnchangedAsync(path, Fields(1), null)).Succeeded);
        Assert.Equal(FirestoreOutcome.Conflict, (await rider.Firestore.SetIfUnchangedAsync(path, Fields(1), null)).Outcome);

        var updateTime = (await rider.Firestore.GetAsync(path)).Value!.UpdateTime;
        Assert.True((await rider.Firestore.SetIfUnchangedAsync(path, Fields(2), updateTime)).Succeeded);
        Assert.Equal(FirestoreOutcome.Conflict, (await rider.Firestore.SetIfUnchangedAsync(path, Fields(3), updateTime)).Outcome);
        Assert.Equal(2L, (await rider.Firestore.GetAsync(path)).Value!.Fields["n"]);
    }

    [Theory]
    [InlineData(200, FirestoreOutcome.Ok)]
    [InlineData(404, FirestoreOutcome.Missing)]
    [InlineData(409, FirestoreOutcome.Conflict)]
    [InlineData(412, FirestoreOutcome.Conflict)]
    [InlineData(401, FirestoreOutcome.Unauthenticated)]
    [InlineData(403, FirestoreOutcome.PermissionDenied)]
    [InlineData(429, FirestoreOutcome.Offline)]
    [InlineData(503, FirestoreOutcome.Offline)]
    [InlineData(0, FirestoreOutcome.Offline)]
    [InlineData(400, FirestoreOutcome.Error)]
    public async Task HttpStatusMapsToOutcome(int status, FirestoreOutcome outcome)
    {
        var rider = await StandInServer.NewRiderAsync();
        var firestore = new FirestoreRestClient(new HttpClient(new Answer(status)), FirebaseConfig.Default, rider.Session);
        Assert.Equal(outcome, (await firestore.DeleteAsync($"users/{rider.Uid()}/rides/r")).Outcome);
    }

    [Fact]
    public void CodecDecodesEveryValueKindAndEncodesItToTheSameJson()
    {
        const string json = """{"s":{"stringValue":"a"},"i":{"integerValue":"9007199254740993"},"d":{"doubleValue":2.5},"b":{"booleanValue":true},"n":{"nullValue":null},"a":{"arrayValue":{"values":[{"integerValue":"1"},{"stringValue":"x"}]}},"m":{"mapValue":{"fields":{"k":{"booleanValue":false}}}}}""";
        var fields = FirestoreCodec.DecodeFields(JsonNode.Parse(json));
        Assert.Equal(9007199254740993L, fields["i"]);
        Assert.Equal(new object?[] { 1L, "x" }, Assert.IsType<List<object?>>(fields["a"]));
        Assert.Equal<object?>(false, Assert.IsAssignableFrom<IReadOnlyDictionary<string, object?>>(fields["m"])["k"]);
        Assert.Equal(json, FirestoreCodec.EncodeFields(fields).ToJsonString());

        var clr = FirestoreCodec.DecodeFields(FirestoreCodec.EncodeFields(new Dictionary<string, object?> { ["i"] = 3, ["l"] = new List<double> { 1.5 } }));
        Assert.Equal<(object?, object?)>((3L, 1.5), (clr["i"], ((List<object?>)clr["l"]!)[0]));
    }

    /// <summary>Answers every request with one status; 0 stands for a network that cannot be reached.</summary>
    private sealed class Answer(int status) : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellation) =>
            status == 0
                ? throw new HttpRequestException("unreachable")
                : Task.FromResult(new HttpResponseMessage((HttpStatusCode)status) { Content = new StringContent("{}") });
    }
}
