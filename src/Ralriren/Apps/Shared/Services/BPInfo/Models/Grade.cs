/*
 * Pairs a grade's Guid with its display name.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Grade
    {
        public Guid GradeGuid { get; set; }
        public String GradeName { get; set; }
    }
}
