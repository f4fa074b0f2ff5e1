// Stand-in for Unity's UnityEngine.JsonUtility (see README): Unity's field rules, handed on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>Public or [SerializeField] fields, not [NonSerialized]; no properties, no dictionaries.</summary>
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) &&
                    t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    int at = 0;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        {
                            list.Insert(at++, f);
                        }
                    }
                }
                return list;
            }

            static bool Serializable(Type t)
            {
                if (t.IsArray)
                {
                    return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Serializable(t.GetGenericArguments()[0]);
                }
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                {
                    return true;
                }
                // Generic types other than List<T> are refused, so a field of a [Serializable]
                // Wrapper<int> is left out, while Unity serializes fields of such generic classes.
                return !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) &&
                    !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract)
                {
                    c.DefaultCreator = () => Create(objectType);
                }
                return c;
            }
        }

        /// <summary>
        /// NullValueHandling.Include writes a null nested [Serializable] class field as null,
        /// whereas Unity's JsonUtility never stores null for such fields and writes an object with
        /// default field values instead.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            Converters = { new ObjectReferenceConverter() }
        };

        /// <summary>Unity writes references to engine objects as instance ids; here they are written as ids and read back as null.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        static object Create(Type type) => type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            JsonSerializer serializer = JsonSerializer.Create(settings);
            var writer = new System.IO.StringWriter();
            using (var json = new JsonTextWriter(writer))
            {
                var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(obj.GetType());
                json.WriteStartObject();
                foreach (JsonProperty p in contract.Properties)
                {
                    json.WritePropertyName(p.PropertyName);
                    serializer.Serialize(json, p.ValueProvider.GetValue(obj), p.PropertyType);
                }
                json.WriteEndObject();
            }
            return writer.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            }
            object result = Create(type);
            JsonConvert.PopulateObject(json, result, settings);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json))
            {
                JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            }
        }
    }
}
