namespace BradaVel.Core.Courses;

/// <summary>One point of a course: distance along it, elevation, and where it is when known.</summary>
public sealed record CoursePoint(double DistanceMeters, double ElevationMeters, double? Latitude = null, double? Longitude = null);

/// <summary>A route ridden by distance, with its elevation profile.</summary>
public sealed record Course
{
    public string Id { get; init; } = string.Empty;
    public string Name { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public IReadOnlyList<CoursePoint> Points { get; init; } = [];
    public double LengthMeters => Points.Count == 0 ? 0 : Points[^1].DistanceMeters;
}

/// <summary>How the course ride stands: warming up, on the course, or through it.</summary>
public enum CourseRidePhase
{
    Warmup,
    Course,
    Finished,
}

public static class CourseWire
{
    public static IReadOnlyDictionary<string, object?> ToFields(Course course, long createdAtMillis) => throw new NotImplementedException();

    public static Course? FromFields(string id, IReadOnlyDictionary<string, object?> fields) => throw new NotImplementedException();
}

/// <summary>One course of the <c>bundledCourses</c> collection, its days merged under its id.</summary>
public sealed record BundledCourseDoc(Course Course, int SortOrder);

/// <summary>The bundled courses, read through the fetch the app hands in.</summary>
public sealed class BundledCourseCatalog(Func<CancellationToken, Task<IReadOnlyList<BundledCourseDoc>>> fetch)
{
    public static BundledCourseDoc? ParseDocument(string id, IReadOnlyDictionary<string, object?> fields) => throw new NotImplementedException();

    /// <summary>Lets the fetch's failure through, so the caller can tell offline from empty.</summary>
    public Task<IReadOnlyList<Course>> CoursesAsync(CancellationToken cancellation = default) => throw new NotImplementedException();
}

/// <summary>The elevation profile the chart draws.</summary>
public sealed record CoursePreview(IReadOnlyList<CoursePoint> Points, double LengthMeters, double MinElevationMeters, double MaxElevationMeters);

public static class CoursePreviewFactory
{
    public static CoursePreview Preview(Course course) => throw new NotImplementedException();
}

public static class CourseRoute
{
    /// <summary>The route sketch as (latitude, longitude); empty for a course without coordinates.</summary>
    public static IReadOnlyList<(double Latitude, double Longitude)> Coordinates(Course course) => throw new NotImplementedException();
}
