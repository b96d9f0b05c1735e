/*
 * Request states 0 to 2; an unset value reads as PendingRequest.
 */
namespace FieldSeeker.Enums
{
    public enum ServiceRequestType
    {
        PendingRequest = 0,
        AcceptedRequest = 1,
        RectifiedRequest = 2
        
    }
}
