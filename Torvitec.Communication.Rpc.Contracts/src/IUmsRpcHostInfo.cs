namespace Torvitec.Communication.Rpc
{
    /// <summary>
    /// The metadata that ExportRpcHostAttribute exposes to MEF importers of IUmsRpcHost.
    /// </summary>
    public interface IUmsRpcHostInfo
    {
    }
}
