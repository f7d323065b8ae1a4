/*
 * Declares enums for settings and results: yes/no, camera capture type, in-app product kinds,
 * license check results, permission states (granted 0, denied -1), plus-button annotation and
 * size, push notification service choice, and event and social-provider codes numbered from 1.
 * None of them carries logic.
 */
using UnityEngine;


public enum AN_Bool {
    Yes,
    No
}

public enum AN_CameraCaptureType  {
	Thumbnail,
	FullSizePhoto
}





public enum AN_InAppType {
	Consumable,
	NonConsumable,
	Subscription
}
public enum AN_LicenseRequestResult {
	RESULT_LICENSED, 
	RESULT_RETRY,
	RESULT_NOT_LICENSED,
	ERROR_CHECK_IN_PROGRESS,
	ERROR_INVALID_PACKAGE_NAME,
	ERROR_INVALID_PUBLIC_KEY,
	ERROR_MISSING_PERMISSION,
	ERROR_NON_MATCHING_UID,
	ERROR_NOT_MARKET_MANAGED,
	ERROR_UNKNOWN
}
public enum AN_PermissionState {
		PERMISSION_GRANTED 		=  0,
		PERMISSION_DENIED  		= -1
}
public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE,
	ANNOTATION_INLINE
}
public enum AN_PlusBtnSize {
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}
public enum AN_PushNotificationService
{
	Google,
	OneSignal,
	Parse
}

public enum AN_SoomlaEventType
{
    SOOMLA_EVENT_STARTED = 1,
    SOOMLA_EVENT_FINISHED = 2,
    SOOMLA_EVENT_CNACELED = 3,
    SOOMLA_EVENT_FAILED = 4,
}

public enum AN_SoomlaSocialProvider 
{
	FACEBOOK = 1,
	TWITTER = 2,
	GOOGLE = 3,
	INSTAGRAM = 4,
}
