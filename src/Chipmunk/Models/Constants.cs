/*
 * Holds the app's fixed identifiers, rating defaults, notification tag keys and API endpoint
 * settings, and exposes some of them through instance properties so the class can act as an
 * IAppInfo. Callers reach it through Get, and every property reads a static or const field, so all
 * instances report the same values.
 */
using System;
using Ralriren.Apps.Shared;
using IAppInfo = Ralriren.Apps.Shared.IAppInfo;

namespace Chipmunk.Models
{
	public class Constants : IAppInfo
	{
		public const string androidPackageName = "com.example.parent"; //Android

		/// <summary>
		/// Static and not readonly, so assigning it changes ApplicationGuid for every instance at
		/// once.
		/// </summary>
		public static Guid mApplicationGuid = new Guid("00000000-0000-0000-0000-000000000000");
		public const string iOSApplicationId = "id0000000000";

		public const int AppRatingCountdownDefaultValue = 3;
		public const int AppRatingIterationCounterDefaultValue = 5;

		public static string OneSignal_UniversalAppId = "ONESIGNAL_APP_ID";

		public static string OneSignalTag_SubscriberGuid = "subscriberguid";
		public static string OneSignalTag_DistrictID = "districtid";

		private const string mServiceName = "Chipmunk";

		/// <summary>
		/// Builds a new instance on each call; this is cheap because instances hold no state of
		/// their own.
		/// </summary>
		public static Constants Get
		{
			get
			{
				return new Constants();
			}
		}

		public string ServiceName
		{
			get
			{
				return mServiceName;
			}
		}
				
		public Guid ApplicationGuid
		{
			get
			{
				return Constants.mApplicationGuid;
			}
		}
				
		/// <summary>
		/// Mutable static, so a reassignment changes ClientEndpointAPI for all instances.
		/// </summary>
		public static string mClientEndpointAPI = "https://appapi.example";	

		public string ClientEndpointAPI
		{
			get
			{ 
				return mClientEndpointAPI;
			}
		}
		public const string mRestPath = "Rest";

		public string RestPath
		{
			get
			{
				return mRestPath;
			}
		}		
	}

	public class OneSignalConstants
	{
		public static string OneSignalTag_ETANotificationTime = "etatime";
		public static string OneSignalTag_AlertNotifications = "alertnotifications";
		/// <summary>
		/// Same text as Constants.OneSignalTag_SubscriberGuid, but a separate field, so editing one
		/// leaves the other unchanged.
		/// </summary>
		public static string OneSignalTag_SubscriberGuid = "subscriberguid";
		public static string OneSignalTag_SchoolStopNotifications = "schoolstopnotifications";
	}
}
