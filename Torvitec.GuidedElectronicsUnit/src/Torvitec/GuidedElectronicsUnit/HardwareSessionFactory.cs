/*
 * Shares one hardware session among many driver instances. Two maps, guarded by one lock, track
 * which session each resource name resolves to and which drivers use each session.
 * NewHardwareSession returns the stored session for a known name. Otherwise it opens a terHsi
 * session and joins an existing HardwareSession that already holds that terHsi object, or builds a
 * new T and initialises it. EndHardwareSession removes one driver, and when the last driver of a
 * session leaves, it resets and disposes the terHsi session and drops every name pointing to it.
 * Each New should therefore be paired with an End for the same driver and name.
 */
using System.Collections.Generic;
using ZennoVex.Nimbus;
using Syrario.Instruments.HighSpeed.SubsystemDriver;

namespace Torvitec.GuidedElectronicsUnit
{
    internal static class HardwareSessionFactory
    {
        /// <summary>
        /// Several names can map to the same session; the key is the resource name exactly as
        /// passed in.
        /// </summary>
        private static readonly Dictionary<string, HardwareSession> _resourceNameToHardwareSession =
            new Dictionary<string, HardwareSession>();

        /// <summary>
        /// Reference count by list: a session stays open while its list is non-empty.
        /// </summary>
        private static readonly Dictionary<HardwareSession, List<Driver>> _hardwareSessionToDriverSession =
            new Dictionary<HardwareSession, List<Driver>>();

        /// <summary>
        /// T needs a parameterless constructor so that a new session can be built with an object
        /// initializer.
        /// </summary>
        public static T NewHardwareSession<T>(Driver driverSession, string resourceName, bool simulated, bool reset)
            where T : HardwareSession, new()
        {
            lock (_componentLock)
            {
                if (_resourceNameToHardwareSession.ContainsKey(resourceName))
                {
                    // If the stored session is not a T, the cast gives null, the driver is not
                    // recorded and null is returned.
                    var foundHardwareSession = _resourceNameToHardwareSession[resourceName] as T;
                    List<Driver> foundDriverSessions;
                    if (foundHardwareSession != null &&
                        _hardwareSessionToDriverSession.TryGetValue(foundHardwareSession, out foundDriverSessions))
                        foundDriverSessions.Add(driverSession);
                    return foundHardwareSession;
                }

                HardwareSession hardwareSession = null;
                terHsi hardwareSessionTerHsiSession;
                // Simulated sessions pass the "simulate=true" option; only real sessions copy
                // firmware revision and manufacturer into the driver's session.
                if (simulated)
                {
                    hardwareSessionTerHsiSession = terHsi.CreateSession(resourceName, reset, "simulate=true");
                }
                else
                {
                    hardwareSessionTerHsiSession = terHsi.CreateSession(resourceName, reset);
                    driverSession.Session.InstrumentFirmwareRevision = hardwareSessionTerHsiSession.FirmwareRevision;
                    driverSession.Session.InstrumentManufacturer = hardwareSessionTerHsiSession.Manufacturer;
                }
                // If CreateSession returned a terHsi object already held by a tracked session, the
                // new name joins that session instead of wrapping the object a second time.
                foreach (var kvp in _hardwareSessionToDriverSession)
                {
                    var hs = kvp.Key;
                    if (hs.TerHsiSession != hardwareSessionTerHsiSession) continue;
                    kvp.Value.Add(driverSession);
                    hardwareSession = hs;
                    break;
                }

                if (hardwareSession == null)
                {
                    var driverSessions = new List<Driver>();
                    // The session is given its terHsi object and simulation flag, and registered
                    // with its first driver, before InitSession runs.
                    hardwareSession = new T {TerHsiSession = hardwareSessionTerHsiSession, IsSimulated = simulated};
                    driverSessions.Add(driverSession);
                    _hardwareSessionToDriverSession.Add(hardwareSession, driverSessions);
                    hardwareSession.InitSession();
                }

                // Cannot collide: the ContainsKey check above ran under the same lock.
                _resourceNameToHardwareSession.Add(resourceName, hardwareSession);
                return hardwareSession as T;
            }
        }

        /// <summary>
        /// Returns silently if the name is unknown, the session is not tracked, or this driver was
        /// never registered on it.
        /// </summary>
        public static void EndHardwareSession(Driver driverSession, string resourceName)
        {
            lock (_componentLock)
            {
                HardwareSession hardwareSession;
                if (!_resourceNameToHardwareSession.TryGetValue(resourceName, out hardwareSession))
                    return;
                List<Driver> driverSessions;
                if (!_hardwareSessionToDriverSession.TryGetValue(hardwareSession, out driverSessions))
                    return;
                if (!driverSessions.Remove(driverSession))
                    return;
                // Only the last driver to leave tears down the hardware session.
                if (driverSessions.Count == 0)
                {
                    _hardwareSessionToDriverSession.Remove(hardwareSession);
                    hardwareSession.TerHsiSession?.Reset();
                    hardwareSession.TerHsiSession?.Dispose();
                    // Every resource name of the session goes with it; while other drivers still
                    // share the session, the names stay so that their own end finds it.
                    foreach (var name in new List<string>(_resourceNameToHardwareSession.Keys))
                        if (_resourceNameToHardwareSession[name] == hardwareSession)
                            _resourceNameToHardwareSession.Remove(name);
                    hardwareSession = null;
                }
            }
        }

        /// <summary>
        /// One lock serialises both methods so that the two maps stay consistent.
        /// </summary>
        private static readonly object _componentLock = new object();
    }
}
