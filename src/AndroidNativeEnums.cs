/*
 * Defines integer-backed codes for in-app purchases, camera capture, share buttons, activity
 * results, push services, permissions, license checks, dialogs and months, with most values pinned
 * explicitly so casts to and from int stay fixed.
 */
using UnityEngine;


public enum AN_InAppType : int  {
	Consumable		 = 0,
	NonConsumable	 = 1,
	Subscription	 = 2
}

public enum AN_CameraCaptureType : int  {
	Thumbnail		 = 0,
	FullSizePhoto	 = 1
}

public enum AN_PlusBtnSize : int  {
	SIZE_SMALL	= 0,
	SIZE_MEDIUM = 1,
	SIZE_TALL	= 2,
	SIZE_STANDARD	= 3
}

public enum AN_PlusBtnAnnotation : int  {
	ANNOTATION_NONE	   = 0,
	ANNOTATION_BUBBLE  = 1,
	ANNOTATION_INLINE  = 2
};

/// <summary>
/// RESULT_OK is -1 and RESULT_CANCELED is 0; the shift on RESULT_FIRST_USER just yields 1.
/// </summary>
public enum AdroidActivityResultCodes : int  {
	RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = (1 << 0)
};

public enum AN_PushNotificationService : int  {
	Google = 0,
	OneSignal = 1,
	Parse = 2
}

/// <summary>
/// Yes is 0 and No is 1, the reverse of converting a C# bool to an int.
/// </summary>
public enum AN_Bool : int  {
	Yes = 0,
	No = 1,
}

public enum AN_PermissionState : int  {
	PERMISSION_GRANTED	= 0,
	PERMISSION_DENIED   = -1
}

public enum AN_LicenseRequestResult : int  {
	RESULT_LICENSED				  = 0x0,
	RESULT_RETRY                  = 0x1,
	RESULT_NOT_LICENSED           = 0x2,
	ERROR_CHECK_IN_PROGRESS       = 0x3,
	ERROR_INVALID_PACKAGE_NAME    = 0x4,
	ERROR_INVALID_PUBLIC_KEY      = 0x5,
	ERROR_MISSING_PERMISSION      = 0x6,
	ERROR_NON_MATCHING_UID        = 0x7,
	ERROR_NOT_MARKET_MANAGED      = 0x8,
	ERROR_UNKNOWN                 = 0x9
};

public enum AndroidCameraImageFormat : int  {
	JPG	= 0,
	PNG	= 1
}

public enum AndroidDialogResult : int  {
	YES			= 0,
	NO			= 1,
	RATED		= 2,
	REMIND		= 3,
	DECLINED	= 4,
	CLOSED		= 5
}

/// <summary>
/// Months are zero-based: JANUARY is 0 and DECEMBER is 11.
/// </summary>
public enum AndroidMonth : int  {
	JANUARY		= 0,
	FEBRUARY	= 1,
	MARCH		= 2,
	APRIL		= 3,
	MAY			= 4,
	JUNE		= 5,
	JULY		= 6,
	AUGUST		= 7,
	SEPTEMBER	= 8,
	OCTOBER		= 9,
	NOVEMBER	= 10,
	DECEMBER	= 11
}
