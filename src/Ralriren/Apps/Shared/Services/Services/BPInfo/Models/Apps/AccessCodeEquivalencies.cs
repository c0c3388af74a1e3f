/*
 * Model pairing a quick code string with a list of equivalent code strings.
 */
using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Services.Services.BPInfo.Models.Apps
{
    public class AccessCodeEquivalencies
    {
        public string QuickCode { get; set; }
        public List<string> Equivalencies { get; set; }

        public AccessCodeEquivalencies()
        {
            // Starts empty, not null.
            Equivalencies = new List<string>();
        }
    }
}
