/*
 * Options for PRISM behaviour, stored in PrismRequestedAction.Behavior.
 */
namespace TALSADEX.Core.Models.Actions
{
    public enum PrismBehavior
    {
        NotSet, //default value
        OnlyOpen,
        OpenFail,
        OpenPassFail,
        NeverOpen
    }
}
