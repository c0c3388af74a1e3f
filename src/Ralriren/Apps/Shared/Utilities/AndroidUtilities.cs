/*
 * Reads Android build and package details for the running app. AndroidUtilities compares the
 * device SDK level against a required level and gathers build fields into a string dictionary.
 * AndroidPackageInfo loads the app's own PackageInfo once, in its constructor, and exposes the
 * version name and version code, choosing the platform call that each API level supports.
 */
using Microsoft.Maui.Networking;
using Sentry.Maui;
using Android.OS;
using Android.Content.PM;

namespace Ralriren.Apps.Shared.Utilities
{
    public class AndroidUtilities
    {
        public static int ApiVersion { get => (int)Build.VERSION.SdkInt; }

        public static bool IsAtLeastAPILevel(int version)
        { 
            return ApiVersion >= version;
        }

        public static bool IsAtLeastAPILevel(BuildVersionCodes versionCode)
        {
#pragma warning disable CA1416 // Validate platform compatibility
            // Both sides are cast to int, so this is a plain numeric comparison and gives the same
            // result as IsAtLeastAPILevel(int) for the same level.
            return (int)Build.VERSION.SdkInt >= (int)versionCode;
#pragma warning restore CA1416 // Validate platform compatibility
        }

        public static Dictionary<string, string> LoggableDeviceInfo()
        {
            #pragma warning disable CA1416 // Validate platform compatibility
            return new Dictionary<string, string>
                {
                    ["Device"] = Android.OS.Build.Device,
                    ["Model"] = Android.OS.Build.Model,
                    ["Product"] = Android.OS.Build.Product,
                    ["User"] = Android.OS.Build.User,
                    ["SDK"] = Android.OS.Build.VERSION.SdkInt.ToString(),
                };
            #pragma warning restore CA1416
        }
    }

    public class AndroidPackageInfo
    {
        PackageInfo? packageInfo;

        public string Display => packageInfo!.VersionName!;
        /// <summary>
        /// On API 28 and above the long version code is read; below it the int VersionCode is used.
        /// Both are returned as strings.
        /// </summary>
        public string Build => (AndroidUtilities.IsAtLeastAPILevel(28)
                                    ? packageInfo!.LongVersionCode
                                    : packageInfo!.VersionCode)
                                .ToString();

        public AndroidPackageInfo()
        {
            PopulatePackageInfo();
        }

        void PopulatePackageInfo()
        {
            #pragma warning disable CA1416 // Validate platform compatibility
            var context = Android.App.Application.Context;

            // API 33 and above use the PackageInfoFlags overload and older levels use the
            // int-flags overload; both ask for flags 0. Running this in the constructor is what
            // lets Display and Build use null-forgiving access.
            packageInfo = AndroidUtilities.IsAtLeastAPILevel(33)
                ? context.PackageManager!.GetPackageInfo(context.PackageName!, PackageManager.PackageInfoFlags.Of(0))
                : context.PackageManager!.GetPackageInfo(context.PackageName!, 0);
            #pragma warning restore CA1416 // Validate platform compatibility
        }
    }
}
