namespace Ralriren.Apps.Shared.Services.BPInfo.Models;

/// <summary>
/// One of a student's addresses, such as "Home".
/// </summary>
public class StudentAddress
{
    public string AddressTitle { get; set; }
    public string Apt { get; set; }
    public int StreetNum { get; set; }
    public string StreetName { get; set; }
    public string Municipality { get; set; }
    public string Prov { get; set; }
    public string PC { get; set; }
    public string LocationID { get; set; }

    /// <summary>
    /// The address on one line, e.g. "4-25 Maple Grove Rd, Mississauga, ON X0X 0X0"; the apartment
    /// is left out when there is none.
    /// </summary>
    public string AddressValue =>
        (string.IsNullOrEmpty(Apt) ? "" : Apt + "-") + StreetNum + " " + StreetName + ", " + Municipality + ", " + Prov + " " + PC;
}
