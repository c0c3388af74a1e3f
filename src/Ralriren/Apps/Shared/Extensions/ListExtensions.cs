using System;
namespace Ralriren.Apps.Shared.Extensions;

using System.Linq.Expressions;
using Ralriren.Apps.Shared.Utilities;

public static class ListExtensions
{
    /// <summary>
    /// Combined a list of collections, no duplicates and a sort
    /// </summary>
    public static List<T> CombineSort<T>(IEnumerable<T> collection, IEnumerable<T> toAdd)
    {
        // A null input counts as empty rather than throwing.
        var list = collection == null ? new List<T>() : (collection.ToList() ?? new List<T>());
        var rlist = toAdd == null ? new List<T>() : (toAdd.ToList() ?? new List<T>());
        list.AddRange(rlist);
        // Duplicates are removed before sorting, so equal items from both inputs appear once.
        var slist = list.Distinct().ToList();
        // T must be comparable, or Sort throws at runtime.
        slist.Sort();
        return slist;

    }

    /// <summary>
    /// Add a value to a collection, Sort
    /// </summary>
    /// <typeparam name="T">Collection type</typeparam>
    public static List<T> AddSort<T>(IEnumerable<T> collection, T value)
    {
        // Throws on a null collection, unlike CombineSort; a null value is skipped.
        var list = collection.ToList();
        if ( value != null )
        {
            list.Add(value);
        }
        list.Sort();
        return list;
    }

    /// <summary>
    /// Exclude any from first collection in second list, return a sorted list.
    /// </summary>
    public static List<T> ExcludeSort<T>(IEnumerable<T> collection, List<T> exclude) where T: IEquatable<T>
    {
        if ( collection == null )
        {
            return new List<T>();
        }

        if ( exclude == null )
        {
            var full = collection.ToList();
            full.Sort();
            return full;
        }

        // Except also removes duplicates from the result, which the empty-exclude path keeps.
        var list = exclude.IsNullOrEmpty() ? collection.ToList() : collection.Except(exclude).ToList();
        list.Sort();
        return list;
    }

    public static List<T> IntersectionSort<T>(IEnumerable<T> collection1, List<T> collection2) where T: IEquatable<T>
    {
        // An empty or null second list gives an empty result without enumerating the first.
        if ( collection2.IsNullOrEmpty() )
        {
            return new List<T>();
        }

        // A null collection1 throws here.
        var list = collection1.Intersect(collection2).ToList();
        list.Sort();
        return list;
    }
}
