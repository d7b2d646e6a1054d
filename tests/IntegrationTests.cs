/*
 * Checks that the host finds exactly three ad integrations, sorted by name, each with a dotted
 * numeric version and dependencies under Plugins/.
 */
using System.Linq;
using Soomla.Traceback;
using Xunit;

public class IntegrationTests
{
    [Fact]
    public void SoomlaFindsTheThreeAdIntegrations()
    {
        NativeTracebackIntegration[] found = Host.Integrations().OrderBy(i => i.GetIntegrationName()).ToArray();

        Assert.Equal(new[] { "applovin", "supersonic", "unityads" }, found.Select(i => i.GetIntegrationName()));
        // A version needs digits plus at least one dotted part, such as 1.2 or 7.4.0; a bare 7
        // fails.
        Assert.All(found, i => Assert.Matches(@"^\d+(\.\d+)+$", i.GetIntegrationVersion()));
        Assert.Contains("Plugins/Android/SoomlaTraceback/libs/AppLovinTracebackIntegration.jar", found[0].GetDependencies());
        Assert.All(found, i => Assert.All(i.GetDependencies(), d => Assert.StartsWith("Plugins/", d)));
    }
}
