/*
 * Loads courses as a nullable list paired with a CourseLoadOutcome that classifies the result.
 */
using BradaVel.Core.Courses;

namespace BradaVel.Presentation.Courses;

public interface ICourseDataSource
{
    Task<(IReadOnlyList<Course>? Courses, CourseLoadOutcome Outcome)> LoadAsync(
        CancellationToken cancellation = default);
}
