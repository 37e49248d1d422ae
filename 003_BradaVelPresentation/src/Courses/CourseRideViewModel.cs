using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;
using BradaVel.Presentation.Riding;

namespace BradaVel.Presentation.Courses;

/// <summary>Where a course ride stands.</summary>
public sealed record CourseRideProgress(CourseRidePhase Phase, double DistanceMeters, double GradePercent);

/// <summary>
/// Live ViewModel for riding a course by distance: an optional warm-up, then the course, with
/// virtual speed from power, the rider's weight and the grade under them.
/// </summary>
public sealed class CourseRideViewModel(
    Course course,
    int ftpWatts,
    int weightKg,
    IRideSensors sensors,
    long startEpochMillis,
    Func<Units> units,
    int warmupSeconds = 0,
    Action<double>? sendGrade = null,
    double difficultyFactor = 1.0) : IFinishedRide
{
    public Course Course { get; } = course;
    public CourseRideProgress Progress => throw new NotImplementedException();
    public string Power => throw new NotImplementedException();
    public string Grade => throw new NotImplementedException();
    public string Speed => throw new NotImplementedException();
    public string HeartRate => throw new NotImplementedException();
    public string Time => throw new NotImplementedException();
    public string Distance => throw new NotImplementedException();
    public string Ascent => throw new NotImplementedException();
    public string Cadence => throw new NotImplementedException();
    public string PhaseLine => throw new NotImplementedException();
    public double FractionComplete => throw new NotImplementedException();
    public bool IsFinished => throw new NotImplementedException();
    public bool ShouldAutoSave => throw new NotImplementedException();

    public bool Tick() => throw new NotImplementedException();

    public void SkipWarmup() => throw new NotImplementedException();

    public void Stop() => throw new NotImplementedException();

    public Ride? BuildRide(string? planId = null, string? scheduledWorkoutId = null) => throw new NotImplementedException();

    public FtpTestResult? EstimateFtpTest() => null;
}
