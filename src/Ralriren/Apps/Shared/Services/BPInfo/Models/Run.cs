/*
 * Describes a run within a route. Type is an integer code where 0 marks a pickup and 1 a drop-off.
 */
using System;
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class Run
    {
        public String RouteId { get; set; }
        public String RunId { get; set; }
        public String Description { get; set; }
        public String Instruction { get; set; }
        public String Variation { get; set; }
        public int Type { get; set; }
        public int Riders { get; set; }
        public bool IsPickup
        {
            get
            {
                return Type == 0;
            }
        }
        public bool IsDropoff
        {
            get
            {
                return Type == 1;
            }
        }

        /// <summary>
        /// Type starts at -1, so a new Run is neither a pickup nor a drop-off until Type is set.
        /// </summary>
        public Run()
        {
            Type = -1;
        }
    }
}
