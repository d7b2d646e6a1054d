// Stand-in for UNet's NetworkWriter and NetworkReader: values written to and read back from bytes,
// each overload keeping its own size (strings length-prefixed, packed integers in 7-bit groups).
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly MemoryStream m_stream = new MemoryStream();
        readonly BinaryWriter m_writer;

        public NetworkWriter()
        {
            m_writer = new BinaryWriter(m_stream);
        }

        public void Write(int value)
        {
            m_writer.Write(value);
        }

        public void Write(ushort value)
        {
            m_writer.Write(value);
        }

        public void Write(float value)
        {
            m_writer.Write(value);
        }

        /// <summary>
        /// A null string is written as an empty one.
        /// </summary>
        public void Write(string value)
        {
            m_writer.Write(value ?? "");
        }

        public void WritePackedUInt32(uint value)
        {
            m_writer.Write7BitEncodedInt((int)value);
        }

        public byte[] ToArray()
        {
            m_writer.Flush();
            return m_stream.ToArray();
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader m_reader;

        public NetworkReader(byte[] buffer)
        {
            m_reader = new BinaryReader(new MemoryStream(buffer));
        }

        public int ReadInt32()
        {
            return m_reader.ReadInt32();
        }

        public ushort ReadUInt16()
        {
            return m_reader.ReadUInt16();
        }

        public float ReadSingle()
        {
            return m_reader.ReadSingle();
        }

        public string ReadString()
        {
            return m_reader.ReadString();
        }

        public uint ReadPackedUInt32()
        {
            return (uint)m_reader.Read7BitEncodedInt();
        }
    }
}
