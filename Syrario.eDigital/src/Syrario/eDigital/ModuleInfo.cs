using System;
using Syrario.Instruments.eDigital.PlugIn;

namespace Syrario.eDigital
{
    /// <summary>
    /// Module information.
    /// </summary>
    public struct ModuleInfo
    {
        /// <summary>
        /// Every property reads through this module when it is called. Nothing is copied into the
        /// struct.
        /// </summary>
        private Module _module;

        /// <summary>
        /// Overrides type Object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equality compares only chassis, slot, socket, type and firmware version. Index,
            // Option, ChannelCount and SerialNumber are ignored, so two modules that differ only
            // in serial number compare equal.
            if (!(obj is ModuleInfo))
                return false;
            ModuleInfo other = (ModuleInfo)obj;
            return
                ((other.Chassis == Chassis) &&
                (other.Slot == Slot) &&
                (other.Socket == Socket) &&
                (other.Type == Type) &&
                (other.FirmwareVersion == FirmwareVersion));
        }

        /// <summary>
        /// Overrides type Object.GetHashCode.
        /// </summary>
        public override int GetHashCode()
        {
            // XORs the same five fields that Equals compares, so equal values hash equal. Swapped
            // values can collide: chassis 2 and slot 3 give the same hash as chassis 3 and slot 2.
            return Chassis.GetHashCode() ^ Slot.GetHashCode() ^ Socket.GetHashCode() ^ Type.GetHashCode() ^ FirmwareVersion.GetHashCode();
        }

        /// <summary>
        /// Implements the == operator.
        /// </summary>
        public static bool operator ==(ModuleInfo obj1, ModuleInfo obj2)
        {
            // Uses Equals, so == follows the same five-field rule.
            return obj1.Equals(obj2);
        }

        /// <summary>
        /// Implements the != operator.
        /// </summary>
        public static bool operator !=(ModuleInfo obj1, ModuleInfo obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Created only inside the driver assembly, around a plug-in module.
        /// </summary>
        internal ModuleInfo(Module module)
        {
            _module = module;
        }

        /// <summary>
        /// Returns the number of the chassis where the module is installed.
        /// </summary>
        public int Chassis
        {
            get
            {
                return _module.Chassis;
            }
        }
        /// <summary>
        /// Returns the number of the module’s chassis slot.
        /// </summary>
        public int Slot
        {
            get
            {
                return _module.Slot;
            }
        }
        /// <summary>
        /// Not supported in VXIplug&amp;play mode.
        /// </summary>
        public int Socket
        {
            get
            {
                return _module.Socket;
            }
        }
        /// <summary>
        /// Returns a string containing a module’s type.
        /// </summary>
        public string Type
        {
            get
            {
                return _module.Type;
            }
        }
        /// <summary>
        /// Returns a string containing a module’s firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return _module.FirmwareVersion;
            }
        }
        /// <summary>
        /// Returns the module index in the range 1 to ModuleCount.
        /// </summary>
        public int Index
        {
            get
            {
                return _module.Index;
            }
        }
        /// <summary>
        /// Returns a string containing module options, such as memory size, etc.
        /// </summary>
        public string Option
        {
            get
            {
                return _module.Option;
            }
        }
        /// <summary>
        /// Returns the number of channels on the module.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                // Taken from the length of the module's channel array.
                return _module.Channels.Length;
            }
        }
        /// <summary>
        /// Returns a string containing the module’s serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return _module.SerialNumber;
            }
        }
    }
}
