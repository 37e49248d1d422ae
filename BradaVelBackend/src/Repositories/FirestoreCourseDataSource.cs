namespace BradaVel.Backend.Repositories;

using BradaVel.Backend.Firestore;
using BradaVel.Core.Courses;
using BradaVel.Presentation.Courses;

/// <summary>The Courses page over the bundled catalogue and the athlete's cloud overlay, the
/// athlete's own courses first. A failed catalogue read is the page's Offline or Error state;
/// a failed overlay read leaves the catalogue alone.</summary>
public sealed class FirestoreCourseDataSource : ICourseDataSource
{
    private readonly BundledCourseCatalog catalog;
    private readonly UserCourseRepository? mine;

    public FirestoreCourseDataSource(BundledCourseCatalog catalog, UserCourseRepository? mine = null)
    {
        this.catalog = catalog;
        this.mine = mine;
    }

    /// <inheritdoc />
    public async Task<(IReadOnlyList<Course>? Courses, CourseLoadOutcome Outcome)> LoadAsync(CancellationToken cancellation = default)
    {
        // A catalogue failure can only arrive as FirestoreUnavailableException; other exceptions
        // reach the caller.
        IReadOnlyList<Course> bundled;
        try
        {
            bundled = await this.catalog.CoursesAsync(cancellation);
        }
        catch (FirestoreUnavailableException ex)
        {
            // No course list is returned on failure; the page shows only the Offline or Error
            // state.
            return (null, ex.Outcome == FirestoreOutcome.Offline ? CourseLoadOutcome.Offline : CourseLoadOutcome.Error);
        }

        if (this.mine is null)
        {
            return (bundled, CourseLoadOutcome.Ok);
        }

        // A failed overlay read is not an error: the bundled courses load alone and report Ok,
        // not OkFromCache.
        var overlay = await this.mine.LoadAllAsync(cancellation);
        var courses = overlay.Succeeded
            ? [.. overlay.Value!.Value, .. bundled]
            : bundled;
        // OkFromCache only when the overlay came from cache; the bundled catalogue has no
        // freshness of its own.
        return (courses, overlay.Succeeded && overlay.Value!.Freshness == Freshness.Cached ? CourseLoadOutcome.OkFromCache : CourseLoadOutcome.Ok);
    }
}
