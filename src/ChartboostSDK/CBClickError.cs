/*
 * Reasons a click can fail: an invalid or unrecognised URI, an age gate failure, or an internal
 * error.
 */
namespace ChartboostSDK
{
	public enum CBClickError
	{
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}
}
