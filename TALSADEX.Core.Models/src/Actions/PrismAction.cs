/*
 * PRISM step to perform; Undefined is the zero default value.
 */
namespace TALSADEX.Core.Models.Actions
{
    public enum PrismAction
    {
        Undefined,
        StartOperation,
        CompleteOperation,
        SendToPrism
    }
}
