// Stand-in for the high-speed subsystem board driver (the terHsi session of the 6020a and 9100
// boards): a plain simulated board. It holds a register file, the four SDLC links' FIFOs with
// loopback, the GS/KW auto-forward into PAM buffers, the CV byte FIFO and the RS-485 masks.
// Own code, written from the GuidedElectronicsUnit driver's calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Syrario.Instruments.HighSpeed.SubsystemDriver
{
    public class terHsiException : Exception
    {
        public terHsiException(int status, string message)
            : base(message)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }

    public class terHsiInstrumentInfo
    {
        public int SlotNumber { get; internal set; }
        public int ChassisNumber { get; internal set; }
    }

    /// <summary>
    /// The RS-485 transceiver enables, kept as a bit mask per channel.
    /// </summary>
    public class terHsiRs485
    {
        private readonly Dictionary<int, int> _termEnable = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _rxEnable = new Dictionary<int, int>();

        public void SetTermEnable(int channel, int mask, bool enable)
        {
            Set(_termEnable, channel, mask, enable);
        }

        public void SetRxEnable(int channel, int mask, bool enable)
        {
            Set(_rxEnable, channel, mask, enable);
        }

        private static void Set(Dictionary<int, int> masks, int channel, int mask, bool enable)
        {
            lock (masks)
            {
                int old;
                masks.TryGetValue(channel, out old);
                masks[channel] = enable ? old | mask : old & ~mask;
            }
        }
    }

    public class terHsi : IDisposable
    {
        private const int ErrorTimeout = unchecked((int)0xBFFA0015);
        private const int ErrorFileNotFound = unchecked((int)0xBFFA0016);
        private const int TxFifoSize = 4096;

        // Identity registers keep their value through Reset.
        private static readonly uint[] IdentityRegisters = { 0x200000, 0x200004, 0x200008 };
        // The SDLC blocks: GS/KW, IMU, EDA-CS, EDA-PT.
        private static readonly uint[] LinkBases = { 0x280000, 0x280030, 0x280090, 0x2800A8 };
        private const uint AutoForwardControl = 0x280100;
        private const uint PamSelect = 0x280120;
        private const uint PamSelectStatus = 0x280124;
        private static readonly uint[] PamAddressRegisters = { 0x280108, 0x280114 };
        private static readonly uint[] PamWordCountRegisters = { 0x280110, 0x28011C };
        private const uint CvData = 0x2800D0;
        private const uint CvCount = 0x2800CC;

        private static readonly Dictionary<string, terHsi> s_open = new Dictionary<string, terHsi>();

        private readonly object _lock = new object();
        private readonly Dictionary<uint, uint> _registers = new Dictionary<uint, uint>();
        private readonly SdlcLink[] _links = new SdlcLink[LinkBases.Length];
        private readonly Queue<byte> _cvFifo = new Queue<byte>();
        private readonly Dictionary<int, byte[]> _pams = new Dictionary<int, byte[]>();
        private int _nextPam = 1;

        private terHsi(string name)
        {
            ResourceDescriptor = name;
            FirmwareRevision = string.Empty;
            Manufacturer = string.Empty;
            AssemblySerial = string.Empty;
            InstrumentInfo = new terHsiInstrumentInfo();
            Rs485 = new terHsiRs485();
            for (int i = 0; i < _links.Length; i++)
            {
                _links[i] = new SdlcLink();
            }
        }

        /// <summary>
        /// One board per name: while it is open, every call with that name gets the same session.
        /// </summary>
        public static terHsi CreateSession(string resourceName, bool reset)
        {
            return CreateSession(resourceName, reset, string.Empty);
        }

        public static terHsi CreateSession(string resourceName, bool reset, string options)
        {
            terHsi session;
            lock (s_open)
            {
                if (!s_open.TryGetValue(resourceName, out session))
                {
                    session = new terHsi(resourceName);
                    s_open.Add(resourceName, session);
                }
            }
            if (reset)
            {
                session.Reset();
            }
            return session;
        }

        public string FirmwareRevision { get; private set; }
        public string Manufacturer { get; private set; }
        public string AssemblySerial { get; private set; }
        public string ResourceDescriptor { get; private set; }
        public terHsiInstrumentInfo InstrumentInfo { get; private set; }
        public bool IsFioxi { get { return false; } }
        public terHsiRs485 Rs485 { get; private set; }

        /// <summary>
        /// Empties the FIFOs and zeroes every register but the identity ones.
        /// </summary>
        public void Reset()
        {
            lock (_lock)
            {
                Dictionary<uint, uint> identity = new Dictionary<uint, uint>();
                foreach (uint address in IdentityRegisters)
                {
                    identity[address] = Get(address);
                }
                _registers.Clear();
                foreach (KeyValuePair<uint, uint> pair in identity)
                {
                    _registers[pair.Key] = pair.Value;
                }
                foreach (SdlcLink link in _links)
                {
                    link.Clear();
                }
                _cvFifo.Clear();
            }
        }

        public void Dispose()
        {
            lock (s_open)
            {
                terHsi session;
                if (s_open.TryGetValue(ResourceDescriptor, out session) && session == this)
                {
                    s_open.Remove(ResourceDescriptor);
                }
            }
        }

        public void Firmware_Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new terHsiException(ErrorFileNotFound, "Firmware file not found.");
            }
        }

        #region Local bus

        public uint LB_Read32(uint address)
        {
            lock (_lock)
            {
                SdlcLink link;
                uint offset;
                if (FindLink(address, out link, out offset))
                {
                    switch (offset)
                    {
                        case 0x4: return link.Status();
                        case 0x8: return (uint)(link.RxWords << 16 | link.TxWords);
                        case 0xC: return (uint)(link.RxFrames << 16 | link.RxFrames);
                        case 0x10: return link.PopRx();
                    }
                }
                if (address == CvData)
                {
                    return _cvFifo.Count > 0 ? _cvFifo.Dequeue() : 0u;
                }
                if (address == CvCount)
                {
                    return (uint)_cvFifo.Count;
                }
                return Get(address);
            }
        }

        public void LB_Write32(uint address, uint data)
        {
            lock (_lock)
            {
                SdlcLink link;
                uint offset;
                if (FindLink(address, out link, out offset))
                {
                    if (offset == 0x14)
                    {
                        link.WriteTx(data, (Get(address - 0x14) & 0x4) != 0);
                        Transmit(address - 0x14);
                        return;
                    }
                    if (offset == 0x0)
                    {
                        _registers[address] = data;
                        Transmit(address);
                        return;
                    }
                }
                if (address == CvData)
                {
                    _cvFifo.Enqueue((byte)data);
                    return;
                }
                if (address == PamSelect)
                {
                    // The board acknowledges the buffer choice in the status register and starts
                    // that buffer from its beginning.
                    uint index = data & 1;
                    _registers[PamSelectStatus] = (Get(PamSelectStatus) & 0xFFFF0000) | (data & 0xFFFF);
                    _registers[PamWordCountRegisters[index]] = 0;
                }
                _registers[address] = data;
            }
        }

        /// <summary>
        /// A 16-bit read: address a (a multiple of 4) is the low half of word a, a + 2 its high half.
        /// </summary>
        public ushort LB_Read16(uint address)
        {
            uint word = LB_Read32(address & ~3u);
            return (address & 2) == 0 ? (ushort)(word & 0xFFFF) : (ushort)(word >> 16);
        }

        public void LB_Write64(uint address, ulong data)
        {
            LB_Write32(address, (uint)(data & 0xFFFFFFFF));
            LB_Write32(address + 4, (uint)(data >> 32));
        }

        /// <summary>
        /// Polls until the masked 16-bit value equals the masked data, or throws after the timeout.
        /// </summary>
        public void LB_BusyBitWait16(uint address, ushort data, ushort mask, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while ((LB_Read16(address) & mask) != (data & mask))
            {
                if (watch.Elapsed.TotalSeconds >= seconds)
                {
                    throw new terHsiException(ErrorTimeout, string.Format("Timeout waiting on register 0x{0:X}.", address));
                }
                Thread.Sleep(1);
            }
        }

        #endregion

        #region PAM buffers

        public int PAM_Alloc(string name, int size)
        {
            lock (_lock)
            {
                int handle = _nextPam++;
                _pams[handle] = new byte[size];
                return handle;
            }
        }

        /// <summary>
        /// Element 0 is the buffer's bus address.
        /// </summary>
        public ulong[] PAM_FetchBufferInfo(int handle)
        {
            lock (_lock)
            {
                byte[] buffer = Pam(handle);
                return new ulong[] { BusAddress(handle), (ulong)buffer.Length };
            }
        }

        public void PAM_Write(int handle, long offset, byte[] data)
        {
            lock (_lock)
            {
                Array.Copy(data, 0, Pam(handle), offset, data.Length);
            }
        }

        public byte[] PAM_Read(int handle, long offset, long count)
        {
            lock (_lock)
            {
                byte[] result = new byte[count];
                Array.Copy(Pam(handle), offset, result, 0, count);
                return result;
            }
        }

        public void PAM_Free(int handle)
        {
            lock (_lock)
            {
                _pams.Remove(handle);
            }
        }

        private byte[] Pam(int handle)
        {
            byte[] buffer;
            if (!_pams.TryGetValue(handle, out buffer))
            {
                throw new terHsiException(-1, string.Format("Invalid PAM handle {0}.", handle));
            }
            return buffer;
        }

        private static ulong BusAddress(int handle)
        {
            return 0x10000000UL * (ulong)handle;
        }

        #endregion

        private uint Get(uint address)
        {
            uint value;
            _registers.TryGetValue(address, out value);
            return value;
        }

        private bool FindLink(uint address, out SdlcLink link, out uint offset)
        {
            for (int i = 0; i < LinkBases.Length; i++)
            {
                if (address >= LinkBases[i] && address < LinkBases[i] + 0x18)
                {
                    link = _links[i];
                    offset = address - LinkBases[i];
                    return true;
                }
            }
            link = null;
            offset = 0;
            return false;
        }

        /// <summary>
        /// Closed frames leave once TxInhibit (control bit 0) is clear. With internal or echo
        /// loopback (bit 5 or 6) each returns on the same link unless RxInhibit (bit 3) is set;
        /// GS/KW frames go to the current PAM buffer instead while auto-forward is on.
        /// </summary>
        private void Transmit(uint controlAddress)
        {
            uint control = Get(controlAddress);
            if ((control & 0x1) != 0)
            {
                return;
            }
            SdlcLink link = _links[Array.IndexOf(LinkBases, controlAddress)];
            bool loopback = (control & 0x60) != 0 && (control & 0x8) == 0;
            uint[] frame;
            while ((frame = link.TakeFrame()) != null)
            {
                if (!loopback)
                {
                    continue;
                }
                if (controlAddress == LinkBases[0] && (Get(AutoForwardControl) & 1) != 0)
                {
                    Forward(frame);
                }
                else
                {
                    link.Receive(frame);
                }
            }
        }

        private void Forward(uint[] frame)
        {
            uint index = Get(PamSelect) & 1;
            uint addressRegister = PamAddressRegisters[index];
            ulong busAddress = Get(addressRegister) | (ulong)Get(addressRegister + 4) << 32;
            uint count = Get(PamWordCountRegisters[index]);
            foreach (KeyValuePair<int, byte[]> pam in _pams)
            {
                if (BusAddress(pam.Key) != busAddress)
                {
                    continue;
                }
                foreach (uint word in frame)
                {
                    long offset = count * 4L;
                    if (offset + 4 <= pam.Value.Length)
                    {
                        BitConverter.GetBytes(word).CopyTo(pam.Value, offset);
                        count++;
                    }
                }
                _registers[PamWordCountRegisters[index]] = count;
                return;
            }
        }

        /// <summary>
        /// One SDLC link: the TX FIFO with its closed frames and the RX FIFO of (word, last-of-frame).
        /// </summary>
        private sealed class SdlcLink
        {
            private readonly List<uint> _txOpen = new List<uint>();
            private readonly Queue<uint[]> _txClosed = new Queue<uint[]>();
            private readonly Queue<KeyValuePair<uint, bool>> _rx = new Queue<KeyValuePair<uint, bool>>();
            private int _txClosedWords;

            internal int TxWords { get { return _txOpen.Count + _txClosedWords; } }
            internal int RxWords { get { return _rx.Count; } }

            internal int RxFrames
            {
                get
                {
                    int frames = 0;
                    foreach (KeyValuePair<uint, bool> entry in _rx)
                    {
                        if (entry.Value)
                        {
                            frames++;
                        }
                    }
                    return frames;
                }
            }

            /// <summary>
            /// A write while TxEndFrame is set closes the frame; that word is no data.
            /// </summary>
            internal void WriteTx(uint word, bool endFrame)
            {
                if (endFrame)
                {
                    _txClosed.Enqueue(_txOpen.ToArray());
                    _txClosedWords += _txOpen.Count;
                    _txOpen.Clear();
                }
                else if (TxWords < TxFifoSize)
                {
                    _txOpen.Add(word);
                }
            }

            internal uint[] TakeFrame()
            {
                if (_txClosed.Count == 0)
                {
                    return null;
                }
                uint[] frame = _txClosed.Dequeue();
                _txClosedWords -= frame.Length;
                return frame;
            }

            internal void Receive(uint[] frame)
            {
                for (int i = 0; i < frame.Length; i++)
                {
                    _rx.Enqueue(new KeyValuePair<uint, bool>(frame[i], i == frame.Length - 1));
                }
            }

            internal uint PopRx()
            {
                return _rx.Count > 0 ? _rx.Dequeue().Key : 0u;
            }

            /// <summary>
            /// Bit 9: the head RX word ends its frame; 6: RX empty; 2: TX empty; 1: TX full.
            /// </summary>
            internal uint Status()
            {
                uint status = 0;
                if (_rx.Count > 0 && _rx.Peek().Value)
                {
                    status |= 1u << 9;
                }
                if (_rx.Count == 0)
                {
                    status |= 1u << 6;
                }
                if (TxWords == 0)
                {
                    status |= 1u << 2;
                }
                if (TxWords >= TxFifoSize)
                {
                    status |= 1u << 1;
                }
                return status;
            }

            internal void Clear()
            {
                _txOpen.Clear();
                _txClosed.Clear();
                _txClosedWords = 0;
                _rx.Clear();
            }
        }
    }
}
