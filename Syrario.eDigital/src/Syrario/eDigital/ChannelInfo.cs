/*
 * Wraps a plug-in channel as a read-only value whose properties read through to that channel on
 * every access. Two ChannelInfo values are equal when their IndexOnModule and Module match.
 * IndexOnInstrument and IsStaticOnly take no part in equality or hashing, so two wrappers for the
 * same position on the same module act as one key in a dictionary or set.
 */
namespace Syrario.eDigital
{
    using Ivi.Driver;
    using System;
    using SIG_COM_OBJ = Syrario.Instruments.eDigital.PlugIn;

    public struct ChannelInfo
    {
        private Syrario.Instruments.eDigital.PlugIn.Channel _channel;

        public override bool Equals(object obj)
        {
            if (!(obj is ChannelInfo))
            {
                return false;
            }
            ChannelInfo info = (ChannelInfo) obj;
            // Module builds a fresh ModuleInfo on every read, so this test depends on how
            // ModuleInfo defines ==.
            return ((info.IndexOnModule == this.IndexOnModule) && (info.Module == this.Module));
        }

        public override int GetHashCode()
        {
            return (this.IndexOnModule.GetHashCode() ^ this.Module.GetHashCode());
        }

        public static bool operator ==(ChannelInfo obj1, ChannelInfo obj2)
        {
            // Calls Equals(object), so obj2 is boxed on each comparison.
            return obj1.Equals(obj2);
        }

        public static bool operator !=(ChannelInfo obj1, ChannelInfo obj2)
        {
            return !(obj1 == obj2);
        }

        internal ChannelInfo(Syrario.Instruments.eDigital.PlugIn.Channel channel)
        {
            this._channel = channel;
        }

        public int IndexOnModule
        {
            get
            {
                return this._channel.IndexOnModule;
            }
        }

        public Syrario.eDigital.ModuleInfo Module
        {
            get
            {
                return new Syrario.eDigital.ModuleInfo(this._channel.Module);
            }
        }

        public int IndexOnInstrument
        {
            get
            {
                return this._channel.IndexOnInstrument;
            }
        }

        public bool IsStaticOnly
        {
            get
            {
                return this._channel.IsStaticOnly;
            }
        }
    }
}
