/*
 * Declares the raw control surface of an HSSub9100 unit, with the same firmware, PLL, register,
 * reset, location, health and IO-enable members as the HSSub6020a interface.
 */
using ZennoVex.Nimbus;

namespace Torvitec.GuidedElectronicsUnit
{
    public interface IGuidedElectronicsUnitLowLevelHSSub9100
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

        #region PXIE Methods
        /// <summary>
        /// The one member the HSSub9100 adds, in place of the EM status pair.
        /// </summary>
        AuroraStatus GetAuroraStatus();
        #endregion PXIE Methods
    }
}
