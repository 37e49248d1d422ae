/*
 * Exposes one read-write string, Dismissed, which is declared non-nullable.
 */
namespace BradaVel.Presentation.Settings;

public interface IDismissedUpdateStore
{
    string Dismissed { get; set; }
}
