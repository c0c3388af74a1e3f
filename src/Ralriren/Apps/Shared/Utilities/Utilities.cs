/*
 * Small general helpers: emptiness checks for Guid and sequences, linear rescaling, awaiting a
 * task with a timeout, day-of-week bit flags and a dictionary merge.
 */
namespace Ralriren.Apps.Shared.Utilities;

public static class Utilities
{
    public static bool IsNullOrEmpty(this Guid guid)
    {
        // A Guid can't be null, so this is true only for Guid.Empty.
        return guid == Guid.Empty;
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> list)
    {
        return list == null || !list.Any();
    }

    public static double ReScaleValue(double value, double oldMax, double oldMin, double newMax, double newMin)
    {
        // Maps value linearly from one range to another; note that each max comes before its min.
        // Example: 5 rescaled from 0..10 to 0..100 gives 50.
        return (value - oldMin) * (newMax - newMin) / (oldMax - oldMin) + newMin;
    }

    public static async Task WaitOrTimeout(Task task, int timeoutMs)
    {
        var ret = await Task.WhenAny(task, Task.Delay(timeoutMs));

        // Awaiting the finished task rethrows its exception; on timeout the task keeps running.
        if (ret == task)
        {
            await task;
        }
        else
        {
            throw new TimeoutException();
        }
    }


    public static int GetFrequencyInt(DayOfWeek day)
    {
        // Monday through Sunday map to bits 8 through 14 (256 to 16384); a value outside the enum
        // gives -1.
        return day switch
        {
            DayOfWeek.Monday => 1 << 8,
            DayOfWeek.Tuesday => 1 << 9,
            DayOfWeek.Wednesday => 1 << 10,
            DayOfWeek.Thursday => 1 << 11,
            DayOfWeek.Friday => 1 << 12,
            DayOfWeek.Saturday => 1 << 13,
            DayOfWeek.Sunday => 1 << 14,
            _ => -1
        };
    }

    public static Dictionary<T1, T2> MergeDicts<T1, T2>(Dictionary<T1, T2> A, Dictionary<T1, T2> B)
    {
        // ToDictionary throws if a key appears in both A and B.
        return (from pair in new List<Dictionary<T1, T2>> { A, B }.SelectMany(dict => dict)
                select pair).ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}
