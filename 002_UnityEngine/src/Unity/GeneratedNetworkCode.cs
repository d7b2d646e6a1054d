/*
 * Static read and write helpers that serialize qualifying data and float arrays with the UNET
 * NetworkReader and NetworkWriter. Each reader must consume fields in exactly the order its writer
 * emits them. A driver record is written as the Guid string, the packed level, the lap-time float,
 * then the tyre type as an int. QualifyData is two driver records back to back, Driver1 then
 * Driver2. A float array is a ushort count followed by that many floats.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Unity
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class GeneratedNetworkCode {
        public static NetworkPlayer.QualifyDriverData _ReadQualifyDriverData_NetworkPlayer(NetworkReader reader) {
            return new NetworkPlayer.QualifyDriverData {Guid = reader.ReadString(), Level = (int) reader.ReadPackedUInt32(), LapTime = reader.ReadSingle(), TyreType = (ETyreType) reader.ReadInt32()};
        }

        public static NetworkPlayer.QualifyData _ReadQualifyData_NetworkPlayer(NetworkReader reader) {
            return new NetworkPlayer.QualifyData {Driver1 = _ReadQualifyDriverData_NetworkPlayer(reader), Driver2 = _ReadQualifyDriverData_NetworkPlayer(reader)};
        }

        public static void _WriteQualifyDriverData_NetworkPlayer(NetworkWriter writer, NetworkPlayer.QualifyDriverData value) {
            writer.Write(value.Guid);
            // Level is packed as an unsigned value, and the reader casts it back to int, so -1
            // round-trips through the bit pattern 4294967295.
            writer.WritePackedUInt32((UInt32) value.Level);
            writer.Write(value.LapTime);
            writer.Write((int) value.TyreType);
        }

        public static void _WriteQualifyData_NetworkPlayer(NetworkWriter writer, NetworkPlayer.QualifyData value) {
            _WriteQualifyDriverData_NetworkPlayer(writer, value.Driver1);
            _WriteQualifyDriverData_NetworkPlayer(writer, value.Driver2);
        }

        public static float[] _ReadArraySingle_None(NetworkReader reader) {
            // Because the count is read as a ushort, the largest array this reader can return has
            // 65535 elements.
            int num = reader.ReadUInt16();
            if (num == 0)
            {
                return new float[0];
            }
            float[] value = new float[num];
            for (int i = 0; i < num; i++)
            {
                value[i] = reader.ReadSingle();
            }
            return value;
        }

        public static void _WriteArraySingle_None(NetworkWriter writer, float[] value) {
            if (value == null)
            {
                // A null array is written as count zero, so on the other side it reads back as an
                // empty array rather than null.
                writer.Write((ushort) 0);
                return;
            }
            ushort num = (ushort) value.Length;
            writer.Write(num);
            for (ushort num2 = 0; num2 < value.Length; num2 += 1)
            {
                writer.Write(value[(int) num2]);
            }
        }
    }
}
