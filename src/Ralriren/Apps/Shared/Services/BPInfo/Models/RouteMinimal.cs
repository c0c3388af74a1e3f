/*
 * Identifies a route by its Guid plus its RouteID text. Equality and hashing use both fields,
 * while ordering and ToString use the text alone.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class RouteMinimal : IEquatable<RouteMinimal>
    {
        public Guid RouteGuid { get; set; }
        public String RouteID { get; set; }

        public bool Equals(RouteMinimal other)
        {
            return this.RouteGuid == other.RouteGuid &&
                   this.RouteID == other.RouteID;
        }

        /// <summary>
        /// Orders by RouteID only. Two routes with the same RouteID but different Guids compare as
        /// 0 even though Equals is false. Any other type throws NotImplementedException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != this.GetType())
                throw new NotImplementedException("Can only compare to objects of similar type.");
            return this.RouteID.ToString().CompareTo(((RouteMinimal)obj).RouteID.ToString());
        }
        public override int GetHashCode()
        {
            return (RouteGuid.GetHashCode() ^ RouteID.GetHashCode());
        }
        public override string ToString()
        {
            return RouteID;
        }
    }
}
