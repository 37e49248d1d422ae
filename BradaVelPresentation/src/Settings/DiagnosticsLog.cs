using System.Text;

namespace BradaVel.Presentation.Settings;

// A small local log for failures that are otherwise invisible. Keep this dependency-free and
// robust, because it must work precisely when other things are broken.
public sealed class DiagnosticsLog
{
    // Bounded so a long-running install can't grow it without limit; see Trim().
    public const int MaxBytes = 512 * 1024;

    private readonly string? directory;
    private readonly Func<DateTimeOffset> clock;

    // directory and now are seams for tests; the defaults are the real application-data dir (the
    // same one JsonKeyValueStore / JsonSettingsStore already use) and DateTimeOffset.Now.
    public DiagnosticsLog(string? overrideDirectory = null, Func<DateTimeOffset>? now = null)
    {
        clock = now ?? (() => DateTimeOffset.Now);
        directory = overrideDirectory ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BradaVel");
    }

    /// <summary>
    /// directory is always set by the constructor, so the null-forgiving operator only quiets the
    /// nullable annotation on the field.
    /// </summary>
    public string FilePath => Path.Combine(directory!, "diagnostics.log");

    public bool Exists => File.Exists(FilePath);

    // Records a short note when there is no exception object to pass.
    public void Write(string stage, string note) => Write(stage, new DiagnosticsNote(note));

    /// <summary>
    /// A null exception is allowed and logs the placeholder text instead of a stack trace.
    /// </summary>
    public void Write(string stage, Exception? exception)
    {
        // The log's own filesystem work sits inside the try too, so an
        // UnauthorizedAccessException here must not escape and take the app down.
        try
        {
            Directory.CreateDirectory(directory!);

            // Timestamp uses the round-trip "O" format; each entry begins with "=== " on its own
            // line, which Trim relies on to find entry boundaries.
            var entry = new StringBuilder()
                .AppendLine($"=== {clock():O}  {stage} ===")
                .AppendLine($"OS: {Environment.OSVersion}  64-bit: {Environment.Is64BitOperatingSystem}")
                .AppendLine(exception?.ToString() ?? "(no exception object)");

            // A short summary line per inner exception, after the full text above.
            var inner = exception?.InnerException;
            // Depth counts from 1, so an exception wrapping two others yields "inner 1" and "inner
            // 2".
            var depth = 1;
            while (inner is not null)
            {
                entry.AppendLine($"--- inner {depth}: {inner.GetType().FullName}: {inner.Message}");
                inner = inner.InnerException;
                depth++;
            }

            // The trailing blank line separates entries; Trim runs after the append, so the file
            // can briefly exceed MaxBytes by one entry.
            File.AppendAllText(FilePath, entry.AppendLine().ToString());
            Trim();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Diagnostics must never become the failure it was meant to report.
        }
    }

    /// <summary>
    /// Returns empty both when the file is absent and when it can't be read, so callers can't tell
    /// the two apart.
    /// </summary>
    public string Read()
    {
        try { return Exists ? File.ReadAllText(FilePath) : string.Empty; }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { return string.Empty; }
    }

    public void Clear()
    {
        try { if (Exists) File.Delete(FilePath); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { }
    }

    // Called after every Write. When over MaxBytes, keeps only the most recent half and
    // re-aligns to an entry boundary.
    private void Trim()
    {
        try
        {
            // Length is in bytes while the cut below works on characters, so the kept half is only
            // roughly half the bytes for non-ASCII text.
            var info = new FileInfo(FilePath);
            if (!info.Exists || info.Length <= MaxBytes)
                return;

            var content = File.ReadAllText(FilePath);
            var mid = content.Length / 2;
            // Searches forward from the midpoint for the next entry header; e.g. 600 KB of content
            // cuts near 300 KB and keeps from the following "=== " line.
            var next = content.IndexOf("\n=== ", mid, StringComparison.Ordinal);
            // next + 1 skips the newline so the file starts on "===". With no later header the cut
            // falls mid-entry at the midpoint.
            File.WriteAllText(FilePath, next >= 0 ? content[(next + 1)..] : content[mid..]);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}

// A small plain-text note handed to Write(stage, exception) when a caller has words but no
// thrown exception to pass; it renders as its message alone.
internal sealed class DiagnosticsNote(string note) : Exception(note)
{
    /// <summary>
    /// Overridden so a note logs as its text only, without the "DiagnosticsNote:" type prefix
    /// Exception.ToString adds.
    /// </summary>
    public override string ToString() => Message;
}
