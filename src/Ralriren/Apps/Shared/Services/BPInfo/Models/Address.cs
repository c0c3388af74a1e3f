/*
 * Plain postal address record with a type and the street, apartment, municipality, province and
 * postal code parts, all held as strings.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class Address
  {
    public string Type { get; set; }
    public string StreetNumber { get; set; }
    public string StreetName { get; set; }
    public string Apartment { get; set; }
    public string Municipality { get; set; }
    public string Province { get; set; }
    public string PostalCode { get; set; }
  }
}
