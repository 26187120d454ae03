/*
 * Declares the public surface of the driver: a root interface, built on the IVI driver interface,
 * that hands out one sub-object per emulated or low-level part of the unit. Several of these
 * sub-objects share one SDLC-style shape: SdlcControl switches a control bit on or off, a status
 * fetch returns an SdlcStatus, ReadMessage and ReadAllMessages return received words with their
 * status words, SendMessage takes raw uint words, and FifoWrCount reports receive and transmit
 * write counts. Results come back as small structs built from a single hardware word.
 */
using System;
using Ivi.Driver;
using ZennoVex.Nimbus;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// Root driver contract; each property returns the interface for one part of the unit.
    /// </summary>
    public interface IGuidedElectronicsUnit : IIviDriver
    {
        IGuidedElectronicsUnitDiscrete Discrete { get; }
        IGuidedElectronicsUnitInertialMeasurementUnitEmulator InertialMeasurementUnitEmulator { get; }
        IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator EncryptorDecryptorAssemblyEmulator { get; }
        /// <summary>
        /// Exposes the two subsystem objects listed in IGuidedElectronicsUnitLowLevel.
        /// </summary>
        IGuidedElectronicsUnitLowLevel  LowLevel { get; }
        IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator IntegratedDewarAssemblyInterfaceEmulator { get; }
        IGuidedElectronicsUnitGsKwSyncronousDataLinkControl GsKwSyncronousDataLinkControl { get; }
        IGuidedElectronicsUnitTestControl TestControl { get; }
    }

    public interface IGuidedElectronicsUnitDiscrete
    {
        SignalState NcDacsKwOrdEn { get; }
    }

    public interface IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulator
    {
        IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA ChannelA { get; }
    }

    /// <summary>
    /// Channel A of the encryptor/decryptor emulator holds two SDLC buses, PT and CS, which match
    /// the PT and CS members of EdaBus, plus fetchers and settable status fields.
    /// </summary>
    public interface IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelA
    {
        IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT PT { get; }
        IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS CS { get; }
        /// <summary>
        /// Returns a Scoreboard, in which each bit of one word flags one message type.
        /// </summary>
        Scoreboard FetchScoreboard();
        KwdlStatus FetchKwdlStatus();
        byte[] FetchCVData();
        CvcwData FetchCVCWData();
        /// <summary>
        /// Configure and FetchConfiguration exchange a whole EdaConfig; the properties below set or
        /// read single fields.
        /// </summary>
        void Configure(EdaConfig configuration);
        EdaStatus FetchEdaStatus();
        EdaConfig FetchConfiguration();
        /// <summary>
        /// Each settable property from here down has a member of the same name in EdaConfigure,
        /// which gives its bit or bit field in one configuration word.
        /// </summary>
        bool EdaPbitValid { get; set; }
        bool EdaPbitPass { get; set; }
        bool EdaCVReadyValid { get; set; }
        bool EdaCVReady { get; set; }
        bool EdaCVClearPassFailValid { get; set; }
        bool EdaCVClearPassFail { get; set; }
        short EdaNumCVClear { get; set; }
        short KwdlRFTemp { get; set; }
        bool KwdlMbitPass { get; set; }
        bool KwdlMbitComplete { get; set; }
        bool KwdlPbitPass { get; set; }
        KwdlState KwdlState { get; set; }
        bool KwdlLinkUp { get; set; }
    }

    /// <summary>
    /// Same members as the PT interface below, in a different order.
    /// </summary>
    public interface IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelACS
    {
        SdlcStatus FetchSdlcStatus();
        void SdlcControl(SdlcControlBits control, ControlState state);
        RxSdlcMessage[] ReadAllMessages();
        RxSdlcMessage ReadMessage();
        void SendMessage(uint[] data);
        /// <summary>
        /// Splits one word into receive and transmit write counts; see SdlcFifoWrCount.
        /// </summary>
        SdlcFifoWrCount FifoWrCount { get; }
    }

    public interface IGuidedElectronicsUnitEncryptorDecryptorAssemblyEmulatorChannelAPT
    {
        void SdlcControl(SdlcControlBits control, ControlState state);
        SdlcStatus FetchSdlcStatus();
        RxSdlcMessage[] ReadAllMessages();
        RxSdlcMessage ReadMessage();
        void SendMessage(uint[] data);
        SdlcFifoWrCount FifoWrCount { get; }
    }

    /// <summary>
    /// Beyond the common SDLC members, this link adds a Sync flag, raw message bytes, an
    /// auto-forward buffer and two events.
    /// </summary>
    public interface IGuidedElectronicsUnitGsKwSyncronousDataLinkControl
    {
        void SdlcControl(SdlcControlBits control, ControlState state);
        SdlcStatus FetchStatus();
        SdlcFifoWrCount FifoWrCount { get; }
        void SendMessage(uint[] data);
        /// <summary>
        /// Handlers get an SdlcEventArgs carrying an AutoForwardBufferCapacity level and matching
        /// text.
        /// </summary>
        event EventHandler<SdlcEventArgs> AutoForwardBufferCapacityWarning;
        bool Sync { get; set; }
        byte[] FetchMessageData();
        RxSdlcMessage ReadMessage();
        RxSdlcMessage[] ReadAllMessages();
        event EventHandler<SdlcEventArgs> AutoForwardProcessExited;
        /// <summary>
        /// Reports the initial and current capacity and the highwater level of the auto-forward
        /// buffer.
        /// </summary>
        RxSdlcAutoForwardBuffer SdlcAutoForwardBuffer { get; }
    }

    public interface IGuidedElectronicsUnitInertialMeasurementUnitEmulator
    {
        SdlcStatus FetchStatus();
        /// <summary>
        /// Sets one word of the outgoing IMU message; FetchMessageData reads the message back as an
        /// ImuMessage of 13 words.
        /// </summary>
        void SetDataWord(ImuMessageWord word, uint data);
        ImuMessage FetchMessageData();
        void Configure(ImuConfigure control, ControlState state);
        ControlState FrameEnable { get; set; }
        /// <summary>
        /// ImuConfig decodes only three bits: KwTestMode, RxEnable and TxEnable.
        /// </summary>
        ImuConfig FetchConfiguration();
        double EODSampleWidth { get; set; }
        ImuDiscreteInput FetchDiscreteInput();
        void SdlcControl(SdlcControlBits control, ControlState state);
        double FramePeriod { get; set; }
        SdlcFifoWrCount FifoWrCount { get; }
        RxSdlcMessage ReadMessage();
        RxSdlcMessage[] ReadAllMessages();
        void SendMessage(uint[] data);
    }

    public interface IGuidedElectronicsUnitIntegratedDewarAssemblyInterfaceEmulator
    {
        ControlState Control { get; set; }
        /// <summary>
        /// IdaStatus holds a PLL state and a reset state, decoded from the two low bits of a status
        /// word.
        /// </summary>
        IdaStatus Status { get; }
        uint Version { get; }
    }

    public interface IGuidedElectronicsUnitLowLevel
    {
        IGuidedElectronicsUnitLowLevelHSSub6020a HSSub6020a { get; }
        IGuidedElectronicsUnitLowLevelHSSub9100 HSSub9100 { get; }
        
    }
}
