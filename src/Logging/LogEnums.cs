/*
 * Declares two enums, one for a call's direction and one for its result.
 */
namespace CALRIBEX.LANVARO.Integration.Logging
{
    public enum CallDirection
    {
        Incoming,
        Outgoing
    }
    public enum ResultStatus
    {
        Success,
        Failure
    }
}
