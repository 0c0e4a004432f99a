// Stands in for the fast serializer's writer: values tagged with their ObjType, kept as one byte array in a SerializationInfo.
using System.IO;
using System.Runtime.Serialization;

namespace FastSerializer
{
    /// <summary>
    /// AddToInfo stores a copy of all bytes written so far, each value as a tag byte followed by
    /// its binary form.
    /// </summary>
    public class SerializationWriter
    {
        internal const string InfoName = "data";
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        private SerializationWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public static SerializationWriter GetWriter()
        {
            return new SerializationWriter();
        }

        public void Write(bool value)
        {
            writer.Write((byte)ObjType.boolType);
            writer.Write(value);
        }

        public void Write(int value)
        {
            writer.Write((byte)ObjType.int32Type);
            writer.Write(value);
        }

        public void Write(float value)
        {
            writer.Write((byte)ObjType.singleType);
            writer.Write(value);
        }

        public void AddToInfo(SerializationInfo info)
        {
            writer.Flush();
            info.AddValue(InfoName, stream.ToArray());
        }
    }
}
