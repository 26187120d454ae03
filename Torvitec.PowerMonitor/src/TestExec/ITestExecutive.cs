/*
 * Declares operator access levels and an internal contract for querying socket status, pausing and
 * stopping.
 */
namespace TestExec
{
    public enum AccessLevels
    {
        Administrator,
        Operator
    }
    interface ITestExecutive
    {
        Socket GetSocketStatus(PowerMonitorService.Socket data);
        void Pause();
        void Stop();
    }
}
