// Stands in for the fast serializer's reader: reads back, in order, what a SerializationWriter put in a SerializationInfo.
using System.IO;
using System.Runtime.Serialization;

namespace FastSerializer
{
    public class SerializationReader
    {
        private readonly BinaryReader reader;

        private SerializationReader(byte[] data)
        {
            reader = new BinaryReader(new MemoryStream(data));
        }

        public static SerializationReader GetReader(SerializationInfo info)
        {
            return new SerializationReader((byte[])info.GetValue(SerializationWriter.InfoName, typeof(byte[])));
        }

        public bool ReadBoolean()
        {
            Expect(ObjType.boolType);
            return reader.ReadBoolean();
        }

        public int ReadInt32()
        {
            Expect(ObjType.int32Type);
            return reader.ReadInt32();
        }

        public float ReadSingle()
        {
            Expect(ObjType.singleType);
            return reader.ReadSingle();
        }

        // Each value is preceded by its tag; reading it as another type is an error.
        private void Expect(ObjType type)
        {
            ObjType found = (ObjType)reader.ReadByte();
            if (found != type)
            {
                throw new SerializationException("Expected " + type + " but found " + found + " at byte " + (reader.BaseStream.Position - 1));
            }
        }
    }
}
