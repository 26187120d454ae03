/*
 * Lists settings for when something is opened, with NotSet as zero.
 */
namespace TALSADEX.DataContracts
{
    public enum PrismBehavior
    {
        NotSet = 0,
        OnlyOpen = 1,
        OpenFail = 2,
        OpenPassFail = 3,
        NeverOpen = 4
    }
}
