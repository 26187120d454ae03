/*
 * Declares the start and stop calls for a host of the power monitor service.
 */
namespace PowerMonitorService
{
    public interface IPowerMonitorServiceHost
    {
        void Start();
        void Stop();
    }
}
