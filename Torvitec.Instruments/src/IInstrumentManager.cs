namespace Torvitec.Instruments
{
    /// <summary>
    /// The instrument manager that IRpcInstrumentManagerHost extends.
    /// </summary>
    public interface IInstrumentManager
    {
    }
}
