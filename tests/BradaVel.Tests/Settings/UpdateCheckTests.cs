/*
 * Checks UpdateCheck.IsNewer on pairs of published and running versions, comparing the parts as
 * numbers so that 1.10.0 counts as newer than 1.9.0.
 */
using BradaVel.Presentation.Settings;

namespace BradaVel.Tests.Settings;

public sealed class UpdateCheckTests
{
    [Theory]
    [InlineData("1.10.0", "1.9.0", true)]
    [InlineData("v2.0.0", "1.9.9", true)]
    [InlineData("1.2.3", "1.2.3", false)]
    [InlineData("1.2.2", "1.2.3", false)]
    [InlineData("1.2.3-beta", "1.2.0", false)]
    [InlineData("1.2", "1.0.0", false)]
    public void IsNewerComparesParsedParts(string published, string running, bool newer) =>
        Assert.Equal(newer, UpdateCheck.IsNewer(published, running));
}
