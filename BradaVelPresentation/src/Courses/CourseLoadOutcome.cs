/*
 * Lists four course load outcomes, separating a cache hit from a fresh load.
 */
namespace BradaVel.Presentation.Courses;

public enum CourseLoadOutcome { Ok, OkFromCache, Offline, Error }
