using BradaVel.Core.Courses;

namespace BradaVel.App.Views;

/// <summary>
/// Hand-off from the course picker to the ride page. Carries the selected course
/// and the WarmupSeconds to ride before it.
/// </summary>
public sealed record CourseRideRequest(Course Course, int WarmupSeconds);
