/*
 * Holds the assert, return and detect-strobe edge times of a timing entry as PrecisionTimeSpan
 * values that callers can read and change. The internal constructor converts a plug-in edge set
 * whose times are plain seconds. Equality and hashing use all three times. Two shared markers,
 * NoEdge and DontCare, give callers values that differ from each other for placing in an edge
 * slot.
 */
namespace Syrario.eDigital
{
    using Ivi.Driver;
    using System;
    using SIG_COM_OBJ = Syrario.Instruments.eDigital.PlugIn;

    public struct EdgeSet
    {
        /// <summary>
        /// The two markers differ only in their first constructor argument, -1.0 against -2.0. Both
        /// are static fields shared by every EdgeSet.
        /// </summary>
        public static Ivi.Driver.PrecisionTimeSpan NoEdge = new Ivi.Driver.PrecisionTimeSpan(-1.0, 0.0);
        public static Ivi.Driver.PrecisionTimeSpan DontCare = new Ivi.Driver.PrecisionTimeSpan(-2.0, 0.0);
        private Ivi.Driver.PrecisionTimeSpan _assert;
        private Ivi.Driver.PrecisionTimeSpan _return;
        private Ivi.Driver.PrecisionTimeSpan _strobe;

        public override bool Equals(object obj)
        {
            if (!(obj is EdgeSet))
            {
                return false;
            }
            EdgeSet set = (EdgeSet) obj;
            return ((set.Assert == this.Assert) && (set.Return == this.Return) && (set.DetectStrobe == this.DetectStrobe));
        }

        public override int GetHashCode()
        {
            // XOR of the three hashes gives sets with the same times in different slots, such as
            // assert and return swapped, the same hash, although Equals still tells them apart.
            return ((this.Assert.GetHashCode() ^ this.Return.GetHashCode()) ^ this.DetectStrobe.GetHashCode());
        }

        public static bool operator ==(EdgeSet obj1, EdgeSet obj2)
        {
            return obj1.Equals(obj2);
        }

        public static bool operator !=(EdgeSet obj1, EdgeSet obj2)
        {
            return !(obj1 == obj2);
        }

        public Ivi.Driver.PrecisionTimeSpan Assert
        {
            get
            {
                return this._assert;
            }
            set
            {
                this._assert = value;
            }
        }

        public Ivi.Driver.PrecisionTimeSpan Return
        {
            get
            {
                return this._return;
            }
            set
            {
                this._return = value;
            }
        }

        public Ivi.Driver.PrecisionTimeSpan DetectStrobe
        {
            get
            {
                return this._strobe;
            }
            set
            {
                this._strobe = value;
            }
        }

        internal EdgeSet(SIG_COM_OBJ.EdgeSet edgeSet)
        {
            // Each plug-in time is a double in seconds, so an Assert of 0.00000001 becomes a 10 ns
            // span.
            this._assert = Ivi.Driver.PrecisionTimeSpan.FromSeconds(edgeSet.Assert);
            this._return = Ivi.Driver.PrecisionTimeSpan.FromSeconds(edgeSet.Return);
            this._strobe = Ivi.Driver.PrecisionTimeSpan.FromSeconds(edgeSet.Strobe);
        }
    }
}
