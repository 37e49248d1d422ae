using System.Security.Cryptography;

namespace BradaVel.Backend.Firestore;

/// <summary>Document ids minted on the client, in Firestore's own shape: 20 letters and digits.</summary>
public static class FirestoreId
{
    private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    public static string New() => RandomNumberGenerator.GetString(Alphabet, 20);
}
