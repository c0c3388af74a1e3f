/*
 * Turns a DirectionType into text in two ways. SpokenDirectionTypeStr returns fixed English
 * phrases. GetTranslation looks the text up in the Translations resources, so it follows the app's
 * localization. Both are extension methods, so callers write dir.GetTranslation(). The two
 * switches cover different cases: START and END get a translation but no spoken phrase. Any value
 * not matched falls to the default and returns an empty string instead of throwing, so callers
 * that join the result with other text should expect "".
 */
using Ralriren.Apps.Shared.Localization;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public static class DirectionTypeMethods
    {
        /// <summary>
        /// Returns an English phrase for the turn. The turn phrases start in lower case with a verb
        /// ("turn Left", "take a Sharp Left"), so they read as the tail of a longer spoken
        /// sentence. The straight, stop, roundabout and exit phrases are capitalized and stand
        /// alone. This text is fixed here and is not localized.
        /// </summary>
        public static string SpokenDirectionTypeStr(this DirectionType dir)
        {
            switch (dir)
            {
                case (DirectionType.SLIGHTLEFT):
                    return "take a Slight Left";
                case (DirectionType.LEFT):
                    return "turn Left";
                case (DirectionType.SHARPLEFT):
                    return "take a Sharp Left";
                case (DirectionType.SLIGHTRIGHT):
                    return "take a Slight Right";
                case (DirectionType.RIGHT):
                    return "turn Right";
                case (DirectionType.SHARPRIGHT):
                    return "take a Sharp Right";
                case (DirectionType.STRAIGHT):
                    return "Straight";
                case (DirectionType.TURNAROUND):
                    return "Turn around";
                case (DirectionType.CONTINUE):
                    return "Continue";
                case (DirectionType.STOP):
                    return "Stop";
                case (DirectionType.ENTERROUNDABOUT):
                    return "Enter Roundabout";
                case (DirectionType.EXIT1):
                    return "Take the first exit";
                case (DirectionType.EXIT2):
                    return "Take the second exit";
                case (DirectionType.EXIT3):
                    return "Take the third exit";
                case (DirectionType.EXIT4):
                    return "Take the fourth exit";
                case (DirectionType.EXIT5):
                    return "Take the fifth exit";
                case (DirectionType.EXIT6):
                    return "Take the sixth exit";
                case (DirectionType.EXIT7):
                    return "Take the seventh exit";
                case (DirectionType.EXIT8):
                    return "Take the eighth exit";
                case (DirectionType.EXIT9):
                    return "Take the ninth exit";
                case (DirectionType.EXIT10):
                    return "Take the tenth exit";
                // START and DISTANCE share the default branch, so they and any other unlisted
                // direction produce no spoken text. A caller can test for the empty string to skip
                // speaking such a step.
                case (DirectionType.START):
                case (DirectionType.DISTANCE):
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the localized label for a direction. TurnsNavDirection.DirectionText puts this
        /// value in front of its stop text. Unlike the spoken form, START and END have entries
        /// here. DISTANCE is not listed, so it reaches the default.
        /// </summary>
        public static string GetTranslation(this DirectionType directionType)
        {
            switch (directionType)
            {
                case (DirectionType.START):
                    return Translations.DirectionStart;
                case (DirectionType.SLIGHTLEFT):
                    return Translations.DirectionSlightLeft;
                case (DirectionType.LEFT):
                    return Translations.DirectionLeft;
                case (DirectionType.SHARPLEFT):
                    return Translations.DirectionSharpLeft;
                case (DirectionType.SLIGHTRIGHT):
                    return Translations.DirectionSlightRight;
                case (DirectionType.RIGHT):
                    return Translations.DirectionRight;
                case (DirectionType.SHARPRIGHT):
                    return Translations.DirectionSharpRight;
                case (DirectionType.STRAIGHT):
                    return Translations.DirectionStraight;
                case (DirectionType.TURNAROUND):
                    return Translations.DirectionTurnaround;
                case (DirectionType.CONTINUE):
                    return Translations.DirectionContinue;
                case (DirectionType.STOP):
                    return Translations.DirectionStop;
                case (DirectionType.ENTERROUNDABOUT):
                    return Translations.DirectionEnterRoundabout;
                case (DirectionType.EXIT1):
                    return Translations.DirectionFirstExit;
                case (DirectionType.EXIT2):
                    return Translations.DirectionSecondExit;
                case (DirectionType.EXIT3):
                    return Translations.DirectionThirdExit;
                case (DirectionType.EXIT4):
                    return Translations.DirectionFourthExit;
                case (DirectionType.EXIT5):
                    return Translations.DirectionFifthExit;
                case (DirectionType.EXIT6):
                    return Translations.DirectionSixthExit;
                case (DirectionType.EXIT7):
                    return Translations.DirectionSeventhExit;
                case (DirectionType.EXIT8):
                    return Translations.DirectionEighthExit;
                case (DirectionType.EXIT9):
                    return Translations.DirectionNinthExit;
                case (DirectionType.EXIT10):
                    return Translations.DirectionTenthExit;
                case (DirectionType.END):
                    return Translations.DirectionEnd;
                // ACTION_UNKNOWN and any other unmatched value return an empty string. In that
                // case TurnsNavDirection.DirectionText starts with a bare space.
                case (DirectionType.ACTION_UNKNOWN):
                default:
                    return "";
            }

        }

    }
}
