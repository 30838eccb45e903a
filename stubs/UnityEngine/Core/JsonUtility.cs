// Stand-in for Unity's UnityEngine.JsonUtility: public and [SerializeField] fields, nested [Serializable] types, lists, arrays, enums as numbers.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using MemoryStream stream = new MemoryStream();
            JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, options)) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // A ScriptableObject type gets a new instance filled from the JSON here, while Unity's
            // FromJson supports only plain classes and structs and rejects types derived from
            // UnityEngine.Object, ScriptableObject included.
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateRaw(type) : NewObject(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using JsonDocument doc = JsonDocument.Parse(json);
            Populate(doc.RootElement, objectToOverwrite);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Serialization.SerializedFields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (type == typeof(float)) w.WriteNumberValue(float.IsFinite((float)v) ? (float)v : 0f);
            else if (type == typeof(double)) w.WriteNumberValue(double.IsFinite((double)v) ? (double)v : 0d);
            else if (type == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (type.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (Serialization.ElementType(type) is Type element)
            {
                w.WriteStartArray();
                if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, element, depth);
                w.WriteEndArray();
            }
            else if (depth < 10) WriteObject(w, v ?? NewObject(type), depth + 1);
            else w.WriteNullValue();
        }

        private static void Populate(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            FieldInfo[] fields = Serialization.SerializedFields(obj.GetType());
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = Array.Find(fields, x => x.Name == p.Name);
                if (f != null) f.SetValue(obj, ReadValue(p.Value, f.FieldType, f.GetValue(obj)));
            }
        }

        private static object ReadValue(JsonElement e, Type type, object existing)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String when type == typeof(string): return e.GetString();
                // The stand-in's asset reference: a Resources path in place of Unity's {fileID, guid}.
                case JsonValueKind.String when typeof(Object).IsAssignableFrom(type): return Resources.Load(e.GetString(), type);
                case JsonValueKind.String when type.IsEnum: return Enum.Parse(type, e.GetString(), true);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return type == typeof(bool) ? e.GetBoolean() : existing;
                case JsonValueKind.Number when type.IsEnum:
                    return Enum.ToObject(type, e.TryGetInt64(out long n) ? n : (long)e.GetDouble());
                case JsonValueKind.Number when type == typeof(float): return (float)e.GetDouble();
                case JsonValueKind.Number when type == typeof(double): return e.GetDouble();
                case JsonValueKind.Number when type.IsPrimitive && type != typeof(bool):
                    return Convert.ChangeType(e.TryGetInt64(out long l) ? l : Math.Truncate(e.GetDouble()), type);
                case JsonValueKind.Array when Serialization.ElementType(type) is Type element:
                    IList items = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                    foreach (JsonElement item in e.EnumerateArray()) items.Add(ReadValue(item, element, null));
                    if (!type.IsArray) return items;
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    return array;
                case JsonValueKind.Object when Serialization.IsPlainSerializable(type):
                    object obj = existing ?? NewObject(type);
                    Populate(e, obj);
                    return obj;
                default:
                    return existing ?? DefaultOf(type);
            }
        }

        private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        private static object NewObject(Type type)
        {
            object obj = Serialization.NewInstance(type);
            Serialization.FillDefaults(obj);
            return obj;
        }
    }
}
