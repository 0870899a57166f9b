// Replacement for the rage.ToolLib library, which is not available; only what src/ calls.
using System;
using System.IO;

namespace rage.ToolLib
{
    // Key is the Jenkins one-at-a-time hash of the lower-cased Value.
    public class Hash
    {
        public string Value;

        public uint Key
        {
            get
            {
                uint key = 0;
                foreach (var c in Value.ToLowerInvariant())
                {
                    key += c;
                    key += key << 10;
                    key ^= key >> 6;
                }
                key += key << 3;
                key ^= key >> 11;
                key += key << 15;
                return key;
            }
        }
    }
}

namespace rage.ToolLib.Writer
{
    public class BinaryWriter : System.IO.BinaryWriter
    {
        private readonly bool m_isBigEndian;

        public BinaryWriter(Stream output, bool isBigEndian)
            : base(output)
        {
            m_isBigEndian = isBigEndian;
        }

        public override void Write(uint value) => WriteOrdered(BitConverter.GetBytes(value));

        public override void Write(float value) => WriteOrdered(BitConverter.GetBytes(value));

        private void WriteOrdered(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian == m_isBigEndian)
            {
                Array.Reverse(bytes);
            }
            base.Write(bytes);
        }
    }
}
