namespace BradaVel.Backend.Auth;

/// <summary>Holds the current Firebase session, persists its refresh token and renews the ID
/// token when it is about to expire.</summary>
public sealed class FirebaseAuthSession
{
    private readonly IdentityToolkitClient client;
    private readonly ITokenStore tokens;
    private readonly Func<DateTimeOffset> clock;
    private readonly SemaphoreSlim refreshLock = new(1, 1);

    private AuthTokens? current;

    public FirebaseAuthSession(IdentityToolkitClient client, ITokenStore tokens,
        Func<DateTimeOffset> clock)
    {
        this.client = client;
        this.tokens = tokens;
        this.clock = clock;
    }

    public string? UserId => this.current?.UserId;

    public bool IsSignedIn => this.current is not null;

    /// <summary>Fires when the session changes — signed in, signed out, or restored — so the UI
    /// can react without polling.</summary>
    public event EventHandler? Changed;

    /// <summary>Reinstates the stored refresh token at startup. Returns false when there is
    /// nothing to restore or the token has been revoked.</summary>
    public async Task<bool> RestoreAsync(CancellationToken cancellation = default)
    {
        // A null or empty stored token means no earlier session, and no network call is made.
        var refreshToken = this.tokens.Read();
        if (string.IsNullOrEmpty(refreshToken))
        {
            return false;
        }

        var result = await this.client.RefreshAsync(refreshToken, cancellation);
        if (!result.Succeeded)
        {
            // A token Google no longer accepts can never work again; drop it rather than leaving
            // a store that fails on every launch.
            if (result.Failure is AuthFailure.InvalidCredentials)
            {
                this.tokens.Clear();
            }
            return false;
        }

        // Restoring starts from no session, so Adopt raises Changed here.
        this.Adopt(result.Tokens!);
        return true;
    }

    public async Task<AuthResult> SignInAsync(string email, string password,
        CancellationToken cancellation = default)
    {
        var result = await this.client.SignInAsync(email, password, cancellation);
        if (result.Succeeded)
        {
            this.Adopt(result.Tokens!);
        }
        return result;
    }

    public async Task<AuthResult> SignUpAsync(string email, string password,
        CancellationToken cancellation = default)
    {
        var result = await this.client.SignUpAsync(email, password, cancellation);
        if (result.Succeeded)
        {
            this.Adopt(result.Tokens!);
        }
        return result;
    }

    public async Task<AuthResult> SignInAnonymouslyAsync(CancellationToken cancellation = default)
    {
        var result = await this.client.SignInAnonymouslyAsync(cancellation);
        if (result.Succeeded)
        {
            this.Adopt(result.Tokens!);
        }
        return result;
    }

    public void SignOut()
    {
        // The session is cleared before Changed fires, so handlers already see IsSignedIn as
        // false.
        this.current = null;
        this.tokens.Clear();
        this.Changed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A usable ID token, refreshed when it is about to expire.
    ///
    /// Concurrent callers share one refresh rather than each spending the refresh token.</summary>
    public async Task<string?> GetIdTokenAsync(CancellationToken cancellation = default)
    {
        // The field is read once so the expiry check and the returned token come from the same
        // session even if another caller replaces it.
        var current = this.current;
        if (current is null)
        {
            return null;
        }

        // The lock is taken only when the token is near expiry, so the common path never waits.
        if (!current.IsExpiredAt(this.clock()))
        {
            return current.IdToken;
        }

        // Only one refresh at a time; later waiters find the new token on the recheck below.
        await this.refreshLock.WaitAsync(cancellation);
        try
        {
            // Another caller may have refreshed while this one waited for the lock.
            if (this.current is null)
            {
                return null;
            }
            if (!this.current.IsExpiredAt(this.clock()))
            {
                return this.current.IdToken;
            }

            var refreshing = this.current;
            var result = await this.client.RefreshAsync(refreshing.RefreshToken, cancellation);
            // A sign-out or another sign-in while the refresh was on the network ended the session
            // it renews, so its answer is dropped and the session now current is kept.
            if (!ReferenceEquals(this.current, refreshing))
            {
                return this.current?.IdToken;
            }
            if (!result.Succeeded)
            {
                if (result.Failure is AuthFailure.InvalidCredentials)
                {
                    // A rejected refresh token cannot recover, so the session is ended and its
                    // stored token removed; other failures such as network errors keep the session
                    // for a later try.
                    this.SignOut();
                }
                return null;
            }

            this.Adopt(result.Tokens!);
            return this.current.IdToken;
        }
        finally
        {
            this.refreshLock.Release();
        }
    }

    /// <summary>
    /// Each adoption writes the new refresh token, since a refresh may return a different one and
    /// the stored one must be the latest.
    /// </summary>
    private void Adopt(AuthTokens fresh)
    {
        var wasSignedOut = this.current is null;
        var previousUser = this.current?.UserId;
        this.current = fresh;
        this.tokens.Write(fresh.RefreshToken);

        // A refresh produces an identical user, so firing again would be noise.
        if (wasSignedOut || previousUser != fresh.UserId)
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
