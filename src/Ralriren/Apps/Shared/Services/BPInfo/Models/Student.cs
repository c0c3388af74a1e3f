/*
 * Holds one student's record: ids and names, birth date, school, grade, eligibility and travel
 * details, distance to school in metres, seat and schedule type, phone and alert text, and medical
 * and special-needs fields. Only Id, the names, DistrictId and the value-type fields are
 * non-nullable.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Student
    {
        public String Id { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public String DistrictId { get; set; }
        public String? SchoolId { get; set; }
        public String? Grade { get; set; }
        public String? AlternateId { get; set; }
        public DateTime BirthDate { get; set; }
        public String? Gender { get; set; }
        public String? Eligibility { get; set; }
        public String? TravelCode { get; set; }
        public double DistanceToSchoolInMetres { get; set; }
        public String? SeatType { get; set; }
        public Models.ScheduleType ScheduleType { get; set; }
        public String? Instructions { get; set; }
        public String? Phone { get; set; }
        public String? Alert { get; set; }
        public bool MetAtBus { get; set; }
        public String? SpecialNeeds { get; set; }
        public String? MedicalNumber { get; set; }
        public String? MedicalDetail { get; set; }
        public bool SpecialEd { get; set; }
    }
}
