// Stands in for the Google.Cloud.Firestore.V1 response messages of the listen stream (ListenResponse,
// TargetChange, DocumentChange, DocumentDelete, DocumentRemove, Document; package not served here),
// with only the fields FirestoreListener reads, deserialized from their proto3 JSON.
using System.Text.Json.Serialization;

// Like protobuf's generated code, a message field that is not set reads as null without the
// reader having to say so; ResponseTypeCase tells which one is set.
#nullable disable

namespace Google.Cloud.Firestore.V1;

public sealed class ListenResponse
{
    public enum ResponseTypeOneofCase
    {
        None = 0,
        TargetChange = 2,
        DocumentChange = 3,
        DocumentDelete = 4,
        DocumentRemove = 6,
    }

    public TargetChange TargetChange { get; set; }

    public DocumentChange DocumentChange { get; set; }

    public DocumentDelete DocumentDelete { get; set; }

    public DocumentRemove DocumentRemove { get; set; }

    /// <summary>Which member of the response_type oneof the message carries.</summary>
    public ResponseTypeOneofCase ResponseTypeCase =>
        TargetChange is not null ? ResponseTypeOneofCase.TargetChange
        : DocumentChange is not null ? ResponseTypeOneofCase.DocumentChange
        : DocumentDelete is not null ? ResponseTypeOneofCase.DocumentDelete
        : DocumentRemove is not null ? ResponseTypeOneofCase.DocumentRemove
        : ResponseTypeOneofCase.None;
}

public sealed class TargetChange
{
    public Types.TargetChangeType TargetChangeType { get; set; }

    public static class Types
    {
        /// <summary>Wire names as in proto3 JSON; NO_CHANGE is the proto3 default.</summary>
        [JsonConverter(typeof(JsonStringEnumConverter<TargetChangeType>))]
        public enum TargetChangeType
        {
            [JsonStringEnumMemberName("NO_CHANGE")]
            NoChange = 0,
            [JsonStringEnumMemberName("CURRENT")]
            Current = 3,
        }
    }
}

public sealed class DocumentChange
{
    public Document Document { get; set; }
}

/// <summary>Only the name: which document changed is all the listener needs.</summary>
public sealed class Document
{
    public string Name { get; set; } = string.Empty;
}

public sealed class DocumentDelete
{
    public string Document { get; set; } = string.Empty;
}

public sealed class DocumentRemove
{
    public string Document { get; set; } = string.Empty;
}
