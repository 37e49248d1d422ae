namespace BradaVel.App.Services;

using System.IO;
using System.Security.Cryptography;
using System.Text;
using BradaVel.Backend.Auth;

/// <summary>
/// Keeps the refresh token across launches in %LOCALAPPDATA%\BradaVel, encrypted with DPAPI for
/// the current Windows user, so another account on the machine (or a copied file) cannot use it.
/// </summary>
public sealed class DpapiTokenStore : ITokenStore
{
    private readonly string path = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BradaVel", "session.bin");

    /// <summary>
    /// A missing file is no session; a file that no longer decrypts (another user's, or damaged) is
    /// treated the same, so the rider signs in again rather than the launch failing.
    /// </summary>
    public string? Read()
    {
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            return Encoding.UTF8.GetString(
                ProtectedData.Unprotect(File.ReadAllBytes(path), null, DataProtectionScope.CurrentUser));
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    public void Write(string? refreshToken)
    {
        if (refreshToken is null)
        {
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path,
            ProtectedData.Protect(Encoding.UTF8.GetBytes(refreshToken), null, DataProtectionScope.CurrentUser));
    }

    public void Clear()
    {
        // Deleting under a folder that was never created throws, so a store that never held a
        // token is left alone.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
