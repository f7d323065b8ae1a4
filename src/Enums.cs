/// <summary>
/// Declares request states, genders numbered from 1, HTTP methods, permission statuses, profile
/// image sizes and request action types.
/// </summary>
public enum FB_AppRequestState
{	
	Pending			= 0,
	Deleted			= 1
}

public enum FB_Gender
{
	
	Male		= 1, 
	Female		= 2
}

public enum FB_HttpMethod
{
	GET,
	POST,
	DELETE
}

public enum FB_PermissionStatus
{
	Granted = 0,
	Declined = 1
}

public enum FB_ProfileImageSize
{
	large = 0,
	normal = 1,
	small = 2,
	square = 3
}

public enum FB_RequestActionType {
	Send 		= 0,
	AskFor		= 1,
	Turn		= 2,
	Undefined   = 3
}
