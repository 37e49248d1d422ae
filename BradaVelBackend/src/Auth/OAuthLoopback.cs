using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace BradaVel.Backend.Auth;

/// <summary>RFC 7636 verifier/challenge plus the anti-forgery state value.</summary>
public sealed record PkceChallenge(string Verifier, string Challenge, string State)
{
    public static PkceChallenge Create()
    {
        // 32 random bytes give a 43-character verifier, and the challenge is the base64url SHA-256
        // of the verifier's ASCII text (also 43 characters). 16 random bytes give a 22-character
        // state.
        var verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
        var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        return new PkceChallenge(verifier, challenge, Base64Url(RandomNumberGenerator.GetBytes(16)));
    }

    private static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
}

/// <summary>What Google's consent page returned to the loopback redirect.</summary>
public sealed record OAuthCallback(string? Code, string? State, string? Error);

/// <summary>
/// Secure loopback redirect (RFC 8252 §7.3): a disposable listener on 127.0.0.1
/// that captures the single browser redirect, then shuts the port again.
/// </summary>
public sealed class LoopbackListener : IDisposable
{
    private readonly HttpListener listener = new();

    public LoopbackListener()
    {
        var port = FreePort();
        RedirectUri = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(RedirectUri);
        listener.Start();
    }

    public string RedirectUri { get; }

    public async Task<OAuthCallback> WaitForCallbackAsync(CancellationToken cancellation = default)
    {
        // Cancelling stops the listener, which makes the pending GetContextAsync throw. The catch
        // then rethrows as OperationCanceledException, or rethrows the original error when no
        // cancellation was requested.
        using var registration = cancellation.Register(listener.Stop);
        HttpListenerContext context;
        try
        {
            context = await listener.GetContextAsync();
        }
        catch (Exception exception) when (exception is ObjectDisposedException or HttpListenerException)
        {
            cancellation.ThrowIfCancellationRequested();
            throw;
        }

        var query = context.Request.QueryString;
        // Only the presence of an error parameter picks the heading; the page shows no query
        // values.
        var heading = query["error"] is null ? "You are signed in" : "Sign-in was not completed";
        var page = $"""
            <!doctype html><meta charset="utf-8">
            <title>BradaVel</title>
            <body style="font-family:system-ui;background:#0e1113;color:#e9edf1;
                         display:grid;place-items:center;height:100vh;margin:0">
            <div style="text-align:center">
              <h2 style="font-weight:600">{heading}</h2>
              <p style="opacity:.7">You can close this tab and go back to BradaVel.</p>
            </div>
            """;
        var bytes = Encoding.UTF8.GetBytes(page);
        context.Response.ContentType = "text/html; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        await context.Response.OutputStream.WriteAsync(bytes, cancellation);
        context.Response.Close();
        // Absent parameters come back null; only this first request is handled.
        return new OAuthCallback(query["code"], query["state"], query["error"]);
    }

    public void Dispose()
    {
        if (listener.IsListening)
        {
            listener.Stop();
        }
        listener.Close();
    }

    private static int FreePort()
    {
        // Port 0 lets the operating system pick a free loopback port, which is read and then
        // released for HttpListener to bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
