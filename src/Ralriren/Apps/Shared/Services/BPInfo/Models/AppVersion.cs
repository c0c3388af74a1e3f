using Ralriren.Apps.Shared.Logging;
using Ralriren.Apps.Shared.Utilities;
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
  /// <summary>
  /// Major.Minor.Build version with the raw build and display strings kept alongside; -1 in all
  /// three parts marks an error.
  /// </summary>
  public class AppVersion
  {
    public string BuildString { get; set; }
    public string DisplayString { get; set; }
    public int Major { get; set; }
    public int Minor { get; set; }
    public int Build { get; set; }


    // Create a new AppVersion with the given values
    public AppVersion(int iMaj = 0, int iMin = 0, int iBui = 0)
    {
      Major = iMaj;
      Minor = iMin;
      Build = iBui;
    }


    // returns an AppVersion representing an error in getting the version data
    public static AppVersion ErrorAppVersion => new AppVersion(-1, -1, -1);


    // returns true if this AppVersion object is an error
    public bool IsError { get => Major == -1 && Minor == -1 && Build == -1; }


    // create an AppVersion object describing the current version of the app
    public static AppVersion GetCurrentAppVersion()
    {
      var sBuild = "";
      var sDisplay = "";

      try
      {
#if ANDROID
        var pInfo = new AndroidPackageInfo();
        sBuild = pInfo.Build;
        sDisplay = pInfo.Display;
#else
        sBuild = Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString;
        sDisplay = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString;
#endif
      }
      catch (Exception ex)
      {
        Logger.Error($"{nameof(GetCurrentAppVersion)}()", ex);
        return ErrorAppVersion;
      }

      // Parts missing from the display string stay 0, so "3.2" gives Major 3, Minor 2, Build 0.
      var rval = new AppVersion(0, 0, 0);

      rval.BuildString = sBuild;
      rval.DisplayString = sDisplay;

      // A missing display string or a non-numeric part such as "3.2-beta" gives ErrorAppVersion.
      // Parts past the third are ignored.
      try
      {
        var components = sDisplay.Split('.');
        switch (components.Length)
        {
          case 1:
            rval.Major = int.Parse(components[0]);
            break;
          case 2:
            rval.Major = int.Parse(components[0]);
            rval.Minor = int.Parse(components[1]);
            break;
          default:
            rval.Major = int.Parse(components[0]);
            rval.Minor = int.Parse(components[1]);
            rval.Build = int.Parse(components[2]);
            break;
        }
      }
      catch (Exception ex)
      {
        Logger.Error($"{nameof(GetCurrentAppVersion)}()", ex);
        return ErrorAppVersion;
      }

      return rval;
    }


    //less than operator
    public static bool operator <(AppVersion lhs, AppVersion rhs)
    {
      if (lhs.Major < rhs.Major)
        return true;

      if (lhs.Major == rhs.Major)
      {
        if (lhs.Minor < rhs.Minor)
          return true;

        if (lhs.Minor == rhs.Minor)
        {
          if (lhs.Build < rhs.Build)
            return true;
        }
      }
      
      return false;
    }


    //greater than operator
    public static bool operator >(AppVersion lhs, AppVersion rhs)
    {
      return rhs < lhs;
    }
  }
}
