/*
 * Declares image formats and activity result codes: OK -1, canceled 0.
 */
using UnityEngine;

public enum AndroidCameraImageFormat {
	JPG,
	PNG
} ;

public enum AdroidActivityResultCodes {
	RESULT_OK  		= -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1
}
