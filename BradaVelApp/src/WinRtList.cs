using System.Collections.Generic;

namespace BradaVel.App;

/// <summary>
/// Copies a WinRT projected collection into a plain list, one index at a time.
/// </summary>
internal static class WinRtList
{
    /// <summary>
    /// Sized to the count seen at entry and read by index. Both overloads copy the same way,
    /// whichever interface the projection exposes.
    /// </summary>
    public static List<T> Snapshot<T>(IReadOnlyList<T> source)
    {
        var copy = new List<T>(source.Count);
        for (var i = 0; i < source.Count; i++)
        {
            copy.Add(source[i]);
        }

        return copy;
    }

    public static List<T> Snapshot<T>(IList<T> source)
    {
        var copy = new List<T>(source.Count);
        for (var i = 0; i < source.Count; i++)
        {
            copy.Add(source[i]);
        }

        return copy;
    }
}
