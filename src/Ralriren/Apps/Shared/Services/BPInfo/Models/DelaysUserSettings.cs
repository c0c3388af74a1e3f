/*
 * Holds a delays user's ID, user type and the school and route run IDs they subscribe to, plus
 * extension methods that classify a user type. The helpers decide which lists apply: every type
 * except TransportationAdmin has a school list, and only Parent has a route run list.
 */
using System;
using System.Collections.Generic;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  /// <summary>
  /// Delays subscriptions are relative to the client they are retreived from,
  /// but are used for filtering messages from the delays microservice that use
  /// process guids
  /// </summary>
  public class DelaysUserSettings
  {
    public Guid DelaysUserGuid { get; set; }
    public DelaysUserType DelaysUserType { get; set; }
    public List<Guid> SchoolSubscriptions { get; set; }
    public List<Guid> RouteRunSubscriptions { get; set; }

    public DelaysUserSettings()
    {
      DelaysUserGuid = Guid.Empty;
      // The property is still zero when this runs, so subtracting one sets its underlying value to
      // -1 until a real type is assigned.
      DelaysUserType = DelaysUserType - 1;
      RouteRunSubscriptions = new List<Guid>();
      SchoolSubscriptions = new List<Guid>();
    }

    /// <summary>
    /// Null or any object that is not a DelaysUserSettings returns false before the cast, so the
    /// cast cannot throw.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null || !(obj is DelaysUserSettings))
        return false;

      var op = (DelaysUserSettings)obj;

      return DelaysUserGuid == op.DelaysUserGuid
        && DelaysUserType == op.DelaysUserType
        && SchoolSubscriptions == op.SchoolSubscriptions
        && RouteRunSubscriptions == op.RouteRunSubscriptions;
    }
  }

  public static class DelaysUserTypeHelper 
  {
    public static bool IsTranspAdmin(this DelaysUserType type) { return type == DelaysUserType.TransportationAdmin; }
    public static bool IsSchoolAdmin(this DelaysUserType type) { return type == DelaysUserType.SchoolAdmin; }
    public static bool IsParent(this DelaysUserType type) { return type == DelaysUserType.Parent; }
    public static bool HasSchoolList(this DelaysUserType type) { return !IsTranspAdmin(type); }
    public static bool HasRouteRunList(this DelaysUserType type) { return IsParent(type); }
  }
}
