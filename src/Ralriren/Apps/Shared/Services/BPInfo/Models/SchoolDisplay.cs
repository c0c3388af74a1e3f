/*
 * Pairs a school's name with its id text for display.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class SchoolDisplay
    {
        public String Name { get; set; }
        public String SchoolID { get; set; }
    }
}
