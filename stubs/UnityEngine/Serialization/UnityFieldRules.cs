// Stand-in for Unity's serializer field rules (engine not available here): a Newtonsoft contract resolver shared by JsonUtility and ES3.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace UnityStandIn
{
    // Unity's rules: instance fields only, public or [SerializeField]; const, static, readonly and
    // [NonSerialized] skipped; unsupported field types skipped (their string twins carry them).
    // JsonUtility mode: DateTime, BigInteger, dictionaries and jagged arrays skipped, nulls written as
    // "" / [] / an object with default fields, ISerializationCallbackReceiver called on every object.
    // ES3 mode: DateTime and dictionaries kept, nulls kept, no callbacks.
    internal sealed class UnityFieldRules : DefaultContractResolver
    {
        internal static readonly UnityFieldRules JsonUtilityRules = new UnityFieldRules(false);
        internal static readonly UnityFieldRules ES3Rules = new UnityFieldRules(true);

        // Nesting depth while writing (JsonUtility mode); past Unity's limit of 10 a null object stays null.
        [ThreadStatic] internal static int writeDepth;

        readonly bool es3;

        UnityFieldRules(bool es3)
        {
            this.es3 = es3;
        }

        internal JsonSerializer CreateSerializer(Formatting formatting = Formatting.None)
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.Formatting = formatting;
            serializer.ContractResolver = this;
            serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
            serializer.MissingMemberHandling = MissingMemberHandling.Ignore;
            serializer.NullValueHandling = es3 ? NullValueHandling.Include : NullValueHandling.Ignore;
            serializer.DateParseHandling = DateParseHandling.None;
            serializer.DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind;
            serializer.ReferenceLoopHandling = ReferenceLoopHandling.Error;
            return serializer;
        }

        internal static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return JToken.ReadFrom(reader);
            }
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // Base class fields first, as Unity writes them; a hidden base field of the same name is dropped.
            List<Type> chain = new List<Type>();
            for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            List<MemberInfo> members = new List<MemberInfo>();
            HashSet<string> names = new HashSet<string>();
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                List<MemberInfo> own = new List<MemberInfo>();
                foreach (FieldInfo field in chain[i].GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A base-class field whose name a derived class already serializes is dropped
                    // here without any message, unlike Unity, which reports the same field name
                    // being serialized more than once in a class and its parents.
                    if (IsSerialized(field) && names.Add(field.Name)) own.Add(field);
                }
                members.InsertRange(0, own);
            }
            return members;
        }

        bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSupported(field.FieldType, false);
        }

        bool IsSupported(Type type, bool element)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (type == typeof(DateTime)) return es3;
            if (type == typeof(BigInteger) || type == typeof(object) || type.IsPointer) return false;
            if (typeof(Delegate).IsAssignableFrom(type) || typeof(UnityEngine.Object).IsAssignableFrom(type)) return false;
            if (type.IsArray)
            {
                return !element && type.GetArrayRank() == 1 && IsSupported(type.GetElementType(), true);
            }
            if (type.IsGenericType)
            {
                Type def = type.GetGenericTypeDefinition();
                Type[] args = type.GetGenericArguments();
                if (def == typeof(List<>)) return !element && IsSupported(args[0], true);
                if (def == typeof(Dictionary<,>)) return es3 && !element && IsSupported(args[0], true) && IsSupported(args[1], true);
                if (def == typeof(Nullable<>)) return false;
            }
            if (type.IsInterface || type.IsAbstract || typeof(IEnumerable).IsAssignableFrom(type)) return false;
            string ns = type.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal)) return false;
            return true;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            property.Ignored = false;
            if (!es3)
            {
                FieldInfo field = (FieldInfo)member;
                property.ValueProvider = new NoNullValueProvider(property.ValueProvider, field.FieldType, field.DeclaringType);
            }
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType)
            {
                contract.OverrideCreator = null;
                contract.DefaultCreator = () => CreateDefault(objectType);
                contract.DefaultCreatorNonPublic = false;
            }
            if (!es3)
            {
                contract.OnSerializingCallbacks.Add((o, context) => writeDepth++);
                contract.OnSerializedCallbacks.Add((o, context) => writeDepth--);
            }
            if (!es3 && typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
            {
                contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            return contract;
        }

        // The parameterless constructor when there is one (its field defaults matter), else a blank object.
        internal static object CreateDefault(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            if (type.IsValueType) return Activator.CreateInstance(type);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's ToJson never writes null: null string -> "", null array/list -> [], null object -> defaults.
        sealed class NoNullValueProvider : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type fieldType;
            readonly Type declaringType;

            internal NoNullValueProvider(IValueProvider inner, Type fieldType, Type declaringType)
            {
                this.inner = inner;
                this.fieldType = fieldType;
                this.declaringType = declaringType;
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                object value = inner.GetValue(target);
                if (value != null || fieldType.IsValueType) return value;
                // A field of its own (or an enclosing) type stays null, so defaults cannot nest forever.
                if (fieldType.IsAssignableFrom(declaringType) || writeDepth > 10) return null;
                return CreateDefault(fieldType);
            }
        }
    }
}
