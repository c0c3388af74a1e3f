namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// The kind of a step in a run's directions. EXIT1 to EXIT10 must stay contiguous.
/// </summary>
public enum DirectionType
{
    START,
    SLIGHTLEFT,
    LEFT,
    SHARPLEFT,
    SLIGHTRIGHT,
    RIGHT,
    SHARPRIGHT,
    STRAIGHT,
    TURNAROUND,
    CONTINUE,
    STOP,
    ENTERROUNDABOUT,
    EXIT1,
    EXIT2,
    EXIT3,
    EXIT4,
    EXIT5,
    EXIT6,
    EXIT7,
    EXIT8,
    EXIT9,
    EXIT10,
    DISTANCE,
    END,
    ACTION_UNKNOWN
}
