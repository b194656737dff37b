/*
 * Sends analytics events as HTTP form posts. Every event carries its name, the device identifier,
 * and the bundle identifier and version from AppDataContainer, followed by caller parameters and
 * then extension parameters. Track and TrackSystemInformation both end in TrackWithExtension.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracking request.
/// </summary>
public static class EventTracking {

	/// <summary>
	/// Action=LOG_EVENT appears in the query string and is also sent again as a form field.
	/// </summary>
	public 	const	string	trackingURL = "https://www.tracking-service.example/connecteurs/api.asp?Action=LOG_EVENT";

	public 	static	void 	Track		(string eventName, params KeyValuePair<string, string>[] parameters)
	{
		// The extension array is empty here, since no extension arguments are passed.
		TrackWithExtension (eventName, parameters);
	}

	public 	static	void 	TrackWithExtension		(string eventName, KeyValuePair<string, string>[] parameters, params KeyValuePair<string, string>[] parametersExtension)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("Action"			, "LOG_EVENT");
		form.AddField ("EVENT_NAME"	 	, eventName);		
		form.AddField ("UDID"			, SystemInfo.deviceUniqueIdentifier);
		// AppDataContainer creates itself if needed; until its Setup runs, these values are empty
		// strings.
		form.AddField ("BUNDLE_ID"	 	, AppDataContainer.bundleIdentifier);
		form.AddField ("BUNDLE_VERSION" , AppDataContainer.bundleVersion);

		for (int i = 0; i < parameters.Length; i++) {
			form.AddField (parameters[i].Key, parameters[i].Value);
		}

		for (int i = 0; i < parametersExtension.Length; i++) {
			form.AddField (parametersExtension[i].Key, parametersExtension[i].Value);
		}

		// The request is started but not kept, so no response or error is read.
		new WWW(trackingURL, form);

	}

	public 	const	string	eventTrackSystemInformationName = "SYSTEM_INFORMATION";

	public	static	void 	TrackSystemInformation ()
	{
		// Numeric and boolean values are sent as their ToString text.
		Track (eventTrackSystemInformationName, 
		       new KeyValuePair<string, string>("DEVICE_MODEL"			, SystemInfo.deviceModel),
		       new KeyValuePair<string, string>("DEVICE_NAME"			, SystemInfo.deviceName),
		       new KeyValuePair<string, string>("DEVICE_TYPE"			, SystemInfo.deviceType.ToString ()),
		       new KeyValuePair<string, string>("OPERATING_SYSTEM"		, SystemInfo.operatingSystem),
		       new KeyValuePair<string, string>("MEMORY_SIZE"			, SystemInfo.systemMemorySize.ToString ()),
		       new KeyValuePair<string, string>("PROCESSOR_TYPE"		, SystemInfo.processorType),
		       new KeyValuePair<string, string>("PROCESSOR_COUNT"		, SystemInfo.processorCount.ToString ()),
		       new KeyValuePair<string, string>("ACCELEROMETER_SUPPORT"	, SystemInfo.supportsAccelerometer.ToString ()),
		       new KeyValuePair<string, string>("GYROSCOPE_SUPPORT"		, SystemInfo.supportsGyroscope.ToString ()),
		       new KeyValuePair<string, string>("LOCATION_SUPPORT"		, SystemInfo.supportsLocationService.ToString ()),
		       new KeyValuePair<string, string>("VIBRATION_SUPPORT"		, SystemInfo.supportsVibration.ToString ()));
	}
}
