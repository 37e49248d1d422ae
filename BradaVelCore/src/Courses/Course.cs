using BradaVel.Core.Data;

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

/// <summary>
/// A course's Firestore fields (<c>name, description, createdAtMillis,
/// points[{distanceMeters, elevationMeters, latitude?, longitude?}]</c>), shared by the rider's own
/// courses and the bundled catalog.
/// </summary>
public static class CourseWire
{
    public static IReadOnlyDictionary<string, object?> ToFields(Course course, long createdAtMillis) => new Dictionary<string, object?>
    {
        ["name"] = course.Name,
        ["description"] = course.Description,
        ["createdAtMillis"] = createdAtMillis,
        ["points"] = course.Points.Select(p =>
        {
            var point = new Dictionary<string, object?> { ["distanceMeters"] = p.DistanceMeters, ["elevationMeters"] = p.ElevationMeters };
            if (p.Latitude is { } latitude && p.Longitude is { } longitude)
            {
                point["latitude"] = latitude;
                point["longitude"] = longitude;
            }
            return (object?)point;
        }).ToList(),
    };

    /// <summary>
    /// Null without a name or with fewer than two points (nothing to ride); one malformed point
    /// rejects the course rather than riding a different road.
    /// </summary>
    public static Course? FromFields(string id, IReadOnlyDictionary<string, object?> fields)
    {
        if (FirestoreValue.String(FirestoreValue.Get(fields, "name")) is not { } name
            || FirestoreValue.Get(fields, "points") is not List<object?> values || values.Count < 2)
        {
            return null;
        }

        var points = new List<CoursePoint>(values.Count);
        foreach (var value in values)
        {
            if (value is not IReadOnlyDictionary<string, object?> point
                || FirestoreValue.Double(FirestoreValue.Get(point, "distanceMeters")) is not { } distance
                || FirestoreValue.Double(FirestoreValue.Get(point, "elevationMeters")) is not { } elevation)
            {
                return null;
            }

            points.Add(new CoursePoint(distance, elevation,
                FirestoreValue.Double(FirestoreValue.Get(point, "latitude")),
                FirestoreValue.Double(FirestoreValue.Get(point, "longitude"))));
        }

        return new Course
        {
            Id = id,
            Name = name,
            Description = FirestoreValue.String(FirestoreValue.Get(fields, "description")) ?? string.Empty,
            Points = points,
        };
    }
}

/// <summary>One course of the <c>bundledCourses</c> collection, its days merged under its id.</summary>
public sealed record BundledCourseDoc(Course Course, int SortOrder);

/// <summary>The bundled courses, read through the fetch the app hands in.</summary>
public sealed class BundledCourseCatalog(Func<CancellationToken, Task<IReadOnlyList<BundledCourseDoc>>> fetch)
{
    /// <summary>The course fields of <see cref="CourseWire"/> plus <c>sortOrder</c> (missing sorts last).</summary>
    public static BundledCourseDoc? ParseDocument(string id, IReadOnlyDictionary<string, object?> fields) =>
        CourseWire.FromFields(id, fields) is { } course
            ? new BundledCourseDoc(course, FirestoreValue.Int(FirestoreValue.Get(fields, "sortOrder")) ?? int.MaxValue)
            : null;

    /// <summary>Lets the fetch's failure through, so the caller can tell offline from empty.</summary>
    public async Task<IReadOnlyList<Course>> CoursesAsync(CancellationToken cancellation = default) =>
        [.. (await fetch(cancellation)).OrderBy(d => d.SortOrder).Select(d => d.Course)];
}

/// <summary>The elevation profile the chart draws.</summary>
public sealed record CoursePreview(IReadOnlyList<CoursePoint> Points, double LengthMeters, double MinElevationMeters, double MaxElevationMeters);

public static class CoursePreviewFactory
{
    public static CoursePreview Preview(Course course) => new(
        course.Points,
        course.LengthMeters,
        course.Points.Count == 0 ? 0 : course.Points.Min(p => p.ElevationMeters),
        course.Points.Count == 0 ? 0 : course.Points.Max(p => p.ElevationMeters));
}

public static class CourseRoute
{
    /// <summary>The route sketch as (latitude, longitude); empty for a course without coordinates.</summary>
    public static IReadOnlyList<(double Latitude, double Longitude)> Coordinates(Course course) =>
        [.. course.Points.Where(p => p.Latitude is not null && p.Longitude is not null).Select(p => (p.Latitude!.Value, p.Longitude!.Value))];
}
