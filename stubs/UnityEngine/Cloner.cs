// Stand-in for the Unity engine: the field copy behind Instantiate, following Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Copies a component's or ScriptableObject's fields: for the engine's own classes every field,
        // for scripts the serialized ones (public or [SerializeField], not [NonSerialized]).
        // References to objects inside the copied hierarchy point to their copies.
        internal static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
        {
            Behaviour sb = source as Behaviour;
            if ((object)sb != null) ((Behaviour)target).m_Enabled = sb.m_Enabled;
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly && !engineType) continue;
                    if (engineType) f.SetValue(target, CloneValue(f.GetValue(source), map, -1));
                    else if (IsSerialized(f) && IsSerializable(f.FieldType)) f.SetValue(target, CloneValue(f.GetValue(source), map, 0));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsLiteral) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // Types Unity serializes: primitives, strings, enums, the engine's structs and objects,
        // [Serializable] classes and structs of scripts, and arrays and lists of those.
        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type)) return true;
            // Jagged arrays and nested lists pass this check because element types are tested
            // recursively; Unity's serializer does not handle nested containers, so Instantiate
            // there would not copy such fields.
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (type.Assembly == typeof(Object).Assembly) return type.IsValueType || type == typeof(AnimationCurve) || type == typeof(RectOffset);
            if (type.IsAbstract || type.IsInterface || type.IsGenericType || type.Assembly == typeof(object).Assembly) return false;
            return (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        // depth < 0: an engine field, copied shallowly (arrays and lists copied, their items shared).
        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null array, list or [Serializable] script class stays null in the copy; Unity's
            // serializer has no null for these, so a clone made by Unity gets an empty array, an
            // empty list or a new instance.
            if (value == null) return null;
            Object obj = value as Object;
            if ((object)obj != null)
            {
                Object mapped;
                if (map.TryGetValue(obj, out mapped)) return mapped;
                return obj.m_Destroyed ? null : obj;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            if (depth > 10) return null;
            int next = depth < 0 ? depth : depth + 1;
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = (Array)source.Clone();
                if (source.Rank == 1)
                {
                    for (int i = 0; i < source.Length; i++) copy.SetValue(CloneValue(source.GetValue(i), map, next), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CloneValue(item, map, next));
                return copy;
            }
            if (depth < 0 || (type.Assembly == typeof(Object).Assembly && type.IsValueType)) return value;
            if (type == typeof(AnimationCurve)) return new AnimationCurve(((AnimationCurve)value).keys);
            if (type == typeof(RectOffset)) { RectOffset r = (RectOffset)value; return new RectOffset(r.left, r.right, r.top, r.bottom); }
            if (!IsSerializable(type)) return type.IsValueType ? value : null;
            object clone = type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) clone = ctor.Invoke(null);
            }
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!f.IsInitOnly && IsSerialized(f) && IsSerializable(f.FieldType)) f.SetValue(clone, CloneValue(f.GetValue(value), map, next));
                }
            }
            return clone;
        }
    }
}
