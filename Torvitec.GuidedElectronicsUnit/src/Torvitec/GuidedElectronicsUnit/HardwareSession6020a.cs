/*
 * Configures the shared session base for the 6020A module and exposes it through two interfaces.
 * The constructor fills the identity, register-address and ADC settings that InitSession,
 * LoadFirmware and the monitor properties read, taking most values from RegisterMapHSSub6020a. The
 * low-level interface members forward to the protected base helpers, while the IDA emulator
 * members read and write fixed addresses directly. SetDefaults, which runs after a firmware load
 * and on Reset, switches the emulator off.
 */
using System;
using System.Threading;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Provides an interface for configuring and using the 6020A module.
    /// </summary>
    internal class HardwareSession6020a : HardwareSession, IGuidedElectronicsUnitLowLevelHSSub6020a, IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator
    {
        /// <summary>
        /// ApplicationConstant must equal the upper 16 bits read from the constant register, or
        /// InitSession rejects the device; AdcBitCount 10 sets the 2^10 divisor used by DieTemp,
        /// VccInt and VccAux.
        /// </summary>
        public HardwareSession6020a()
        {
            this.ApplicationConstant = 0x4c01;            
            this.ApplicationPrefix = @"GEU";
            this.ChipId = @"L1";
            this.AdcBitCount = 10;
            this.WordSwap = false;
            this.ExpectedApplicationId = RegisterMapHSSub6020a.ExpectedAppID;
            this.ExpectedCustomerId = RegisterMapHSSub6020a.ExpectedCustID;
            this.ExpectedRevisionId = RegisterMapHSSub6020a.ExpectedRevID;
            this.RegisterConstant = RegisterMapHSSub6020a.TER_LB__FPGA_CONST;
            this.RegisterApplicationCustomerId = RegisterMapHSSub6020a.TER_LB__APP_CUST_ID;
            this.RegisterRevisionId = RegisterMapHSSub6020a.TER_LB__REV_ID;
            this.RegisterPllStatus = RegisterMapHSSub6020a.TER_LB__PLL;
            this.RegisterVccIntDieTemp = RegisterMapHSSub6020a.TER_LB__VCCINT_DT;
            this.RegisterVccAux = RegisterMapHSSub6020a.TER_LB__VCCAUX;
        }
        /// <summary>
        /// Both properties return this object, so callers reach the same session and the same lock
        /// through either interface.
        /// </summary>
        public IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator IdaEmulator { get { return this; } }
        public IGuidedElectronicsUnitLowLevelHSSub6020a LowLevel { get { return this; } }

        protected override void GetInitialDefaults()
        {
            base.GetInitialDefaults();
        }
        /// <summary>
        /// Calls the base hook first, then clears the IDA control bit, so each firmware load and
        /// each Reset leaves the emulator disabled.
        /// </summary>
        protected override void SetDefaults()
        {
            base.SetDefaults();

            IdaEmulator.Control = ControlState.Disabled;
        }


        /// <summary>
        /// Only bit 0 is involved: the getter reports Enabled when it is set, and the setter copies
        /// the low bit of value's numeric form into it through ReadModifyWrite, leaving the other
        /// bits unchanged.
        /// </summary>
        ControlState IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Control
        {
            get
            {
                // 0x00220138 - "IDA Control Status"
                if (IsBitSet(ReadRegister(0x220138), 0))
                    return ControlState.Enabled;
                return ControlState.Disabled;
            }
            set
            {
                // 0x00220138 - "IDA Control Status"
                ReadModifyWrite(0x220138, Convert.ToUInt32(value), 0x1);
            }
        }
        /// <summary>
        /// Passes the raw 32-bit word to IdaStatus without masking.
        /// </summary>
        IdaStatus IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Status
        {
            get
            {
                // 0x00220204 - "IDA Status"
                return new IdaStatus(ReadRegister(0x00220000 + 0x204));
            }
        }
        /// <summary>
        /// The address expression evaluates to 0x280000, the same register SendMessage uses as the
        /// GSKW transmit bit register.
        /// </summary>
        uint IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator.Version
        {
            get
            {
                // 0x00280000 - "Wrapper Version"
                return ReadRegister(0x28 * 0x10000 + 0 * 0x10);
            }
        }

        /// <summary>
        /// This and the following members up to DieTemp, VccInt and VccAux only forward to the
        /// base; the identity properties go through TerHsiSession.
        /// </summary>
        bool IGuidedElectronicsUnitLowLevelHSSub6020a.IsSimulated
        {
            get
            {
                return IsSimulated;
            }
        }
        int IGuidedElectronicsUnitLowLevelHSSub6020a.Chassis
        {
            get { return Chassis; }
        }
        string IGuidedElectronicsUnitLowLevelHSSub6020a.Descriptor
        {
            get { return Descriptor; }
        }
        string IGuidedElectronicsUnitLowLevelHSSub6020a.SerialNumber
        {
            get { return SerialNumber; }
        }
        int IGuidedElectronicsUnitLowLevelHSSub6020a.Slot
        {
            get { return Slot; }
        }

        /// <summary>
        /// Runs the overridden SetDefaults, which disables the IDA emulator; the firmware is not
        /// reloaded.
        /// </summary>
        void IGuidedElectronicsUnitLowLevelHSSub6020a.Reset()
        {
            Reset();
        }
        FirmwareInformation IGuidedElectronicsUnitLowLevelHSSub6020a.GetFirmwareInfo()
        {
            return GetFirmwareInfo();
        }
        TdfPllStatus IGuidedElectronicsUnitLowLevelHSSub6020a.GetPllStatus()
        {
            return GetPllStatus();
        }
        uint IGuidedElectronicsUnitLowLevelHSSub6020a.ReadRegister(uint address)
        {
            return ReadRegister(address);
        }
        void IGuidedElectronicsUnitLowLevelHSSub6020a.ReadModifyWrite(uint address, uint data, uint mask)
        {
            ReadModifyWrite(address, data, mask);
        }
        void IGuidedElectronicsUnitLowLevelHSSub6020a.WriteRegister(uint address, uint data)
        {
            WriteRegister(address, data);
        }
        Double IGuidedElectronicsUnitLowLevelHSSub6020a.DieTemp
        {
            get { return DieTemp; }
        }
        Double IGuidedElectronicsUnitLowLevelHSSub6020a.VccInt
        {
            get { return VccInt; }
        }
        Double IGuidedElectronicsUnitLowLevelHSSub6020a.VccAux
        {
            get { return VccAux; }
        }

        /// <summary>
        /// The getter tests bit 0; the setter writes the whole register instead of a single bit,
        /// writing 0 when value's numeric form is nonzero and 1 otherwise, which clears every other
        /// bit.
        /// </summary>
        ControlState IGuidedElectronicsUnitLowLevelHSSub6020a.EnableIO
        {
            get
            {
                CallLoggingHelper.FunctionStart(GetType(), "getEnableIO");
                ControlState retVal = ControlState.Disabled;
                try
                {
                    // 0x00220140 - "Alt DIO Control"
                    // Bit - "Enable_IO"
                    retVal = IsBitSet(ReadRegister(0x220140), 0) ? ControlState.Enabled : ControlState.Disabled;
                    return retVal;
                }
                finally
                {
                    CallLoggingHelper.FunctionEnd(GetType(), "getEnableIO", retVal);
                }
            }
            set
            {
                CallLoggingHelper.FunctionStart(GetType(), "setEnableIO", "value", value);
                try
                {
                    // 0x00220140 - "Alt DIO Control"
                    // Bit - "Disable_IO"
                    WriteRegister(0x220140, Convert.ToBoolean(value) ? (uint)0 : (uint)1);
                }
                finally
                {
                    CallLoggingHelper.FunctionEnd(GetType(), "setEnableIO");
                }
            }
        }

        /// <summary>
        /// 0x220200 + 0x4 is 0x220204, the same address IDA Status reads; the raw word is wrapped
        /// in EmStatus.
        /// </summary>
        EmStatus IGuidedElectronicsUnitLowLevelHSSub6020a.EmStatus
        {
            get
            {
                return new EmStatus(ReadRegister(0x220200 + 0x4));
            }
        }
        /// <summary>
        /// Writes zero to the whole status register, then blocks the calling thread for one second;
        /// componentLock has already been released before the sleep.
        /// </summary>
        void IGuidedElectronicsUnitLowLevelHSSub6020a.ResetEmStatus()
        {
            //0x00220204 - "EM Status"
            WriteRegister(0x220200 + 0x4, (uint)0);
            Thread.Sleep(1000);
        }
    }
}
