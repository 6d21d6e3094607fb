// Stand-in for the UnitySerializer save plug-in: writes and reads every instance field of the
// object graph (public or private, inherited ones too) with Newtonsoft.Json. Members marked
// [DoNotSerialize] and delegates are skipped; fields the constructor filled are replaced by the
// saved values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

/// <summary>
/// This attribute has no effect in this stub, which saves private fields of every class, whereas in
/// UnitySerializer it is what makes a class's private fields get saved.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SerializeAll : Attribute
{
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Event)]
public sealed class DoNotSerialize : Attribute
{
}

namespace Serialization
{
    public static class UnitySerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Formatting = Formatting.Indented
        };

        public static void SerializeToFile(object obj, string path, bool compress = false)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(obj, Settings));
        }

        /// <summary>Null when there is no file.</summary>
        public static T DeserializeFromFile<T>(string path, bool compress = false) where T : class
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings);
        }

        private class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType) || field.IsDefined(typeof(DoNotSerialize)))
                        {
                            continue;
                        }
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        if (!names.Add(property.PropertyName))
                        {
                            property.PropertyName = t.Name + "." + property.PropertyName;
                        }
                        properties.Add(property);
                    }
                }
                return properties;
            }
        }
    }
}
