/*
 * Describes a client endpoint: its two URLs, bilingual consortium name and greeting, expiry hours,
 * status and the OneSignal app ID used for delays.
 */
namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  public class ClientEndpoint
  {
    /// <summary>
    /// Create empty ClientEndpoint
    /// </summary>
    public ClientEndpoint()
    {
      // Every string starts empty rather than null, and the status starts as UnknownError, so an
      // endpoint that is never filled in keeps that status until one is set.
      ClientEndpointUrl = "";
      ClientEndpointUrlNew = "";
      ConsortiumFriendlyNameEN = "";
      ConsortiumFriendlyNameFR = "";
      ExpiryHours = 48;   //have to pick something
      GreetingMessageEN = "";
      GreetingMessageFR = "";
      EndpointStatus = ClientStatus.UnknownError;
      DelaysOneSignalAppID = "";
    }

    //
    // properties and accessors
    //
    public string ClientEndpointUrl { get; set; }
    public string ClientEndpointUrlNew { get; set; }
    public string ConsortiumFriendlyNameEN { get; set; }
    public string ConsortiumFriendlyNameFR { get; set; }
    public int ExpiryHours { get; set; }
    public string GreetingMessageEN { get; set; }
    public string GreetingMessageFR { get; set; }
    public ClientStatus EndpointStatus { get; set; }
    public string DelaysOneSignalAppID { get; set; }
    /// <summary>
    /// Passes the English and French texts to Translator.Lookup on every read, so changing either
    /// stored property changes what these two properties return.
    /// </summary>
    public string ConsortiumFriendlyNameLocalized { get => Translator.Lookup(ConsortiumFriendlyNameEN, ConsortiumFriendlyNameFR); }
    public string GreetingMessageLocalized { get => Translator.Lookup(GreetingMessageEN, GreetingMessageFR); }
  }
}
