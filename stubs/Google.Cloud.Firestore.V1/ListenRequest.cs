// Stands in for the Google.Cloud.Firestore.V1 request messages of the listen stream (ListenRequest,
// Target, Target.Types.QueryTarget, StructuredQuery; package not served here), with only the fields
// FirestoreListener sets. They serialize to the messages' proto3 JSON.
namespace Google.Cloud.Firestore.V1;

public sealed class ListenRequest
{
    public string Database { get; set; } = string.Empty;

    public Target? AddTarget { get; set; }
}

public sealed class Target
{
    public int TargetId { get; set; }

    public Types.QueryTarget? Query { get; set; }

    /// <summary>Nested message types, where protobuf's generated code puts them.</summary>
    public static class Types
    {
        public sealed class QueryTarget
        {
            public string Parent { get; set; } = string.Empty;

            public StructuredQuery? StructuredQuery { get; set; }
        }
    }
}

public sealed class StructuredQuery
{
    /// <summary>Get-only and filled by a collection initializer, like protobuf's repeated fields.</summary>
    public List<Types.CollectionSelector> From { get; } = [];

    public static class Types
    {
        public sealed class CollectionSelector
        {
            public string CollectionId { get; set; } = string.Empty;
        }
    }
}
