/*
 * Pins the shared library's pure rules that the app depends on: distance and time formatting, unit
 * labels, bearings and distances, server and app version ordering, password checks, ETA messages
 * and language lookup. Each test calls the library directly, with no phone or server. The language
 * tests change process-wide state and restore it in finally.
 */
using System.Globalization;
using Ralriren.Apps.Shared;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Services.BPInfo.Models;
using Ralriren.Apps.Shared.Utilities;
using Xunit;

namespace Chipmunk.Tests;

// Rules of the shared library that the app's jobs rest on. SettingWrapper needs the phone's
// Preferences and is covered by the job tests.

public class UnitFormattingRules
{
    [Fact]
    public void MetricDistancesRoundCoarserAsTheyGrowAndTurnIntoKilometres()
    {
        var metric = new TurnsDisplayUnits(TurnsDistanceUnit.Metric);

        // Small distances round to finer steps than large ones: 47 m becomes 50 and 640 m becomes
        // 600.
        Assert.Equal("50m", metric.FormatDistance(47, true));
        Assert.Equal("600m", metric.FormatDistance(640, true));
        // 950 m is lifted to a whole kilometre, in the singular.
        Assert.Equal("1km", metric.FormatDistance(950, true));
        // Above a kilometre one decimal is kept, using the current culture's decimal separator,
        // which is why the expected text uses 1.2.ToString().
        Assert.Equal(1.2.ToString() + "km", metric.FormatDistance(1234, true));
    }

    [Fact]
    public void ImperialDistancesAreShownInFeetThenMiles()
    {
        var imperial = new TurnsDisplayUnits(TurnsDistanceUnit.Imperial);

        // 100 m is 328 ft, rounded to 50 ft steps.
        Assert.Equal("350ft", imperial.FormatDistance(100, true));
        // Passing false leaves off the unit suffix.
        Assert.Equal("350", imperial.FormatDistance(100, false));
        // Anything between 1000 ft and a mile is shown as one mile.
        Assert.Equal("1mi", imperial.FormatDistance(1000, true));
        // 2000 m is about 1.24 mi, shown with one decimal.
        Assert.Equal(1.2.ToString() + "mi", imperial.FormatDistance(2000, true));
    }

    [Fact]
    public void RoundAndFormatGivesTheRoundedDistanceOrFailsOnZero()
    {
        var metric = new TurnsDisplayUnits(TurnsDistanceUnit.Metric);

        // On success, rounded holds the rounded value in metres, so 1234 becomes 1200.
        Assert.True(metric.RoundAndFormatDistance(1234, out var rounded, out var text));
        Assert.Equal(1200, rounded.Meters, 6);
        Assert.Equal(1.2.ToString() + "km", text);

        // Zero fails, giving null text and -1 metres as the failure value.
        Assert.False(metric.RoundAndFormatDistance(0, out rounded, out text));
        Assert.Null(text);
        Assert.Equal(-1, rounded.Meters);
    }

    [Fact]
    public void TimesAreConvertedToTheUnitAndRoundedToTheDecimals()
    {
        // 150 s is 2.5 minutes at one decimal, 7200 s is 2 hours, and 42.4 s rounds to 42.
        Assert.Equal(2.5.ToString("F1"), new TurnsDisplayUnits(TurnsDistanceUnit.Metric, TimeUnit.Minutes, 1).FormatTime(150));
        Assert.Equal("2", new TurnsDisplayUnits(TurnsDistanceUnit.Metric, TimeUnit.Hours, 0).FormatTime(7200));
        Assert.Equal("42", new TurnsDisplayUnits(TurnsDistanceUnit.Metric, TimeUnit.Seconds, 0).FormatTime(42.4));
    }

