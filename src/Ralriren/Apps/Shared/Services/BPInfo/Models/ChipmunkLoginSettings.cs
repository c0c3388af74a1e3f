namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  /// <summary>
  /// Login options for a client. Up to three Azure AD SSO buttons, each with its own application
  /// and tenant ID, plus one generic OIDC provider.
  /// </summary>
  public class ChipmunkLoginSettings
  {
    public bool EmailLoginEnabled { get; set; }        // is normal email login enabled

    public bool SSO1Enabled { get; set; }              // only applies when client uses azure B2C for SSO
    public string ApplicationID1 { get; set; }         // application ID used in OAUTH with Azure AD
    public string TenantID1 { get; set; }              // tenant ID used in OAUTH with Azure AD
    public string SSO1ButtonText { get; set; }         // button text for the first option

    /// <summary>
    /// Slots 2 and 3 follow the same pattern as slot 1.
    /// </summary>
    public bool SSO2Enabled { get; set; }
    public string ApplicationID2 { get; set; }
    public string TenantID2 { get; set; }
    public string SSO2ButtonText { get; set; }

    public bool SSO3Enabled { get; set; }
    public string ApplicationID3 { get; set; }
    public string TenantID3 { get; set; }
    public string SSO3ButtonText { get; set; }

    public bool OidcEnabled { get; set; }              // pure oidc compatible SSO
    public string OidcClientID { get; set; }           // basic client id needed for retrieving token
    public string OidcAuthorityUrl { get; set; }       // authority base url
  }
}
