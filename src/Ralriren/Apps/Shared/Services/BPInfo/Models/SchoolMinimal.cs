/*
 * Identifies a school by its Guid plus its SchoolID text. Both start empty, and equality, hashing
 * and ordering all use both fields.
 */
using Ralriren.Apps.Shared.Localization;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class SchoolMinimal : IEquatable<SchoolMinimal>, IComparable
    {
        public Guid SchoolGuid { get; set; }
        public String SchoolID { get; set; }

        public SchoolMinimal()
        {
            SchoolGuid = Guid.Empty;
            SchoolID = "";
        }

        /// <summary>
        /// Orders by SchoolID first and breaks ties by comparing the Guids' string forms. So two
        /// entries compare as 0 only when both fields match, in line with Equals. Any other type
        /// throws NotImplementedException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != this.GetType())
                throw new NotImplementedException("Can only compare to SchoolMinimal objects.");
            var other = (SchoolMinimal)obj;
            var compIds = this.SchoolID.CompareTo(other.SchoolID);
            return (compIds == 0) ? this.SchoolGuid.ToString().CompareTo(other.SchoolGuid.ToString()) : compIds;
        }

        public override string ToString()
        {
            return SchoolID;
        }

        public bool Equals(SchoolMinimal other)
        {
            return this.SchoolGuid == other.SchoolGuid && this.SchoolID == other.SchoolID;
        }

        public override int GetHashCode()
        {
            return (SchoolGuid.GetHashCode() ^ SchoolID.GetHashCode());
        }
    }
}