    [Fact]
    public void DropdownLabelsMapBackToUnitsAndUnknownLabelsToMetric()
    {
        // Labels map back to their units, and any label that isn't recognised becomes Metric.
        Assert.Equal(TurnsDistanceUnit.Imperial, UnitUtil.FromTranslation(UnitUtil.ToTranslation(TurnsDistanceUnit.Imperial)));
        Assert.Equal(TurnsDistanceUnit.Metric, UnitUtil.FromTranslation(UnitUtil.ToTranslation(TurnsDistanceUnit.Metric)));
        Assert.Equal(TurnsDistanceUnit.Metric, UnitUtil.FromTranslation("furlongs"));
    }
}

public class DistanceRules
{
    [Theory]
    [InlineData(0, 1, 90)]
    [InlineData(0, -1, 270)]
    public void BearingsAreCompassDegreesFromNorth(double destLat, double destLong, double bearing)
    {
        // From the origin, a point to the east gives 90 and one to the west gives 270, so results
        // run from 0 to 360 rather than -180 to 180.
        Assert.Equal(bearing, DistanceUtil.CalcBearing(0, 0, destLat, destLong), 6);
    }

    [Fact]
    public void BearingOfAnOutOfRangePointIsMinusOne()
    {
        // Latitude 91 is outside -90 to 90 and yields -1. The LatLong overload gives the same
        // result as the numeric one.
        Assert.Equal(-1.0, DistanceUtil.CalcBearing(91, 0, 0, 0));
        Assert.Equal(90, DistanceUtil.CalcBearing(new LatLong(0, 0), new LatLong(0, 1)), 6);
    }

    [Fact]
    public void OneDegreeOfLatitudeIsAbout111Kilometres()
    {
        // One degree of latitude is 111189.577 m, which equals π/180 of a 6371 km radius. The same
        // point twice gives 0.
        Assert.Equal(111189.57696, DistanceUtil.DistanceMeters(0, 0, 1, 0), 2);
        Assert.Equal(0, DistanceUtil.DistanceMeters(43.5, -79.7, 43.5, -79.7));
        // The radius boundary for that one-degree gap lies between 111000 and 111190 m.
        Assert.True(DistanceUtil.WithinRadius(new LatLong(0, 0), new LatLong(1, 0), 111190));
        Assert.False(DistanceUtil.WithinRadius(new LatLong(0, 0), new LatLong(1, 0), 111000));
    }
}

public class VersionRules
{
    [Fact]
    public void ServerVersionsCompareByNumbersOnly()
    {
        Assert.True(new ServiceInformation(11, 11, 0, 184) < new ServiceInformation(11, 11, 1, 0));
        Assert.False(new ServiceInformation(11, 11, 0, 184) > new ServiceInformation(11, 11, 1, 0));
        Assert.True(new ServiceInformation(12, 0, 0, 0) > new ServiceInformation(11, 99, 99, 99));
        // The trailing name takes no part in equality.
        Assert.True(new ServiceInformation(3, 7, 0, 0, "a") == new ServiceInformation(3, 7, 0, 0, "b"));
        Assert.True(new ServiceInformation(3, 7, 0, 1) >= new ServiceInformation(3, 7, 0, 0));
    }

    [Fact]
    public void ServerVersionNumberIsTheOneTheAddStudentCheckUses()
    {
        // AddStudentPageViewModel trusts the server's add-student result from 111100184 on.
        Assert.Equal(111100184, (int)new ServiceInformation(11, 11, 0, 184));
        // A lower version converts to a smaller integer, so the integer keeps the same ordering.
        Assert.True((int)new ServiceInformation(11, 10, 99, 999) < 111100184);
    }

    [Fact]
    public void FeatureLevelsAreBandsThatDependOnTheService()
    {
        // Feature bands depend on the service name. For this name 3.6.2 falls in the 12.2.1 band
        // and 3.6.1 in 12.2, while for the other name the version is read as it stands.
        var info = new ServiceInformation(3, 6, 2, 0, "BusPlanner Info");
        Assert.True(info.Is12_2_1);
        Assert.False(info.Is12_2);
        Assert.False(info.IsAtLeast12_3);
        Assert.True(new ServiceInformation(3, 6, 1, 0, "BusPlanner Info").Is12_2);

        var tracker = new ServiceInformation(12, 3, 0, 0, "BPTracker");
        Assert.True(tracker.IsAtLeast12_3);
        Assert.False(new ServiceInformation(3, 7, 0, 0, "BPTracker").IsAtLeast12_0);
    }

