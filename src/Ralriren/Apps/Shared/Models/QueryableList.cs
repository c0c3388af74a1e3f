using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralriren.Apps.Shared.Models
{
    /// <summary>
    /// 
    /// A class designed for the Filterable list ui.
    /// This class will take a list and the name of a string property to filter from
    /// This class will then take a search query provided to filter the stored list
    /// Usage of this class comes down to passing in a list and providing the string you want to search the list by 
    /// the function "SetQuery" will determine that string.
    /// </summary>
    /// <typeparam name="T">The type of the list</typeparam>
    public class QueryableList<T>
    {
        /// <summary>
        /// GetList replaces a null MasterList with an empty list and returns this same instance
        /// when no query is set, so callers may be holding the stored list rather than a copy.
        /// </summary>
        public List<T> MasterList { get; set; }

        //used for filtering to determine specific fields to filter by string comparison
        private string QueryableProperty { get; set; }

        //we use this string and compare it to the specified queryable properties to filter out our results;
        private string QueryText { get; set; }

        //a function to avoid repeated code when filtering. extracts the designated property and converts it to a string for filtering
        private string GetQueryableValue(T item)
        {
            // Throws when the property name is wrong or when an item is null. A null value reads as
            // empty text, so it matches no query.
            return item.GetType().GetProperty(QueryableProperty).GetValue(item, null)?.ToString() ?? "";
        }

        /// <summary>
        /// Basic constructor for a filterable list
        /// </summary>
        /// <param name="list">List of items you wish to run a query against</param>
        /// <param name="propertyToSearch">String represenation of the name of the property of T that you want to query against</param>
        public QueryableList(List<T> list, string propertyToSearch)
        {
            MasterList = list;
            // The property name is not checked here; a bad name only fails on the first GetList
            // call made with a non-empty query.
            QueryableProperty = propertyToSearch;
        }

        /// <summary>
        /// Sets the Query text to filter the list by
        /// </summary>
        /// <param name="query">string to compare QueryableProperty to</param>
        public void SetQuery(string query)
        {
            QueryText= query;
        }

        /// <summary>
        /// returns a filtered list based on the set query or an unfiltered list if no query is set
        ///
        /// Note that string comparison is culture and capitalization insensative for users. 
        /// </summary>
        /// <returns></returns>
        public List<T> GetList()
        {
            MasterList = MasterList ?? new List<T>();
            // A null or empty query skips reflection entirely. Otherwise the match is a substring
            // one that ignores case, so "an" matches "Banana".
            return !string.IsNullOrEmpty(QueryText) ? MasterList.Where(x => GetQueryableValue(x).Contains(QueryText, StringComparison.CurrentCultureIgnoreCase)).ToList() : MasterList;
        }

    }
}
