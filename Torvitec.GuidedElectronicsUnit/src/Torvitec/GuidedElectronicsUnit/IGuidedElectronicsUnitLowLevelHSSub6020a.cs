/*
 * Declares the raw control surface of an HSSub6020a unit: firmware and PLL queries, 32-bit
 * register reads and writes by uint address (as in RegisterMapHSSub6020a), reset, board location
 * and health readings, and an IO enable switch.
 */
using ZennoVex.Nimbus;

namespace Torvitec.GuidedElectronicsUnit
{
    public interface IGuidedElectronicsUnitLowLevelHSSub6020a
    {
        #region M1 Methods
        FirmwareInformation GetFirmwareInfo();

        TdfPllStatus GetPllStatus();

        uint ReadRegister(uint address);
        void WriteRegister(uint address, uint data);

        void Reset();
        void ReadModifyWrite(uint address, uint data, uint mask);
        #endregion M1 Methods

        #region M1 Properties
        int Chassis { get; }

        string Descriptor { get; }

        string SerialNumber { get; }

        int Slot { get; }

        double DieTemp { get; }

        double VccInt { get; }

        double VccAux { get; }

        bool IsSimulated { get; }

        ControlState EnableIO { get; set; }
        #endregion M1 Properties

        #region M2 Methods
        /// <summary>
        /// Pairs with the EmStatus property below; together they are the members this interface
        /// adds beyond the HSSub9100 set.
        /// </summary>
        void ResetEmStatus();
        #endregion M2 Methods

        #region M2 Properties
        EmStatus EmStatus { get; }
        #endregion M2 Properties
    }
}