    [Fact]
    public void AppVersionsCompareMajorThenMinorThenBuild()
    {
        Assert.True(new AppVersion(1, 2, 3) < new AppVersion(1, 3, 0));
        Assert.False(new AppVersion(2, 0, 0) < new AppVersion(1, 9, 9));
        Assert.True(new AppVersion(1, 2, 3) > new AppVersion(1, 2, 2));
        // The error version is flagged, but a real 0.0.0 is not.
        Assert.True(AppVersion.ErrorAppVersion.IsError);
        Assert.False(new AppVersion(0, 0, 0).IsError);
    }
}

public class PasswordRules
{
    [Fact]
    public void FirstBrokenRuleIsReported()
    {
        // Checks run in order: empty, length, uppercase, digit. Only the first failure is
        // returned, and an empty string means every rule passed.
        var rules = new PasswordRequirements(8, true, false, true, false);

        Assert.Equal(Translations.PasswordEmpty, rules.PasswordMeetsRequirements(""));
        // The [min] placeholder in the length message is replaced by the minimum.
        Assert.Equal(Translations.PasswordsMustBeXCharacters.Replace("[min]", "8"), rules.PasswordMeetsRequirements("Ab1"));
        Assert.Equal(Translations.PasswordsMustHaveUppercase, rules.PasswordMeetsRequirements("abcdefg1"));
        Assert.Equal(Translations.PasswordsMustHaveDigit, rules.PasswordMeetsRequirements("Abcdefgh"));
        Assert.Equal("", rules.PasswordMeetsRequirements("Abcdefg1"));
    }

    [Fact]
    public void AnythingButALetterOrDigitIsASymbol()
    {
        var rules = new PasswordRequirements(0, false, false, false, true);

        Assert.Equal(Translations.PasswordsMustHaveSpecial, rules.PasswordMeetsRequirements("abcdef"));
        // A space counts as a symbol.
        Assert.Equal("", rules.PasswordMeetsRequirements("abc def"));
        // Default requirements accept a single letter.
        Assert.Equal("", new PasswordRequirements().PasswordMeetsRequirements("a"));
    }

    [Fact]
    public void DescriptionListsEachActiveRuleUnderATitle()
    {
        // Each active rule becomes a ' - ' line after the title, joined by the separator. No
        // active rules gives an empty string.
        string description = new PasswordRequirements(8, true, false, false, true).GenerateRequirementDescription("\n");

        Assert.Equal(Translations.PasswordsMust + "\n - " + string.Format(Translations.BeMinLetters, 8)
            + "\n - " + Translations.HaveUpper + "\n - " + Translations.HaveSymbol, description);
        Assert.Equal("", new PasswordRequirements().GenerateRequirementDescription());
    }
}

public class ETAMessageRules
{
    /// <summary>
    /// The stop and the bus share a longitude, so only the latitude sets the distance between them.
    /// </summary>
    private static StudentETA2 EtaWithBus(double busLatitude) => new StudentETA2
    {
        UnavailableReason = ETAUnavailableReason.Unknown,
        ETAAvailable = true,
        ETATime = 600,
        StopLatitude = 43.5757,
        StopLongitude = -79.722,
        BusLatitude = busLatitude,
        BusLongitude = -79.722
    };

    [Fact]
    public void AnETAIsShownOnlyWhileTheBusIsInsideTheRadius()
    {
        // The bus is about 480 m from the stop.
        ETAMessage inside = EtaWithBus(43.58).DetermineETAMessage(1000);
        Assert.False(inside.IsError);
        // 600 s is shown as 10 minutes, followed by more text in parentheses.
        Assert.StartsWith(Translations.ETA + " 10 " + Translations.Minutes + " (", inside.Message);

        // The same bus checked against a 300 m radius gives an error instead of an ETA.
        ETAMessage outside = EtaWithBus(43.58).DetermineETAMessage(300);
        Assert.True(outside.IsError);
        Assert.Equal(Translations.BusIsTooFarAwayForETA, outside.Message);
    }

