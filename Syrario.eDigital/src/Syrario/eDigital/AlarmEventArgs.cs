/*
 * Carries an alarm's type, its source and the index of that source to event handlers; all three
 * are fixed by the constructor.
 */
using System;

namespace Syrario.eDigital
{
    public sealed class AlarmEventArgs : EventArgs
    {
        public AlarmEventArgs(AlarmType type, AlarmSource source, int index)
        {
            Type = type;
            Source = source;
            SourceIndex = index;
        }

        public AlarmType Type { get; private set; }
        public AlarmSource Source { get; private set; }
        public int SourceIndex { get; private set; }
    }
}
