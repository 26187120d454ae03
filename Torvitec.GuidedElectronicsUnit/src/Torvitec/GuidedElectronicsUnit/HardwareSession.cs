/*
 * Provides the shared base for a driver session on a local-bus instrument reached through a terHsi
 * handle. InitSession reads identity registers and compares them with the expected IDs a subclass
 * stores in the protected properties; when they differ, it loads a firmware file whose path comes
 * from the registry and those IDs, then runs the virtual default hooks. All register access goes
 * through ReadRegister, WriteRegister, ReadModifyWrite or the 16-bit helpers, and each of these
 * holds componentLock around its bus call. SendMessage, ReadMessage, ReadAllMessages and
 * WaitForMsg move words through per-interface SDLC FIFO registers, and DieTemp, VccInt and VccAux
 * scale ADC fields into readings. TerHsiSession and the register-address and expected-ID
 * properties must be set before any of this runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Syrario.Instruments.HighSpeed.SubsystemDriver;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Subclasses supply the register addresses, expected IDs, chip name and ADC width in their
    /// constructors; the base methods read these values but never set them.
    /// </summary>
    public abstract class HardwareSession
    {
        #region Protected Members
        /// <summary>
        /// Bit positions within the PLL status register that GetPllStatus extracts.
        /// </summary>
        protected const int auroraBusClkLockedBitIndex = 18;
        protected const int localBusPllLockedBitIndex = 17;
        protected const int pxiePllLockedBitIndex = 16;
        protected const int pxiePllEnableBitIndex = 0;
        /// <summary>
        /// Transmit FIFO capacities, counted in the 32-bit words SendMessage writes, against which
        /// its free-space check is made; each interface has its own constant.
        /// </summary>
        protected const int gsTxFifoSize = 4096;
        protected const int imuTxFifoSize = 4096;
        protected const int edaAcsTxFifoSize = 4096;
        protected const int edaAptTxFifoSize = 4096;
        /// <summary>
        /// Handle to the instrument; the identity properties and every register helper dereference
        /// it, so it must be assigned before first use.
        /// </summary>
        internal terHsi TerHsiSession { get; set; }
        internal bool IsSimulated { get; set; }
        /// <summary>
        /// Firmware is loaded only when the identity check fails; a device that already reports the
        /// expected IDs keeps its current state, and GetInitialDefaults and SetDefaults are not
        /// called for it.
        /// </summary>
        internal void InitSession()
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                uint cid = 0;
                bool targetDeviceIsNotPreviouslyLoadedWithLatestFW = false;
                try
                {
                    // The identity constant is read from the Upper half, which is the register's
                    // own address; a bus error here is not fatal but marks the device for loading.
                    cid = ReadRegister16(RegisterConstant, RegisterHalf.Upper);
                }
                catch
                {
                    targetDeviceIsNotPreviouslyLoadedWithLatestFW = true;
                }

                // A value of 0, which is also what remains after a failed read, or 0xFACE leads to
                // a firmware load rather than a rejection.
                if (cid == 0 || cid == 0xFACE)
                {
                    targetDeviceIsNotPreviouslyLoadedWithLatestFW = true;
                }
                else
                {
                    // Any other value that differs from ApplicationConstant means a different kind
                    // of device, and initialization stops with an exception instead of loading
                    // firmware onto it.
                    if (cid != ApplicationConstant)
                    {
                        throw new InvalidOperationException("Invalid Target device.");
                    }

                    uint ciddata = ReadRegister(RegisterApplicationCustomerId);
                    uint rid = ReadRegister(RegisterRevisionId);

                    // The combined ID register holds the customer ID in bits 0–15 and the
                    // application ID in bits 16–31; for example 0xABCD1234 gives customer 0x1234
                    // and application 0xABCD, and a mismatch in either ID or in the revision
                    // triggers a load.
                    targetDeviceIsNotPreviouslyLoadedWithLatestFW
                        = ((ciddata & 0xFFFF) != ExpectedCustomerId
                        || ((ciddata >> 16) & 0xFFFF) != ExpectedApplicationId || rid != ExpectedRevisionId);
                }
                if (targetDeviceIsNotPreviouslyLoadedWithLatestFW)
                {
                    // Order matters: defaults are read and applied only after the new firmware is
                    // running.
                    LoadFirmware();
                    GetInitialDefaults();
                    SetDefaults();
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// These forward straight to TerHsiSession and throw if it has not been assigned.
        /// </summary>
        protected string SerialNumber { get { return TerHsiSession.AssemblySerial; } }
        protected int Slot { get { return TerHsiSession.InstrumentInfo.SlotNumber; } }
        protected int Chassis { get { return TerHsiSession.InstrumentInfo.ChassisNumber; } }
        protected string Descriptor { get { return TerHsiSession.ResourceDescriptor; } }
        /// <summary>
        /// Compared with the upper 16 bits of RegisterConstant in InitSession.
        /// </summary>
        protected ushort ApplicationConstant { get; set; }
        protected string ApplicationPrefix { get; set; }
        /// <summary>
        /// The expected IDs serve twice: InitSession compares them with the device, and
        /// LoadFirmware formats them into the firmware file name.
        /// </summary>
        protected uint ExpectedApplicationId { get; set; }
        protected uint ExpectedCustomerId { get; set; }
        protected uint ExpectedRevisionId { get; set; }
        /// <summary>
        /// Local-bus addresses of the identity, PLL and monitor registers, all set by the subclass.
        /// </summary>
        protected uint RegisterConstant { get; set; }
        protected uint RegisterApplicationCustomerId { get; set; }
        protected uint RegisterRevisionId { get; set; }
        protected uint RegisterPllStatus { get; set; }
        protected uint RegisterVccIntDieTemp { get; set; }
        protected uint RegisterVccAux { get; set; }
        protected bool WordSwap { get; set; }
        protected string ChipId { get; set; }
        /// <summary>
        /// Width of the monitor ADC; DieTemp, VccInt and VccAux divide the raw field by
        /// 2^AdcBitCount, independently of which field mask they apply.
        /// </summary>
        protected int AdcBitCount { get; set; }

        /// <summary>
        /// The raw field is bits 16–25 of the register it shares with VccInt, widened to bits 16–27
        /// when IsFioxi is set, and is shifted down before scaling; the −273.15 offset turns the
        /// scaled value into degrees Celsius.
        /// </summary>
        protected double DieTemp
        {
            get
            {
                CallLoggingHelper.FunctionStart(GetType(), "DieTemp");
                double dieTemp = 0;
                uint ieVccData = 0;
                int dieMask = 0x03ff0000;

                try
                {
                    if (TerHsiSession.IsFioxi)
                        dieMask = 0x0fff0000;

                    lock (this.componentLock)
                    {
                        ieVccData = ReadRegister(RegisterVccIntDieTemp);
                    }

                    // Example with AdcBitCount 10 and a raw field of 600: 600 * 503.975 / 1024 -
                    // 273.15 ≈ 22.15.
                    dieTemp = (((ieVccData & dieMask) >> 16) * 503.975 / Math.Pow(2, AdcBitCount)) - 273.15;
                }
                finally
                {
                    CallLoggingHelper.FunctionEnd(GetType(), "DieTemp", dieTemp);
                }
                return dieTemp;
            }
        }

        /// <summary>
        /// Reads the low field (bits 0–9, or 0–11 when IsFioxi) of the same register DieTemp uses
        /// and scales it to a 3.0 full scale; raw 512 with a 10-bit ADC gives 512 / 1024 * 3 = 1.5.
        /// </summary>
        protected double VccInt
        {
            get
            {
                CallLoggingHelper.FunctionStart(GetType(), "VccInt");
                int vccIntMask = 0x03ff;
                double vccInt = 0;

                try
                {
                    if (TerHsiSession.IsFioxi)
                        vccIntMask = 0x0fff;

                    vccInt = ((ReadRegister(RegisterVccIntDieTemp) & vccIntMask) / Math.Pow(2, AdcBitCount)) * 3;
                }
                finally
                {
                    CallLoggingHelper.FunctionEnd(GetType(), "VccInt", vccInt);
                }
                return vccInt;
            }
        }
        /// <summary>
        /// Uses the upper field of its own register, bits 16–25 or 16–27, with the same 3.0
        /// full-scale formula; raw 614 with 10 bits gives 614 * 3 / 1024 ≈ 1.80.
        /// </summary>
        protected double VccAux
        {
            get
            {
                CallLoggingHelper.FunctionStart(GetType(), "VccAux");
                int vccAuxMask = 0x03ff0000;
                double vccAux = 0;
                try
                {
                    if (TerHsiSession.IsFioxi)
                        vccAuxMask = 0x0fff0000;

                    vccAux = (((ReadRegister(RegisterVccAux) & vccAuxMask) >> 16) * 3.0 / Math.Pow(2, AdcBitCount));
                }
                finally
                {
                    CallLoggingHelper.FunctionEnd(GetType(), "VccAux", vccAux);
                }
                return vccAux;
            }
        }
        protected uint TerScratch0 { get; set; }
        protected uint TerScratch1 { get; set; }
        protected uint TerScratch2 { get; set; }
        protected uint TerSoftRstVal { get; set; }
        protected uint CLversion { get; set; }
        protected uint Scratch { get; set; }
        protected uint SoftRstVal { get; set; }
        protected uint IIemVersion { get; set; }

        /// <summary>
        /// Reapplies SetDefaults only; the firmware is not reloaded and the identity check is not
        /// repeated.
        /// </summary>
        protected virtual void Reset()
        {
            SetDefaults();
        }
        /// <summary>
        /// InitSession calls this hook and then SetDefaults, in that order, right after a firmware
        /// load; the base versions do nothing.
        /// </summary>
        protected virtual void GetInitialDefaults()
        {
        }
        protected virtual void SetDefaults()
        {

        }

        /// <summary>
        /// The file name has the form
        /// ChipId_C&lt;customer&gt;_A&lt;application&gt;_R&lt;revision&gt;.tdf with 4, 4 and 8 hex
        /// digits, so ChipId L1, customer 0x12, application 0x34 and revision 0x56 give
        /// L1_C0012_A0034_R00000056.tdf, placed in the Firmware folder under the DriverPath
        /// registry value.
        /// </summary>
        protected void LoadFirmware()
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            try
            {
                string tdfPath = string.Empty;
                string logicFileName = string.Format("{0}_C{1:X4}_A{2:X4}_R{3:X8}.tdf", ChipId, ExpectedCustomerId, ExpectedApplicationId, ExpectedRevisionId);

                // The subkey path contains ApplicationPrefix and is opened under
                // HKEY_LOCAL_MACHINE.
                string registryPath = Path.Combine(@"SOFTWARE\Torvitec\SM3", ApplicationPrefix, "IVI.NET");

                object tdfDriverPath = string.Empty;
                RegistryKey key = null;
                try
                {
                    key = Registry.LocalMachine;
                    // If the subkey is absent, OpenSubKey returns null and GetValue throws
                    // NullReferenceException, which is rethrown with the full key path in its
                    // message.
                    tdfDriverPath = key.OpenSubKey(registryPath).GetValue("DriverPath");
                }
                catch (NullReferenceException ex)
                {
                    throw new NullReferenceException(string.Format("{0} Registry Key {1}\\{2} missing.", ex.Message, key.ToString(), registryPath));
                }

                // A missing DriverPath value leaves tdfPath empty, so Path.Combine yields the bare
                // file name and that is what gets loaded.
                if (tdfDriverPath != null)
                {
                    tdfPath = Path.Combine(tdfDriverPath.ToString(), "Firmware");
                }
                tdfPath = Path.Combine(tdfPath, logicFileName);

                try
                {
                    // A driver failure is rethrown as a plain Exception carrying the hex status
                    // code and the attempted path.
                    TerHsiSession.Firmware_Load(tdfPath);
                }
                catch (terHsiException ex)
                {
                    throw new Exception(string.Format("Error: 0x{0:X8} - {1} Error trying to load TDF file {2}.", ex.Status, ex.Message, tdfPath));
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Splits the combined ID register the same way InitSession does; the ushort casts keep the
        /// low 16 bits as CustomerId and the shifted high 16 bits as ApplicationId.
        /// </summary>
        protected FirmwareInformation GetFirmwareInfo()
        {
            CallLoggingHelper.FunctionStart(GetType(), MethodBase.GetCurrentMethod().Name);
            FirmwareInformation aInfo = new FirmwareInformation();

            try
            {
                uint value = ReadRegister(RegisterApplicationCustomerId);
                aInfo.CustomerId = (ushort)value;
                aInfo.ApplicationId = (ushort)(value >> 16);
                aInfo.RevisionId = ReadRegister(RegisterRevisionId);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name, aInfo);
            }
            return aInfo;
        }

        /// <summary>
        /// Each field receives 0 or 1 from its bit and is cast directly to its enum, so a cleared
        /// bit maps to the member with value 0 and a set bit to the member with value 1.
        /// </summary>
        protected TdfPllStatus GetPllStatus()
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name);
            TdfPllStatus tdfPLL = new TdfPllStatus();
            try
            {
                uint value = ReadRegister(RegisterPllStatus);

                tdfPLL.AuroraBusClkLocked = (PllState)GetBitValue(value, auroraBusClkLockedBitIndex);
                tdfPLL.LocalBusPllLocked = (PllState)GetBitValue(value, localBusPllLockedBitIndex);
                tdfPLL.PxiePllEnable = (ControlState)GetBitValue(value, pxiePllEnableBitIndex);
                tdfPLL.PxiePllLocked = (PllState)GetBitValue(value, pxiePllLockedBitIndex);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name, tdfPLL);
            }
            return tdfPLL;
        }

        /// <summary>
        /// Bit indexes 0–31 are meaningful; these three helpers share the same mask test and differ
        /// only in return type.
        /// </summary>
        internal bool IsBitSet(uint val, int bitIdx)
        {
            int bitMask = 1 << bitIdx;
            if ((val & bitMask) == 0)
                return false;
            return true;
        }
        internal int GetBitValue(uint val, int bitIdx)
        {
            int bitMask = 1 << bitIdx;
            if ((val & bitMask) == 0)
                return 0;
            return 1;
        }
        internal SignalState GetSignalState(uint val, int bitIdx)
        {
            SignalState aState = SignalState.Low;
            int bitMask = 1 << bitIdx;
            if ((val & bitMask) != 0)
                aState = SignalState.High;
            return aState;
        }

        /// <summary>
        /// The member order fixes the values 0–3; the SDLC methods switch on them to pick each
        /// interface's register block, and a value outside these leaves every address at 0.
        /// </summary>
        protected enum SdlcInterface : int { GSKW = 0, IMU, EDACS, EDAPT };

        /// <summary>
        /// Sends one message: it checks FIFO space, optionally sets bit 0 of the interface's bit
        /// register, writes each word to the FIFO, sets bit 2, writes a trailing zero word, then
        /// clears bits 0 and 2 together.
        /// </summary>
        protected void SendMessage(SdlcInterface sdlc, uint[] data)
        {
            CallLoggingHelper.FunctionStart(GetType(), MethodBase.GetCurrentMethod().Name, "sdlc", sdlc, "data", data);
            uint bitRegAddr = 0, fifoStatRegAddr = 0, fifoRegAddr = 0;
            int txFifoSize = 0;
            try
            {
                switch (sdlc)
                {
                    case SdlcInterface.GSKW:
                        bitRegAddr = 0x280000;
                        fifoStatRegAddr = 0x280008;
                        fifoRegAddr = 0x280014;
                        txFifoSize = HardwareSession.gsTxFifoSize;
                        break;
                    case SdlcInterface.IMU:
                        bitRegAddr = 0x280030;
                        fifoStatRegAddr = 0x280038;
                        fifoRegAddr = 0x280044;
                        txFifoSize = HardwareSession.imuTxFifoSize;
                        break;
                    case SdlcInterface.EDACS:
                        bitRegAddr = 0x280090;
                        fifoStatRegAddr = 0x280098;
                        fifoRegAddr = 0x2800A4;
                        txFifoSize = HardwareSession.edaAcsTxFifoSize;
                        break;
                    case SdlcInterface.EDAPT:
                        bitRegAddr = 0x2800A8;
                        fifoStatRegAddr = 0x2800B0;
                        fifoRegAddr = 0x2800BC;
                        txFifoSize = HardwareSession.edaAptTxFifoSize;
                        break;
                }
                long ticksPerSecond = Stopwatch.Frequency;
                Stopwatch T1 = Stopwatch.StartNew();
                // The low 16 bits of the transmit FIFO status are taken as words already occupied.
                uint writeOffset = (ReadRegister(fifoStatRegAddr)) & 0xffff;


                // An int minus a uint is evaluated as long, so free space cannot wrap; with an
                // offset of 4000 and a size of 4096 there are 96 free words, and a 97-word message
                // is rejected before anything is written.
                if (data.Length > (txFifoSize - writeOffset))
                    throw new InvalidOperationException("TX Message size too large for TxFIFO");

                // A single-word or empty array skips bit 0 but still gets bit 2 and the trailing
                // zero word.
                if (data.Length > 1)
                    ReadModifyWrite(bitRegAddr, 1, 1);

                foreach (uint word in data)
                    WriteRegister(fifoRegAddr, word);


                ReadModifyWrite(bitRegAddr, 4, 4);

                WriteRegister(fifoRegAddr, 0);

                // Mask 5 covers bits 0 and 2, and data 0 clears both while leaving the other bits
                // as they were; 0x7 becomes 0x2.
                ReadModifyWrite(bitRegAddr, 0, 5);
                double t1 = (double)T1.ElapsedTicks / (double)ticksPerSecond;
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Drains one interface by calling ReadMessage until it returns a message with null
        /// MessageData; that final empty message is not included, and the queue keeps arrival
        /// order.
        /// </summary>
        protected RxSdlcMessage[] ReadAllMessages(SdlcInterface sdlc)
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, "sdlc", sdlc);
            Queue<RxSdlcMessage> messageQueue = new Queue<RxSdlcMessage>();
            try
            {
                bool moreMessagesInQueue;
                do
                {
                    RxSdlcMessage message = ReadMessage(sdlc);
                    moreMessagesInQueue = message.MessageData != null ? true : false;

                    if (moreMessagesInQueue)
                        messageQueue.Enqueue(message);
                } while (moreMessagesInQueue);
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
            return messageQueue.ToArray();
        }
        /// <summary>
        /// The receive registers sit at different addresses from the transmit ones; when the
        /// interface's bit register reads zero, MessageData is left unassigned, which
        /// ReadAllMessages treats as the end.
        /// </summary>
        protected RxSdlcMessage ReadMessage(SdlcInterface sdlc)
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, "sdlc", sdlc);
            uint bitRegAddr = 0, fifoStatRegAddr = 0, fifoRegAddr = 0;

            RxSdlcMessage o_rxMessage = new RxSdlcMessage();
            try
            {
                switch (sdlc)
                {
                    case SdlcInterface.GSKW:
                        bitRegAddr = 0x28000c;
                        fifoStatRegAddr = 0x280004;
                        fifoRegAddr = 0x280010;
                        break;
                    case SdlcInterface.IMU:
                        bitRegAddr = 0x28003c;
                        fifoStatRegAddr = 0x280034;
                        fifoRegAddr = 0x280040;
                        break;
                    case SdlcInterface.EDACS:
                        bitRegAddr = 0x28009c;
                        fifoStatRegAddr = 0x280094;
                        fifoRegAddr = 0x2800a0;
                        break;
                    case SdlcInterface.EDAPT:
                        bitRegAddr = 0x2800b4;
                        fifoStatRegAddr = 0x2800ac;
                        fifoRegAddr = 0x2800b8;
                        break;
                }

                if (ReadRegister(bitRegAddr) != 0)
                {
                    List<RxSdlcData> receivedData = new List<RxSdlcData>();
                    uint statusToRetrieve;
                    // Each entry pairs a data word with the FIFO status read just before it; the
                    // loop stops after the entry whose status has bit 9 set and includes it, so a
                    // nonzero bit register always yields at least one entry.
                    do
                    {
                        statusToRetrieve = ReadRegister(fifoStatRegAddr);
                        uint dataToRetrieve = ReadRegister(fifoRegAddr);
                        RxSdlcData dataEntry = new RxSdlcData();
                        dataEntry.Data = dataToRetrieve;
                        dataEntry.Status = statusToRetrieve;
                        receivedData.Add(dataEntry);
                    }
                    while (!IsBitSet(statusToRetrieve, 9));
                    o_rxMessage.MessageData = receivedData.ToArray();
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
            return o_rxMessage;
        }

        /// <summary>
        /// Waits on the interface's receive bit register address plus 2, the same offset
        /// ReadRegister16 uses for Lower, passing count as both the expected value and the mask to
        /// the driver's busy-bit wait.
        /// </summary>
        protected void WaitForMsg(SdlcInterface sdlc, ushort count, double timeout)
        {
            CallLoggingHelper.FunctionStart(GetType(), MethodBase.GetCurrentMethod().Name, "sdlc", sdlc, "count", count, "timeout", timeout);
            uint bitRegAddr = 0;
            try
            {
                switch (sdlc)
                {
                    case SdlcInterface.GSKW:
                        bitRegAddr = 0x28000c; break;
                    case SdlcInterface.IMU:
                        bitRegAddr = 0x28003c; break;
                    case SdlcInterface.EDACS:
                        bitRegAddr = 0x28009c; break;
                    case SdlcInterface.EDAPT:
                        bitRegAddr = 0x2800b4; break;
                }
                bitRegAddr += 2;

                lock (this.componentLock)
                {
                    TerHsiSession.LB_BusyBitWait16(bitRegAddr, count, count, timeout);
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Performs one 32-bit bus read under componentLock; callers already holding the lock, such
        /// as ReadModifyWrite, re-enter it because C# locks are reentrant on the same thread.
        /// </summary>
        protected uint ReadRegister(uint registerAddress)
        {
            uint retVal = 0;
            lock (this.componentLock)
            {

                retVal = TerHsiSession.LB_Read32(registerAddress);

            }

            return retVal;
        }
        protected void WriteRegister(uint registerAddress, uint data)
        {
            lock (this.componentLock)
            {
                TerHsiSession.LB_Write32(registerAddress, data);
            }
        }
        /// <summary>
        /// Holding componentLock across the read and the write keeps the other register helpers off
        /// the bus in between; bits set in mask take data's value and the rest keep the old value,
        /// so data 0x4 with mask 0x4 on 0x1 writes 0x5.
        /// </summary>
        protected void ReadModifyWrite(uint registerAddress, uint data, uint mask)
        {
            CallLoggingHelper.FunctionStart(GetType(), MethodBase.GetCurrentMethod().Name, "registerAddress", registerAddress, "data", data, "mask", mask);
            try
            {
                lock (this.componentLock)
                {
                    uint oldValue = ReadRegister(registerAddress);
                    uint valueToWrite = (data & mask) | (oldValue & ~mask);
                    CallLoggingHelper.Message(string.Format("{0}.{1}", GetType(), MethodBase.GetCurrentMethod().Name));
                    CallLoggingHelper.Message(string.Format("New Value to write: 0x{0:X}", valueToWrite));
                    WriteRegister(registerAddress, valueToWrite);
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Upper selects the register's own address and Lower the address plus 2, as ReadRegister16
        /// and BusyBitWait16 apply it.
        /// </summary>
        internal enum RegisterHalf { Upper = 1, Lower = 0 };
        /// <summary>
        /// The return inside the lock still runs the finally block, which logs the value read, or 0
        /// if the read threw.
        /// </summary>
        internal ushort ReadRegister16(uint registerAddress, RegisterHalf location)
        {
            CallLoggingHelper.FunctionStart(GetType(), MethodBase.GetCurrentMethod().Name, "registerAddress", registerAddress, "location", location);
            ushort retVal = 0;

            try
            {
                if (location == RegisterHalf.Lower)
                {
                    registerAddress = registerAddress + 2;
                }

                CallLoggingHelper.Message(string.Format("{0}.{1}", GetType(), "ReadRegister16"));
                CallLoggingHelper.Message(string.Format("Actual Register Offset: 0x{0:X}", registerAddress));

                lock (this.componentLock)
                {
                    retVal = TerHsiSession.LB_Read16(registerAddress);
                    return retVal;
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name, retVal);
            }
        }
        /// <summary>
        /// Applies the same half-address rule as ReadRegister16 and passes data, mask and timeout
        /// unchanged to the driver's wait.
        /// </summary>
        internal void BusyBitWait16(uint registerAddress, RegisterHalf location, ushort data, ushort mask, double timeout)
        {
            CallLoggingHelper.FunctionStart(GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, "registerAddress", registerAddress, "location", location);
            try
            {
                if (location == RegisterHalf.Lower)
                {
                    registerAddress = registerAddress + 2;
                }
                CallLoggingHelper.Message(string.Format("{0}.{1}", GetType(), "BusyBitWait16"));
                CallLoggingHelper.Message(string.Format("Actual Register Offset: 0x{0:X}", registerAddress));
                lock (this.componentLock)
                {
                    TerHsiSession.LB_BusyBitWait16(registerAddress, data, mask, timeout);
                }
            }
            finally
            {
                CallLoggingHelper.FunctionEnd(GetType(), MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        /// <summary>
        /// One lock per session instance, shared by every register helper and by the locks in
        /// DieTemp and WaitForMsg.
        /// </summary>
        protected readonly Object componentLock = new Object();
    }
}
