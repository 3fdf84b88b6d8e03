/*
 * Button combinations a message box can offer, from OK to RetryCancel.
 */
namespace SMART.GeometryExtractor.Helpers
{
    public enum MessageBoxTypes
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}
