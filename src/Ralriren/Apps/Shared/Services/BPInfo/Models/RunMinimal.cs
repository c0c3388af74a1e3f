/*
 * Identifies a run by its Guid plus its RunID text. Equality and hashing use both fields, while
 * ordering and ToString use the text alone.
 */
using Ralriren.Apps.Shared.Localization;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class RunMinimal : IEquatable<RunMinimal>
    {
        public Guid RunGuid { get; set; }
        public String RunID { get; set; }

        public bool Equals(RunMinimal other)
        {
            return this.RunGuid == other.RunGuid &&
                   this.RunID == other.RunID;
        }

        /// <summary>
        /// Orders by RunID only. Two runs with the same RunID but different Guids compare as 0 even
        /// though Equals is false. Any other type throws NotImplementedException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != this.GetType())
                throw new NotImplementedException("Can only compare to objects of similar type.");
            return this.RunID.ToString().CompareTo(((RunMinimal)obj).RunID.ToString());
        }
        public override int GetHashCode()
        {
            return (RunGuid.GetHashCode() ^ RunID.GetHashCode());
        }
        public override string ToString()
        {
            return RunID;
        }
    }
}
