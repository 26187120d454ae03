/*
 * Types for received SDLC data. Each received word is paired with its status word, and a message
 * holds an array of these pairs. ToDataArray pulls out just the data words. GetEnumerator fits the
 * pattern foreach looks for, so a message can be iterated with foreach without implementing
 * IEnumerable.
 */
using System.Collections.Generic;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct RxSdlcAutoForwardBuffer
    {
        public int InitialCapacity { get; internal set; }
        public int CurrentCapacity { get; internal set; }
        public int HighwaterLevel { get; internal set; }
    }

    public struct RxSdlcData
    {
        public RxSdlcData(uint data, uint status)
        {
            Data = data;
            Status = status;
        }

        public uint Data { get; internal set; }
        public uint Status { get; internal set; }
    }

    public struct RxSdlcMessage
    {
        public RxSdlcMessage(List<RxSdlcData> data)
        {
            // ToArray copies the list, so later changes to it do not reach the message.
            MessageData = data.ToArray();

        }

        public RxSdlcData[] MessageData { get; internal set; }

        /// <summary>
        /// Builds a new array on every get, so callers may change the result freely.
        /// </summary>
        public uint[] ToDataArray
        {
            get
            {
                var dataArray = new List<uint>();
                foreach (var data in MessageData)
                {
                    dataArray.Add(data.Data);
                }
                return dataArray.ToArray();
            }
        }

        public MessageEnumerator GetEnumerator()
        {
            return new MessageEnumerator(this);
        }

        public class MessageEnumerator
        {
            private int nIndex;
            private RxSdlcMessage message;

            /// <summary>
            /// The struct is copied in, and the index starts at -1 so that the first MoveNext moves
            /// to element 0.
            /// </summary>
            public MessageEnumerator(RxSdlcMessage coll)
            {
                message = coll;
                nIndex = -1;
            }

            public bool MoveNext()
            {
                nIndex++;
                return (nIndex < message.MessageData.Length);
            }

            /// <summary>
            /// Valid only after MoveNext has returned true.
            /// </summary>
            public RxSdlcData Current
            {
                get { return message.MessageData[nIndex]; }
            }
        }
    }
}
