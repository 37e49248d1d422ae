/*
 * Builds a Ride from a finished session, optionally tagged with plan and scheduled ids. It also
 * flags auto-save and estimates an FTP test result.
 */
using BradaVel.Core.Data;
using BradaVel.Core.Workouts;

namespace BradaVel.Presentation.Riding;

public interface IFinishedRide
{
    Ride? BuildRide(string? planId = null, string? scheduledWorkoutId = null);

    bool ShouldAutoSave { get; }

    FtpTestResult? EstimateFtpTest();
}
