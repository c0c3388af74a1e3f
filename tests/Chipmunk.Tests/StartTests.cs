using Xunit;

namespace Chipmunk.Tests;

public class StartTests
{
    [Fact]
    public async Task FirstStartLeadsThroughWelcomeAndTermsToTheCodeEntryOnlyOnce()
    {
        await using var on = await OnPhone.Start();
        Assert.Contains("ALLOW", on.Screen);
        on.Do("1");
        Assert.Contains("WelcomePage", on.Screen);
        on.Tap("Next");
        Assert.Contains("TermsOfUsePage", on.Screen);
        on.Tap("I Agree");
        Assert.Contains("QuickCodePage", on.Screen);

        on.Boot();
        Assert.DoesNotContain("WelcomePage", on.Screen);
        Assert.Contains("QuickCodePage", on.Screen);
    }
}
