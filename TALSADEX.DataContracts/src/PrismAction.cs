/*
 * Lists actions that can be requested of Prism, with Undefined as zero.
 */
namespace TALSADEX.DataContracts
{
    public enum PrismAction
    {
        Undefined = 0,
        StartOperation = 1,
        CompleteOperation = 2,
        SendToPrism = 3
    }
}
