// Stand-in for the copying behind UnityEngine.Object.Instantiate (Unity engine): serialized fields, remapped references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Fields =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = asset;
                CopyFields(original, asset, map);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var root = Shape(source, map);
            root._activeSelf = false;
            root.name = source.name + "(Clone)";
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component component && component is not Transform)
                {
                    CopyFields(component, pair.Value, map);
                }
            }
            root.transform.SetParent(parent, false);
            if (position.HasValue)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation.Value;
            }
            root.SetActive(source._activeSelf);
            return (Object)map[original];
        }

        private static GameObject Shape(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { _activeSelf = source._activeSelf };
            if (source.transform is RectTransform)
            {
                go.AddComponent(typeof(RectTransform));
            }
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy)._enabled = behaviour._enabled;
                }
                go.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in source._children)
            {
                var copy = Shape(child, map);
                copy._parent = go;
                go._children.Add(copy);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); !IsBase(type); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Fields))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(target, Copy(field.GetValue(source), map));
                    }
                }
            }
        }

        private static bool IsBase(Type type) =>
            type == null || type == typeof(object) || type == typeof(ValueType) || type == typeof(Object) || type == typeof(Component)
            || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject);

        private static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute))
            && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType);

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            // Lists of lists pass this check, though Unity does not serialize nested collections.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface && !type.IsGenericType
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly;
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the clone, whereas Unity's serializer fills a null
                // field of a [Serializable] class with a new instance.
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case string:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        newList.Add(Copy(item, map));
                    }
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (type.IsValueType)
            {
                CopyFields(value, value, map);
                return value;
            }
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
