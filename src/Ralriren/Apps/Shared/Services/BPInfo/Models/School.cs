/*
 * Describes a school with an optional Guid, ids, name, district and web page. Every field is
 * nullable.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class School
    {
        public Guid? Guid { get; set; }
        public String? Id { get; set; }
        public String? AlternateId { get; set; }
        public String? Name { get; set; }
        public String? District { get; set; }
        public String? WebPage { get; set; }
    }
}
