using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    /// <summary>
    /// Information about version of the server based on received information
    /// </summary>
    public class ServiceInformation
    {
        #region Variables

        /// <summary>
        /// Major version number
        /// </summary>
        public int Major { get; set; }
        /// <summary>
        /// Minor version number
        /// </summary>
        public int Minor { get; set; }
        /// <summary>
        /// Build number
        /// </summary>
        public int Build { get; set; }
        /// <summary>
        /// Revision number
        /// </summary>
        public int Revision { get; set; }
        /// <summary>
        /// Name of the service
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description of the service
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Name must not be null here, since Contains is called on it. The match is a
        /// case-sensitive substring test.
        /// </summary>
        public bool IsBPInfo => Name.Contains("BusPlanner Info");
        public bool IsTracker => Name.Contains("BPTracker");

        #endregion

        #region Constructors
        /// <summary>
        /// Create info about version based
        /// </summary>
        /// <param name="iMaj">Major version number</param>
        /// <param name="iMin">Minor version number</param>
        /// <param name="iBui">Build number</param>
        /// <param name="iRev">Revision number</param>
        /// <param name="szName">Name of the service</param>
        /// <param name="szDescription">Description of the service</param>
        public ServiceInformation(int iMaj, int iMin, int iBui, int iRev, string szName = "", string szDescription = "")
        {
            Major = iMaj;
            Minor = iMin;
            Build = iBui;
            Revision = iRev;
            Name = szName;
            Description = szDescription;
        }
        #endregion

        #region Versions
        public bool BuildIsAtLeast(int build)
        {
            return Build >= build;
        }

        public bool RevisionIsAtLeast(int revision)
        {
            return Revision >= revision;
        }

        /// <summary>
        /// Level 12.3 has no upper bound, so this also holds for any later level.
        /// </summary>
        public bool Is12_3 => IsAtLeast12_3;

        /// <summary>
        /// Each IsX is a band: at least that level and below the next one, so at most one of them
        /// is true.
        /// </summary>
        public bool Is12_2_1 => IsAtLeast12_2_1 && !IsAtLeast12_3;
        
        public bool Is12_2 => IsAtLeast12_2 && !IsAtLeast12_2_1;
        
        public bool Is12_1 => IsAtLeast12_1 && !IsAtLeast12_2;

        public bool Is12_0 => IsAtLeast12_0 && !IsAtLeast12_1;

        public bool IsGreaterThan12_3
        {
            get
            {
                if(IsTracker)
                {
                    return this >= new ServiceInformation(12, 4, 0, 0);
                }

                return this >= new ServiceInformation(3, 8, 0, 0);
            }
        }


        public bool IsAtLeast12_3
        {
            get
            {
                // Tracker reports its feature level directly as Major.Minor. Other services use
                // 3.x, so level 12.3 is 3.7, 12.2 is 3.6, 12.1 is 3.5 and 12.0 is 3.4. Each level
                // is compared as a whole version, so any later version, 13.0 or 4.0 say, holds it.
                if (IsTracker)
                {
                    return this >= new ServiceInformation(12, 3, 0, 0);
                }

                return this >= new ServiceInformation(3, 7, 0, 0);
            }
        }

        public bool IsAtLeast12_2_1
        {
            get
            {
                if (IsTracker)
                {
                    return this >= new ServiceInformation(12, 2, 1, 0);
                }

                // For services other than Tracker, level 12.2.1 is 3.6 with Build 2 or more.
                return this >= new ServiceInformation(3, 6, 2, 0);
            }
        }

        public bool IsAtLeast12_2
        {
            get
            {
                if (IsTracker)
                {
                    return this >= new ServiceInformation(12, 2, 0, 0);
                }

                return this >= new ServiceInformation(3, 6, 0, 0);
            }
        }

        public bool IsAtLeast12_1
        {
            get
            {
                if (IsTracker)
                {
                    return this >= new ServiceInformation(12, 1, 0, 0);
                }

                return this >= new ServiceInformation(3, 5, 0, 0);
            }
        }

        public bool IsAtLeast12_0
        {
            get
            {
                if (IsTracker)
                {
                    return this >= new ServiceInformation(12, 0, 0, 0);
                }

                return this >= new ServiceInformation(3, 4, 0, 0);
            }
        }
        #endregion

        #region Methods
        public int ConvertToInt()
        {
            return Major * 10000000 + Minor * 100000 + Build * 1000 + Revision;
        }

        public static explicit operator int(ServiceInformation info)
        {
            return info.ConvertToInt();
        }

        /// <summary>
        /// Compares Major, then Minor, then Build, then Revision, and the first part that differs
        /// decides. Name and Description are ignored. Both operands are dereferenced, so neither
        /// may be null; only == and != take a null.
        /// </summary>
        public static bool operator <(ServiceInformation lhs, ServiceInformation rhs)
        {
            if (lhs.Major < rhs.Major)
                return true;
            if (lhs.Major == rhs.Major)
            {
                if (lhs.Minor < rhs.Minor)
                    return true;
                if (lhs.Minor == rhs.Minor)
                {
                    if (lhs.Build < rhs.Build)
                        return true;
                    if (lhs.Build == rhs.Build)
                        if (lhs.Revision < rhs.Revision)
                            return true;
                }
            }
            return false;
        }

        public static bool operator >(ServiceInformation lhs, ServiceInformation rhs)
        {
            // Swapping the operands lets both directions share one ordering.
            return rhs < lhs;
        }

        public static bool operator ==(ServiceInformation lhs, ServiceInformation rhs)
        {
            // Equal means the same four numbers. Name and Description take no part. Null equals
            // only null.
            if (lhs is null || rhs is null)
                return lhs is null && rhs is null;
            return (lhs.Major == rhs.Major) && (lhs.Minor == rhs.Minor) && (lhs.Build == rhs.Build) && (lhs.Revision == rhs.Revision);
        }

        public static Boolean operator !=(ServiceInformation lhs, ServiceInformation rhs)
        {
            return !(lhs == rhs);
        }

        public static Boolean operator <=(ServiceInformation lhs, ServiceInformation rhs)
        {
            return (lhs < rhs) || (lhs == rhs);
        }
        
        public static Boolean operator >=(ServiceInformation lhs, ServiceInformation rhs)
        {
            return (lhs > rhs) || (lhs == rhs);
        }

        public override Boolean Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            var objTest = obj as ServiceInformation;
            if (objTest is null)
                return false;

            return (Major == objTest.Major) && (Minor == objTest.Minor) && (Build == objTest.Build) && (Revision == objTest.Revision);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Major, Minor, Build, Revision);
        }
        #endregion
    }
}
