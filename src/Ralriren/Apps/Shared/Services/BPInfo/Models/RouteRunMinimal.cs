/*
 * Holds either a route or a run, with IsByRoute telling which: true for a route, false for a run,
 * null when empty. The one-argument constructors set exactly one member and the flag together.
 * Ordering, equality, hashing, ToString and RouteRunGuid all branch on this flag and read only the
 * matching member. They use the null-forgiving operator because they rely on the flag matching
 * what is set.
 */
using System;
using System.Collections.Generic;
using Ralriren.Apps.Shared.Utilities;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class RouteRunMinimal : IComparable, IEquatable<RouteRunMinimal>
    {
        public bool? IsByRoute { get; set; }
        public RouteMinimal? Route { get; set; }
        public RunMinimal? Run { get; set; }

        public RouteRunMinimal() 
        {
            Route = null;
            Run = null;
            IsByRoute = null;
        }

        public RouteRunMinimal(RouteMinimal r)
        {
            Route = r;
            IsByRoute = true;
        }

        public RouteRunMinimal(RunMinimal r)
        {
            Run = r;
            IsByRoute = false;
        }

        /// <summary>
        /// A different type is ordered by comparing type names. Among RouteRunMinimal values, a set
        /// value sorts before an unset one, and two unset values compare as 0. Once both flags are
        /// set, this instance's flag picks whether RouteMinimal or RunMinimal does the comparison,
        /// and both of those order by id text.
        /// </summary>
        public int CompareTo(object obj)
        {
            var cls = this.GetType();
            var objClass = obj.GetType();
            if (cls != objClass)
            {
                return (cls.ToString().CompareTo(objClass.ToString()));
            }

            if (this.IsByRoute == null && ((RouteRunMinimal)obj).IsByRoute == null)
                return (0);

            if (this.IsByRoute != null && ((RouteRunMinimal)obj).IsByRoute == null)
                return (-1);

            if (this.IsByRoute == null && ((RouteRunMinimal)obj).IsByRoute != null)
                return (1);

            // both IsByRoute values are non-null here

            if ((bool)this.IsByRoute)
                return (this.Route!.CompareTo(((RouteRunMinimal)obj).Route));
            else
                return (this.Run!.CompareTo(((RouteRunMinimal)obj).Run));
        }

        public bool IsValid()
        {
            return IsByRoute != null;
        }

        public String RouteRunID
        {
            get { return ToString(); }
        }

        public Guid RouteRunGuid()
        {
            if (IsByRoute == null)
                return Guid.Empty;
            if(IsByRoute == false)
                return Run!.RunGuid;
            return Route!.RouteGuid;
        }

        /// <summary>
        /// Finds the API entry for the same route or run (same kind and Guid) and copies its
        /// RouteRunID onto the held route or run. Does nothing when unset, when the list has no
        /// entries, or when no match is found.
        /// </summary>
        public void TryUpdateId(List<RouteRunMinimal> apiRouteRuns)
        {
            if (IsByRoute == null || apiRouteRuns.IsNullOrEmpty())
                return;
            // A match needs the same kind and the same Guid, so a route and a run that share a
            // Guid never match. List.Find returns the first match in list order.
            var me = apiRouteRuns.Find(x => x.IsByRoute == IsByRoute && x.RouteRunGuid() == RouteRunGuid());
            if (me == null)
                return;
            // The id is written into the held RouteMinimal or RunMinimal object itself. Anything
            // else that refers to that same object sees the new id.
            if ((bool)IsByRoute)
                Route!.RouteID = me.RouteRunID;
            else
                Run!.RunID = me.RouteRunID;
        }

        /// <summary>
        /// The hash follows the held member, which combines its Guid and id. Unset values hash to
        /// 0, which fits Equals treating two unset instances as equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsByRoute == null)
                return (0);
            if ((bool)IsByRoute)
                return (Route!.GetHashCode());
            return (Run!.GetHashCode());
        }

        public override String ToString()
        {
            if (IsByRoute == null)
                return ("<unknown>");
            if ((bool)IsByRoute)
                return (Route!.ToString());
            return (Run!.ToString());
        }

        /// <summary>
        /// An overload that hashes its argument, not this instance. It returns -1 when the argument
        /// is unset. Otherwise it XORs the Guid hash with the id text hash. For a set value this
        /// gives the same number as the held member's own GetHashCode.
        /// </summary>
        public int GetHashCode(RouteRunMinimal obj)
        {
            //If the IsByRoute is null return an arbitrary value -1
            if (obj.IsByRoute == null)
                return (-1);
            return obj.RouteRunGuid().GetHashCode() ^ obj.RouteRunID.GetHashCode();
        }

        /// <summary>
        /// Equal when both flags match and, if set, the held members have the same Guid and id. Two
        /// unset instances are equal.
        /// </summary>
        public bool Equals(RouteRunMinimal other)
        {
            if (IsByRoute == other.IsByRoute)
            {
                if (IsByRoute == null)
                    return (true);
                else if (!(bool)IsByRoute)
                    return (Run!.Equals(other.Run));
                else
                    return (Route!.Equals(other.Route));
            }
            return (false);
        }

    }
}
