// Stand-in for UNET's MessageBase: a message writes and reads its public fields (int, float, bool, string) in declaration order.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public abstract class MessageBase
    {
        private FieldInfo[] Fields()
        {
            return GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray();
        }

        internal void Write(BinaryWriter writer)
        {
            foreach (FieldInfo field in Fields())
            {
                object value = field.GetValue(this);
                // Only int, float, bool and string fields are handled, and any other type throws
                // NotSupportedException; UNET's MessageBase also offers overridable Serialize and
                // Deserialize and supports more field types.
                if (field.FieldType == typeof(int)) writer.Write((int)value);
                else if (field.FieldType == typeof(float)) writer.Write((float)value);
                else if (field.FieldType == typeof(bool)) writer.Write((bool)value);
                else if (field.FieldType == typeof(string)) writer.Write((string)value ?? string.Empty);
                else throw new NotSupportedException("MessageBase stand-in cannot send a field of type " + field.FieldType);
            }
        }

        internal void Read(BinaryReader reader)
        {
            foreach (FieldInfo field in Fields())
            {
                if (field.FieldType == typeof(int)) field.SetValue(this, reader.ReadInt32());
                else if (field.FieldType == typeof(float)) field.SetValue(this, reader.ReadSingle());
                else if (field.FieldType == typeof(bool)) field.SetValue(this, reader.ReadBoolean());
                else if (field.FieldType == typeof(string)) field.SetValue(this, reader.ReadString());
                else throw new NotSupportedException("MessageBase stand-in cannot read a field of type " + field.FieldType);
            }
        }
    }
}
