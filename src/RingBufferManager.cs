using System;

namespace GarvoBex
{
    /// <summary>
    /// One data packet from the chip.
    /// </summary>
    public class RecordData
    {
        public uint SeqNum { get; set; }
        public ushort DataLength { get; set; }
        public byte Checksum { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A thread-safe byte ring between the recorder's thread, which writes what the serial port
    /// gives, and the processing worker, which reads whole data packets.
    /// </summary>
    public class RingBufferManager
    {
        private readonly byte[] mBuffer;
        private readonly object mLock = new object();
        private int mHead;
        private int mCount;

        public RingBufferManager(int capacity)
        {
            mBuffer = new byte[capacity];
        }

        /// <summary>
        /// Returns false, writing nothing, when the bytes don't fit.
        /// </summary>
        public bool Write(byte[] data, int offset, int count)
        {
            lock (mLock)
            {
                if (count > mBuffer.Length - mCount)
                {
                    return false;
                }

                int tail = (mHead + mCount) % mBuffer.Length;
                int first = Math.Min(count, mBuffer.Length - tail);
                Array.Copy(data, offset, mBuffer, tail, first);
                Array.Copy(data, offset + first, mBuffer, 0, count - first);
                mCount += count;
                return true;
            }
        }

        /// <summary>
        /// Takes one whole data packet off the front, dropping bytes that don't start one.
        /// Returns false while no whole packet is there.
        /// </summary>
        public bool Read(out RecordData data)
        {
            lock (mLock)
            {
                while (true)
                {
                    int length = PrivevioProtocol.Frame(Peek, mCount, PrivevioProtocol.TypeData);
                    if (length < 0)
                    {
                        Drop(1);
                    }
                    else if (length == 0)
                    {
                        data = null;
                        return false;
                    }
                    else
                    {
                        data = PrivevioProtocol.Decode(Peek);
                        Drop(length);
                        return true;
                    }
                }
            }
        }

        public void Clear()
        {
            lock (mLock)
            {
                mHead = 0;
                mCount = 0;
            }
        }

        private byte Peek(int index)
        {
            return mBuffer[(mHead + index) % mBuffer.Length];
        }

        private void Drop(int count)
        {
            mHead = (mHead + count) % mBuffer.Length;
            mCount -= count;
        }
    }
}
