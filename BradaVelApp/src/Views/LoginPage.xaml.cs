using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using BradaVel.Backend.Auth;

namespace BradaVel.App.Views;

/// <summary>
/// Sign in, sign up, Google or no account at all. Nothing here navigates on success: the session
/// changes and the shell swaps this page for home.
/// </summary>
public sealed partial class LoginPage : Page
{
    public LoginPage()
    {
        InitializeComponent();

        // A build without a Google client id cannot run the browser flow, so it does not offer it.
        GoogleButton.Visibility = Get<GoogleOAuthConfig>().IsConfigured ? Visibility.Visible : Visibility.Collapsed;
    }

    private void OnSignIn(object sender, RoutedEventArgs e) =>
        _ = AttemptAsync(() => Get<FirebaseAuthSession>().SignInAsync(EmailBox.Text.Trim(), PasswordInput.Password));

    private void OnSignUp(object sender, RoutedEventArgs e) =>
        _ = AttemptAsync(() => Get<FirebaseAuthSession>().SignUpAsync(EmailBox.Text.Trim(), PasswordInput.Password));

    private void OnAnonymous(object sender, RoutedEventArgs e) =>
        _ = AttemptAsync(() => Get<FirebaseAuthSession>().SignInAnonymouslyAsync());

    private void OnGoogle(object sender, RoutedEventArgs e) => _ = AttemptAsync(SignInWithGoogleAsync);

    /// <summary>
    /// GoogleSignIn hands back a Firebase session without adopting it, so the session takes it over
    /// the way it does at startup: from the stored refresh token.
    /// </summary>
    private static async Task<AuthResult> SignInWithGoogleAsync()
    {
        var result = await Get<GoogleSignIn>().SignInAsync();
        if (!result.Succeeded)
        {
            return result;
        }

        Get<ITokenStore>().Write(result.Tokens!.RefreshToken);
        return await Get<FirebaseAuthSession>().RestoreAsync()
            ? result
            : AuthResult.Failed(AuthFailure.Unknown, "the new session could not be started");
    }

    /// <summary>The buttons are off while an attempt runs, so a second click cannot start another.</summary>
    private async Task AttemptAsync(Func<Task<AuthResult>> attempt)
    {
        StatusBar.IsOpen = false;
        SetEnabled(false);
        AuthResult result;
        try
        {
            result = await attempt();
        }
        finally
        {
            SetEnabled(true);
        }

        // A cancelled Google round trip reports no failure and needs no message.
        if (result.Succeeded || result.Failure == AuthFailure.None)
        {
            return;
        }

        StatusBar.Message = Describe(result);
        StatusBar.IsOpen = true;
    }

    private static string Describe(AuthResult result) => result.Failure switch
    {
        AuthFailure.InvalidCredentials => "That email and password do not match an account.",
        AuthFailure.EmailAlreadyRegistered => "An account with that email already exists. Sign in instead.",
        AuthFailure.WeakPassword => "Choose a longer password: at least 6 characters.",
        AuthFailure.AccountDisabled => "This account has been disabled.",
        AuthFailure.TooManyAttempts => "Too many attempts. Wait a moment, then try again.",
        AuthFailure.Network => "Could not reach the sign-in service. Check your connection.",
        AuthFailure.TimedOut => "The sign-in took too long. Try again.",
        _ => $"Sign-in failed: {result.RawError ?? "unknown error"}",
    };

    private void SetEnabled(bool enabled)
    {
        SignInButton.IsEnabled = enabled;
        SignUpButton.IsEnabled = enabled;
        GoogleButton.IsEnabled = enabled;
        AnonymousButton.IsEnabled = enabled;
    }

    private static T Get<T>() => (T)App.Services.GetService(typeof(T))!;
}
