/*
 * Defines integer codes for leaderboard scopes, invitation replies, match data delivery, match
 * kinds, photo sizes, connection state, time spans and turn-based outcomes and statuses.
 */
using UnityEngine;


/// <summary>
/// FRIENDS is 0 and GLOBAL is 1, the reverse of GPCollectionType.
/// </summary>
public enum GK_CollectionType : int  {
	GLOBAL	= 1,
	FRIENDS	= 0
}

public enum GK_InviteRecipientResponse : int  {
	Accepted			= 0,
	Declined			= 1,
	Failed				= 2,
	Incompatible		= 3,
	UnableToConnect		= 4,
	NoAnswer			= 5
}

public enum GK_MatchSendDataMode : int  {
	RELIABLE	= 0,
	UNRELIABLE	= 1
}

public enum GK_MatchType : int  {
	TurnBased	= 0,
	RealTime	= 1
}

public enum GK_PhotoSize : int  {
	GKPhotoSizeSmall	= 0,
	GKPhotoSizeNormal	= 1
}

public enum GK_PlayerConnectionState : int  {
	Unknown			= 0,
	Connected		= 1,
	Disconnected	= 2
}

/// <summary>
/// Same values as GPBoardTimeSpan: TODAY 0, WEEK 1, ALL_TIME 2.
/// </summary>
public enum GK_TimeSpan : int  {
	ALL_TIME	= 2,
	WEEK		= 1,
	TODAY		= 0
}

public enum GK_TurnBasedMatchOutcome : int  {
	None			= 0,
	Quit			= 1,
	Won				= 2,
	Lost			= 3,
	Tied			= 4,
	TimeExpired		= 5,
	First			= 6,
	Second			= 7,
	Third			= 8,
	Fourth			= 9
}

public enum GK_TurnBasedMatchStatus : int  {
	Unknown		= 0,
	Open		= 1,
	Ended		= 2,
	Matching	= 3
}

public enum GK_TurnBasedParticipantStatus : int  {
	Unknown		= 0,
	Invited		= 1,
	Declined	= 2,
	Matching	= 3,
	Active		= 4,
	Done		= 5
}
