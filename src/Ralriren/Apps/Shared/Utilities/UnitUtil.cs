/*
 * Chooses, converts and formats distances and times for display in metric or imperial units.
 * UnitUtil maps between the distance-unit enum, the device region and the localized Metric and
 * Imperial labels. TurnsDisplayUnits holds a chosen distance unit, time unit and decimal count.
 * Callers first convert metres into that unit with FromMetresToUnit, which leaves metres as metres
 * and turns imperial into feet. SmartRoundDistance and PrintDistance then round by magnitude band
 * and switch to kilometres or miles above a threshold. The Format methods chain these steps and
 * return null if anything throws.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Microsoft.Maui.Maps;
using Ralriren.Apps.Shared.Localization;
using Ralriren.Apps.Shared.Logging;

namespace Ralriren.Apps.Shared.Utilities
{
    public static class UnitUtil
    {
        public static TurnsDistanceUnit GetDefaultUnitForRegion()
        {
            var region = RegionInfo.CurrentRegion;

            // A missing region falls back to metric, the same result as a metric region.
            if (region == null) return TurnsDistanceUnit.Metric;

            if (region.IsMetric)
            {
                return TurnsDistanceUnit.Metric;
            }
            else
            {
                return TurnsDistanceUnit.Imperial;
            }
        }

        public static ObservableCollection<string> UnitDropdownOptions()
        {
            return new ObservableCollection<string>
            {
                Translations.Metric,
                Translations.Imperial
            };
        }

        /// <summary>
        /// Reverses ToTranslation by comparing the string against the current localized labels. Any
        /// other string is logged and treated as Metric, so a result is always returned.
        /// </summary>
        public static TurnsDistanceUnit FromTranslation(string translation)
        {
            if (translation == Translations.Imperial)
            {
                return TurnsDistanceUnit.Imperial;
            }
            else if (translation == Translations.Metric)
            {
                return TurnsDistanceUnit.Metric;
            }
            else
            {
                Logger.Error("Unrecognized Translation: " + translation);
                return TurnsDistanceUnit.Metric;
            }
        }

        public static string ToTranslation(TurnsDistanceUnit unit)
        {
            // Every value other than Imperial, including enum values outside the two named ones,
            // maps to the Metric label.
            if (unit == TurnsDistanceUnit.Imperial)
            {
                return Translations.Imperial;
            }
            else
            {
                return Translations.Metric;
            }
        }
    }

    public class TurnsDisplayUnits
    {
        /// <summary>
        /// Feet per metre; MilesToFeet below is feet per mile.
        /// </summary>
        private const double MetersToFeet = 3.28084;
        private const double MilesToFeet = 5280;

        public TurnsDistanceUnit TurnsDistanceUnit { get; set; }

        public TimeUnit TimeUnit { get; set; }

        /// <summary>
        /// Number of decimals FormatTime keeps. It sets both the Math.Round digits and the "F"
        /// format specifier, so 0 gives whole numbers.
        /// </summary>
        public int TimeDecimals { get; set; }

        /// <summary>
        /// Gives the localized label for the current unit. An enum value outside the two cases is
        /// logged and shown as Metric.
        /// </summary>
        public string DistanceUnit
        {
            get
            {
                switch (TurnsDistanceUnit)
                {
                    case TurnsDistanceUnit.Metric:
                        return Translations.Metric;
                    case TurnsDistanceUnit.Imperial:
                        return Translations.Imperial;
                }
                Logger.Error("Unknown Distance unit: " + TurnsDistanceUnit.ToString());
                return Translations.Metric;
            }
        }

        public TurnsDisplayUnits(
            TurnsDistanceUnit distUnit = TurnsDistanceUnit.Metric,
            TimeUnit timeUnit = TimeUnit.Minutes,
            int timeDecimals = 0)
        {
            TurnsDistanceUnit = distUnit;
            TimeUnit = timeUnit;
            TimeDecimals = timeDecimals;
        }

        /// <summary>
        /// Returns one instance per distance enum value, each with the default minutes and zero
        /// decimals. GetAllDistanceOptionsNames builds the labels in the same enum order, so index
        /// i in one list matches index i in the other.
        /// </summary>
        public static List<TurnsDisplayUnits> GetAllDistanceOptions()
        {
            return Enum.GetValues(typeof(TurnsDistanceUnit))
                        .Cast<TurnsDistanceUnit>()
                        .Select(distUnit => new TurnsDisplayUnits(distUnit))
                        .ToList();
        }

        public static List<string> GetAllDistanceOptionsNames()
        {
            return Enum.GetValues(typeof(TurnsDistanceUnit))
                        .Cast<TurnsDistanceUnit>()
                        .Select(distUnit => new TurnsDisplayUnits(distUnit).DistanceUnit)
                        .ToList();
        }

        /// <summary>
        /// Expects the distance already in this instance's unit, as FromMetresToUnit produces:
        /// metres for metric, feet for imperial. It rounds with SmartRoundDistance, then tests the
        /// same band thresholds to know whether the rounded number is metres, kilometres, feet or
        /// miles, and returns both a Distance and a short label. For example, metric 620 rounds to
        /// 600, giving 600 m and "600m". Imperial 6000 ft rounds to 1.1, giving 1.1 miles and
        /// "1.1mi".
        /// </summary>
        public bool RoundAndFormatDistance(double distance, out Distance roundedDistance, out string formattedDistance)
        {
            var smartRoundedDistance = SmartRoundDistance(distance); // round the distance first

            // A zero result comes from non-positive input or from very small values; for example,
            // metric 3 m gives Math.Round(0.3) * 10 = 0. In that case the caller gets false, a
            // Distance of -1 m and a null label.
            if (smartRoundedDistance == 0) // Rounded to 0; let the app decide how to override this
            {
                Logger.Warn("RoundAndFormatDistance - zero entered");
                roundedDistance = Distance.FromMeters(-1);
                formattedDistance = null;
                return false;
            }

            // Turn it into the right distance units and decimal accuracy
            switch (TurnsDistanceUnit)
            {
                case TurnsDistanceUnit.Metric:
                    // This test uses the unrounded distance with the same 900 cut as
                    // SmartRoundDistance, so a value that SmartRoundDistance turned into
                    // kilometres is labelled km here.
                    if (distance >= 900)
                    {
                        roundedDistance = Distance.FromKilometers(smartRoundedDistance);
                        formattedDistance = smartRoundedDistance.ToString() + "km";
                    }
                    else
                    {
                        roundedDistance = Distance.FromMeters(smartRoundedDistance);
                        formattedDistance = smartRoundedDistance.ToString() + "m";
                    }
                    break;
                case TurnsDistanceUnit.Imperial:
                    if (distance <= 1000)
                    {
                        // Below the mile band the rounded value is in feet, so it is divided by
                        // feet per mile before being stored as miles; for example, 320 ft becomes
                        // 300 / 5280 miles and is shown as "300ft".
                        roundedDistance = Distance.FromMiles(smartRoundedDistance / MilesToFeet);
                        formattedDistance = smartRoundedDistance.ToString() + "ft";
                    }
                    else
                    {
                        roundedDistance = Distance.FromMiles(smartRoundedDistance);
                        formattedDistance = smartRoundedDistance.ToString() + "mi";
                    }
                    break;
                default:
                    Logger.Warn("RoundAndFormatDistance - invalid unit");
                    roundedDistance = Distance.FromMeters(-1);
                    formattedDistance = null;
                    return false;
            }
            return true;
        }

        // metres are ALWAYS the distance metric passed in
        public string FormatDistanceWithoutDecimal(double metres, bool showUnits, bool spokenDirection = false)
        {
            // Differs from FormatDistance only in passing spokenDirection to PrintDistance, which
            // then uses full translated unit words instead of abbreviations. With showUnits false
            // it returns the bare SmartRoundDistance number, whose unit depends on the band; for
            // example, 1234 m gives "1.2".
            try
            {
                double dist = FromMetresToUnit(TurnsDistanceUnit, metres);

                if (showUnits)
                {
                    return PrintDistance(dist, spokenDirection);
                }
                else
                {
                    return SmartRoundDistance(dist).ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Error("FormatDistanceWithoutDecimal", e);
                return null;
            }
        }

        /// <summary>
        /// Takes a value already in this unit and rounds it by band using Math.Round's default
        /// round-half-to-even. Metric rounds below 100 to tens and below 900 to hundreds; anything
        /// larger becomes kilometres to one decimal. Imperial rounds below 500 ft to fifties and up
        /// to 1000 ft to 250s; anything larger becomes miles to one decimal. Examples: 47 m gives
        /// "50m", 45 m gives 4.5 rounded to 4 and so "40m", and 800 ft gives 3.2 rounded to 3 and
        /// so "750ft".
        /// </summary>
        public string PrintDistance(double distance, bool unitFullText)
        {
            // if unitFullText then use full words instead of abbreviations
            string meter, km, km_singular, ft, mi, mi_singular;

            if (unitFullText == true)
            {
                meter = Translations.Metres; km = Translations.Kilometres; km_singular = Translations.Kilometer;
                ft = Translations.Feet; mi = Translations.Miles; mi_singular = Translations.Mile;
            }
            else
            {
                meter = "m"; km = "km"; km_singular = "km";
                ft = "ft"; mi = "mi"; mi_singular = "mi";
            }

            switch (TurnsDistanceUnit)
            {
                case TurnsDistanceUnit.Metric:
                    if (distance < 100)
                    {
                        return (Math.Round(distance / 10) * 10).ToString() + meter;
                    }
                    else if (distance < 900)
                    {
                        return (Math.Round(distance / 100) * 100).ToString() + meter;
                    }
                    else
                    {
                        if (distance < 1000)
                        {
                            distance = 1000; // To stop saying 1000m and round to 1km
                        }
                        var roundedDist = Math.Round(distance / 1000, 1);
                        // The singular word is chosen only when the rounded value is exactly 1.
                        // For example, 950 is clamped to 1000 and gives "1km", and 1040 gives 1.04
                        // rounded to 1.0, which is also singular.
                        return roundedDist.ToString() + (roundedDist == 1 ? km_singular : km);
                    }
                case TurnsDistanceUnit.Imperial:
                    if (distance < 500)
                    {
                        return (Math.Round(distance / 50) * 50).ToString() + ft;
                    }
                    else if (distance <= 1000)
                    {
                        return (Math.Round(distance / 250) * 250).ToString() + ft;
                    }
                    else
                    {
                        if (distance < MilesToFeet)
                        {
                            distance = MilesToFeet; // To stop saying 5280ft and round to 1mi
                        }
                        var roundedDist = (Math.Round(distance / MilesToFeet, 1));
                        // Works the same way for miles: 5000 ft is clamped to 5280, giving exactly
                        // 1 and "1mi", while 6000 ft gives 1.136, rounded to "1.1mi".
                        return roundedDist.ToString() + (roundedDist == 1 ? mi_singular : mi);
                    }
                default:
                    // A unit outside the two cases falls back to metric-style rounding to tens
                    // with the metre label.
                    return (Math.Round(distance / 10) * 10).ToString() + meter;
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of increment; for example, (620, 50) gives 12.4, rounded
        /// to 12, times 50 = 600. Halves go to the even multiple.
        /// </summary>
        double RoundToIncrement(double value, double increment)
        {
            return Math.Round(value / increment) * increment;
        }

        /// <summary>
        /// Returns a bare number whose unit changes with the band. Metric gives metres below 900
        /// and kilometres to one decimal from 900 up. Imperial gives feet up to 1000 and miles to
        /// one decimal above that. Zero and negative input give 0, which RoundAndFormatDistance
        /// treats as no result. Examples: 480 m stays 480, 620 m gives 600 and 1234 m gives 1.2.
        /// </summary>
        public double SmartRoundDistance(double distance)
        {
            if (distance <= 0) return 0;

            switch (TurnsDistanceUnit)
            {
                case TurnsDistanceUnit.Metric:
                    if (distance < 500)
                    {
                        return RoundToIncrement(distance, 10);
                    }
                    else if (distance < 900)
                    {
                        return RoundToIncrement(distance, 50);
                    }
                    else
                    {
                        return Math.Round(distance / 1000, 1);
                    }
                case TurnsDistanceUnit.Imperial:
                    if (distance < 500) // 50 feet to 500 feet
                    {
                        return RoundToIncrement(distance, 50);
                    }
                    else if (distance <= 1000)
                    {
                        return RoundToIncrement(distance, 250);
                    }
                    else
                    {
                        return Math.Round(distance / MilesToFeet, 1);
                    }
                default:
                    Logger.Warn("Invalid unit - " + TurnsDistanceUnit.ToString());
                    return Math.Round(distance, 0);
            }
        }

        public string FormatDistance(double metres, bool showUnits)
        {
            try
            {
                double dist = FromMetresToUnit(TurnsDistanceUnit, metres);

                if (showUnits)
                {
                    return PrintDistance(dist, false);
                }
                else
                {
                    return SmartRoundDistance(dist).ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Error("FormatDistance", e);
                return null;
            }
        }

        public string FormatTime(double seconds)
        {
            try
            {
                // FromSecondsToUnit divides by 3600, 1 or 60; for example, 90 seconds in minutes
                // with TimeDecimals 1 gives 1.5, formatted as "1.5". A negative TimeDecimals makes
                // Math.Round throw, and the catch turns that into null.
                double t = FromSecondsToUnit(TimeUnit, seconds);
                t = Math.Round(t, TimeDecimals);
                return t.ToString("F" + TimeDecimals);
            }
            catch (Exception e)
            {
                Logger.Error("FormatTime", e);
                return null;
            }
        }

        /// <summary>
        /// Metric values pass through unchanged. Imperial multiplies by feet per metre, so 100 m
        /// gives 328.084 ft. Units outside the two cases are left as metres.
        /// </summary>
        public static double FromMetresToUnit(TurnsDistanceUnit d, double metres)
        {
            try
            {
                switch (d)
                {
                    case TurnsDistanceUnit.Metric:
                        return metres;
                    case TurnsDistanceUnit.Imperial:
                        return metres * MetersToFeet;
                    default:
                        return metres;
                }
            }
            catch (Exception e)
            {
                Logger.Error("FromMetersToUnit", e);
                return metres;
            }
        }

        /// <summary>
        /// The inverse of FromMetresToUnit: imperial feet are divided by feet per metre, so 328.084
        /// ft gives 100 m, and other units pass through.
        /// </summary>
        public static double FromUnitToMeters(TurnsDistanceUnit u, double dist)
        {
            try
            {
                switch (u)
                {
                    case TurnsDistanceUnit.Metric:
                        return dist;
                    case TurnsDistanceUnit.Imperial:
                        return dist / MetersToFeet;
                    default:
                        return dist;
                }
            }
            catch (Exception e)
            {
                Logger.Error("FromUnitToMeters", e);
                return dist;
            }
        }

        /// <summary>
        /// Time units outside the three cases, and any exception, fall back to minutes.
        /// </summary>
        public static double FromSecondsToUnit(TimeUnit t, double seconds)
        {
            try
            {
                switch (t)
                {
                    case TimeUnit.Hours:
                        return seconds / 3600;
                    case TimeUnit.Seconds:
                        return seconds;
                    case TimeUnit.Minutes:
                        return seconds / 60;
                    default:
                        return seconds / 60;
                }
            }
            catch (Exception e)
            {
                Logger.Error("FromSecondsToUnit", e);
                return seconds / 60;
            }
        }
    }
}
