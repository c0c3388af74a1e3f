/*
 * Holds one enrollment record for a student: type, school name, grade, program, home room and
 * travel mode, each a nullable string.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Enrollment
    {
        public String? Type { get; set; }
        public String? SchoolName { get; set; }
        public String? Grade { get; set; }
        public String? Program { get; set; }
        public String? HomeRoom { get; set; }
        public String? TravelMode { get; set; }
    }
}
