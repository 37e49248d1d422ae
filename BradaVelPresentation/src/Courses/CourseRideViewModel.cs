using System.Globalization;
using BradaVel.Core.Courses;
using BradaVel.Core.Data;
using BradaVel.Core.Formatting;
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
    /// <summary>The bike's share of the moving mass.</summary>
    private const double BikeKg = 8;
    private const double Gravity = 9.81;
    private const double RollingResistance = 0.004;
    /// <summary>Drag area of a rider on the hoods, and sea-level air density.</summary>
    private const double DragArea = 0.32;
    private const double AirDensity = 1.225;

    /// <summary>The pace a simulated rider holds, in fractions of FTP: easy warm-up, endurance on the road.</summary>
    private const double WarmupPace = 0.5;
    private const double CoursePace = 0.7;

    private readonly RecordingSampler sampler = new(startEpochMillis, null, 5);
    private CourseRidePhase phase = warmupSeconds > 0 ? CourseRidePhase.Warmup : CourseRidePhase.Course;
    private int elapsedSeconds;
    private double distanceMeters;
    private double ascentMeters;
    private double speedMetersPerSecond;
    private double? sentGrade;
    private RideSensorSample sample;

    public Course Course { get; } = course;

    public CourseRideProgress Progress => new(phase, distanceMeters, phase == CourseRidePhase.Warmup ? 0 : GradeAt(distanceMeters));

    public string Power => Number(sample.PowerWatts);
    public string Grade => Progress.GradePercent.ToString("0.0", CultureInfo.InvariantCulture) + "%";
    public string Speed => (speedMetersPerSecond * (Imperial ? 2.23694 : 3.6)).ToString("0.0", CultureInfo.InvariantCulture);
    public string HeartRate => Number(sample.HeartRate);
    public string Time => Format.Duration(elapsedSeconds);
    public string Distance => DistanceText(distanceMeters);
    public string Ascent => Imperial
        ? Number((int)Math.Round(ascentMeters * 3.28084)) + " ft"
        : Number((int)Math.Round(ascentMeters)) + " m";
    public string Cadence => Number(sample.Cadence);

    public string PhaseLine => phase switch
    {
        CourseRidePhase.Warmup => $"Warm-up · {Format.Duration(warmupSeconds - elapsedSeconds)} left",
        CourseRidePhase.Course => $"{DistanceText(distanceMeters)} of {DistanceText(Course.LengthMeters)}",
        _ => IsFinished ? "Course complete" : "Ride finished",
    };

    public double FractionComplete => Course.LengthMeters <= 0 ? 0 : Math.Clamp(distanceMeters / Course.LengthMeters, 0, 1);

    /// <summary>True only when the whole course was ridden; stopping early is not finishing.</summary>
    public bool IsFinished => Course.LengthMeters > 0 && distanceMeters >= Course.LengthMeters;

    /// <summary>Kept without asking when any real power was recorded.</summary>
    public bool ShouldAutoSave => sampler.Samples.Any(s => s.PowerWatts > 0);

    private bool Imperial => units() == Units.Imperial;

    /// <summary>
    /// Advances the ride one second: samples the rider, moves them along the course at the speed
    /// their power holds on this grade, and sends the trainer the grade ahead. False once over.
    /// </summary>
    public bool Tick()
    {
        if (phase == CourseRidePhase.Finished) return false;
        elapsedSeconds++;
        var pace = phase == CourseRidePhase.Warmup ? WarmupPace : CoursePace;
        sample = sensors.Sample(elapsedSeconds, (int)Math.Round(ftpWatts * pace));
        sampler.Update(sample.PowerWatts, sample.HeartRate, sample.Cadence);
        // A course has no target power, so none is recorded.
        sampler.SampleUpTo(elapsedSeconds, 0);

        if (phase == CourseRidePhase.Warmup)
        {
            // The warm-up is ridden on the flat and adds nothing to the course.
            speedMetersPerSecond = SpeedFor(sample.PowerWatts, 0);
            if (elapsedSeconds >= warmupSeconds) StartCourse();
            return true;
        }

        speedMetersPerSecond = SpeedFor(sample.PowerWatts, GradeAt(distanceMeters));
        var from = distanceMeters;
        distanceMeters = Math.Min(Course.LengthMeters, distanceMeters + speedMetersPerSecond);
        ascentMeters += ClimbBetween(from, distanceMeters);
        if (IsFinished)
        {
            phase = CourseRidePhase.Finished;
            return false;
        }

        SendGrade();
        return true;
    }

    public void SkipWarmup()
    {
        if (phase == CourseRidePhase.Warmup) StartCourse();
    }

    /// <summary>Ends the ride where it is; <see cref="IsFinished"/> stays false short of the end.</summary>
    public void Stop() => phase = CourseRidePhase.Finished;

    /// <summary>The ride as recorded, tagged as a course with the distance covered on it.</summary>
    public Ride? BuildRide(string? planId = null, string? scheduledWorkoutId = null) =>
        RideFactory.MakeRide(Course.Name, startEpochMillis, ftpWatts, sampler.Samples, planId, scheduledWorkoutId) is { } ride
            ? ride with { ActivityType = ActivityType.Course, DistanceMeters = distanceMeters }
            : null;

    public FtpTestResult? EstimateFtpTest() => null;

    private void StartCourse()
    {
        phase = CourseRidePhase.Course;
        SendGrade();
    }

    /// <summary>
    /// The trainer feels the road scaled by the rider's difficulty setting; only a changed grade
    /// (to a tenth of a percent) is sent, so the trainer is not flooded every second.
    /// </summary>
    private void SendGrade()
    {
        var grade = Math.Round(GradeAt(distanceMeters) * difficultyFactor, 1);
        if (sendGrade is null || grade == sentGrade) return;
        sentGrade = grade;
        sendGrade(grade);
    }

    /// <summary>
    /// Steady speed where the power equals rolling resistance plus gravity on the grade plus air
    /// drag, found by bisection; the force needed rises with speed, so there is one root.
    /// </summary>
    private double SpeedFor(int powerWatts, double gradePercent)
    {
        var angle = Math.Atan(gradePercent / 100);
        var force = (weightKg + BikeKg) * Gravity * (RollingResistance * Math.Cos(angle) + Math.Sin(angle));
        double low = 0, high = 100;
        for (var i = 0; i < 60; i++)
        {
            var speed = (low + high) / 2;
            if (force * speed + 0.5 * AirDensity * DragArea * speed * speed * speed < powerWatts) low = speed;
            else high = speed;
        }
        return low;
    }

    /// <summary>The course segment under a distance: the last point at or before it and the next.</summary>
    private (CoursePoint From, CoursePoint To)? SegmentAt(double distance)
    {
        var points = Course.Points;
        for (var i = 1; i < points.Count; i++)
        {
            if (distance < points[i].DistanceMeters || i == points.Count - 1) return (points[i - 1], points[i]);
        }
        return null;
    }

    private double GradeAt(double distance) => SegmentAt(distance) is (var from, var to) && to.DistanceMeters > from.DistanceMeters
        ? (to.ElevationMeters - from.ElevationMeters) / (to.DistanceMeters - from.DistanceMeters) * 100
        : 0;

    private double ElevationAt(double distance) => SegmentAt(distance) is not (var from, var to)
        ? 0
        : to.DistanceMeters > from.DistanceMeters
            ? from.ElevationMeters + (to.ElevationMeters - from.ElevationMeters) * Math.Clamp((distance - from.DistanceMeters) / (to.DistanceMeters - from.DistanceMeters), 0, 1)
            : from.ElevationMeters;

    /// <summary>The metres climbed between two distances, over every course point passed, so a summit inside one second still counts.</summary>
    private double ClimbBetween(double from, double to)
    {
        var elevations = Course.Points.Where(p => p.DistanceMeters > from && p.DistanceMeters < to).Select(p => p.ElevationMeters)
            .Prepend(ElevationAt(from)).Append(ElevationAt(to)).ToList();
        return elevations.Zip(elevations.Skip(1), (a, b) => Math.Max(0, b - a)).Sum();
    }

    private string DistanceText(double meters) => Imperial
        ? (meters / 1609.344).ToString("0.00", CultureInfo.InvariantCulture) + " mi"
        : (meters / 1000).ToString("0.00", CultureInfo.InvariantCulture) + " km";

    private static string Number(int value) => value.ToString(CultureInfo.InvariantCulture);
}
