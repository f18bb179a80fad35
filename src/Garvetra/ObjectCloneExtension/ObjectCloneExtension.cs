/*
 * Deep copy of an object graph by reflection. Works on classes that are not serializable and have
 * no public constructor: each object is created uninitialized and its fields are copied one by one.
 * Strings, primitives, enums and structs holding only such values are shared as values; engine
 * objects, delegates and reflection types are shared by reference. An object met twice in the
 * graph is copied once, so the copy keeps the same sharing (and cycles) as the original.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Garvetra.ObjectCloneExtension
{
    public static class ObjectExtensions
    {
        public static object DeepCopy(this object original)
        {
            return copy(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        static object copy(object original, Dictionary<object, object> copies)
        {
            if (original == null)
            {
                return null;
            }
            Type type = original.GetType();
            if (isShared(type))
            {
                return original;
            }
            object done;
            if (copies.TryGetValue(original, out done))
            {
                return done;
            }

            if (type.IsArray)
            {
                Array source = (Array)original;
                Array clone = (Array)source.Clone();
                copies[original] = clone;
                if (!isShared(type.GetElementType()))
                {
                    int[] index = new int[source.Rank];
                    for (int n = 0; n < source.Length; n++)
                    {
                        // Turn the running count into one index per dimension
                        int rest = n;
                        for (int d = source.Rank - 1; d >= 0; d--)
                        {
                            index[d] = source.GetLowerBound(d) + rest % source.GetLength(d);
                            rest /= source.GetLength(d);
                        }
                        clone.SetValue(copy(source.GetValue(index), copies), index);
                    }
                }
                return clone;
            }

            if (original is IDictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                // Rebuilt rather than copied field by field: copied keys may hash differently
                IDictionary clone = (IDictionary)Activator.CreateInstance(type);
                copies[original] = clone;
                foreach (DictionaryEntry entry in (IDictionary)original)
                {
                    clone.Add(copy(entry.Key, copies), copy(entry.Value, copies));
                }
                return clone;
            }

            object result = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                copies[original] = result;
            }
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(result, copy(field.GetValue(original), copies));
                }
            }
            return result;
        }

        static bool isShared(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsPointer || type == typeof(string)
                || typeof(Delegate).IsAssignableFrom(type)
                || typeof(MemberInfo).IsAssignableFrom(type)
                || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (!type.IsValueType)
            {
                return false;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.FieldType.IsValueType || !isShared(field.FieldType))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