    [Fact]
    public void StopsWithoutAnETASayWhy()
    {
        var serviced = EtaWithBus(43.5757);
        // DefinitelyServiced wins over an available ETA.
        serviced.DefinitelyServiced = true;
        Assert.StartsWith(Translations.StopAlreadyServiced, serviced.DetermineETAMessage(1000).Message);

        var start = new DateTime(2024, 9, 9, 7, 45, 0);
        var notStarted = new StudentETA2 { UnavailableReason = ETAUnavailableReason.OneHourUntilRunStart, PlannedRunStartTime = start };
        // The planned start is formatted as h:mm tt.
        Assert.Equal(Translations.BusRouteStartsAt + " " + start.ToString("h:mm tt"), notStarted.DetermineETAMessage(1000).Message);

        var silent = new StudentETA2 { UnavailableReason = ETAUnavailableReason.BusNotReporting };
        Assert.True(silent.DetermineETAMessage(1000).IsError);
        Assert.Equal(Translations.ETAUnavailableBusNotReporting, silent.DetermineETAMessage(1000).Message);
    }
}

public class LanguageRules
{
    [Fact]
    public void ChosenLanguagePicksTheTextAndFallsBackToEnglish()
    {
        // Translator.Language is static, so it is restored in finally to keep other tests
        // unaffected.
        Language before = Translator.Language;
        try
        {
            Translator.SetLanguageId("fr-CA");
            Assert.Equal(Language.French, Translator.Language);
            Assert.Equal("À propos", Translations.About);
            Assert.Equal("Bonjour", Translator.Lookup("Hello", "Bonjour"));
            // An empty French text falls back to the English one.
            Assert.Equal("Hello", Translator.Lookup("Hello", ""));

            Translator.SetLanguageId("es");
            Assert.Equal("Información", Translations.About);
            // No Spanish text: the English one is shown.
            Assert.Equal("Approaching Stop", Translations.ApproachingStop);
            // Under Spanish, a lookup given only French text returns the English one.
            Assert.Equal("Hello", Translator.Lookup("Hello", "Bonjour"));

            Translator.SetLanguageId("de");
            // An unsupported language id falls back to English.
            Assert.Equal(Language.English, Translator.Language);
            Assert.Equal("About", Translations.About);
            Assert.Contains("(A-Z)", Translations.HaveUpper);
            Assert.Equal("Have a symbol", Translations.HaveSymbol);
        }
        finally
        {
            Translator.Language = before;
        }
    }

    [Fact]
    public void DefaultLanguageFollowsTheDevice()
    {
        // The UI culture is thread state, so it is restored afterwards.
        CultureInfo before = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-CA");
            // Only the language part of the culture counts, and unsupported languages give en.
            Assert.Equal("fr", Translator.GetDefaultLanguageId());
            CultureInfo.CurrentUICulture = new CultureInfo("es-MX");
            Assert.Equal("es", Translator.GetDefaultLanguageId());
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Equal("en", Translator.GetDefaultLanguageId());
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }

    [Fact]
    public void EveryTextReadIsCollectedInAllThreeLanguages()
    {
        // Reading a text registers it in Translator.Dictionary, which is what the next check
        // relies on.
        _ = Translations.About;

        Assert.True(Translator.Dictionary.ContainsKey("About"));
        var (english, french, spanish) = Translations.FullList();
        Assert.Equal("About", english["About"]);
        Assert.Equal("À propos", french["About"]);
        Assert.Equal("Información", spanish["About"]);
        // Each CSV row lists the key, then the English, French and Spanish texts, each quoted.
        Assert.Contains("\"About\",\"About\",\"À propos\",\"Información\"", Translations.ToCSVString());
    }
}
