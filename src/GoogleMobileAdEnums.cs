/*
 * Defines integer codes for banner ad sizes and in-app purchase resolution outcomes.
 */
using UnityEngine;


public enum GADBannerSize : int  {
	BANNER				= 1,
	SMART_BANNER		= 2,
	FULL_BANNER			= 3,
	LEADERBOARD			= 4,
	MEDIUM_RECTANGLE	= 5
}

public enum GADInAppResolution : int  {
	RESOLUTION_SUCCESS			= 0,
	RESOLUTION_FAILURE			= 1,
	RESOLUTION_INVALID_PRODUCT	= 2,
	RESOLUTION_CANCELLED		= 3
}
