// Stand-in for the Unity engine: the plain file format of the assets Resources.Load builds beyond text and images.
// An asset file is a JSON object whose "$type" names what it holds:
//   "GameObject"  a prefab: "name", "active", "layer", "tag", "position", "rotation" (euler), "scale",
//                 "components" (objects with "$type" and the component's serialized fields or settable
//                 properties) and "children" (GameObjects of the same form).
//   "Material"    "shader" (a shader name) and "properties" (a name to a number, a colour {r,g,b,a},
//                 a vector {x,y,z,w} or a texture's resource path).
//   "Mesh", or a ScriptableObject class: its fields, or settable properties, by name.
// A rect is {x,y,width,height}. A value for an object reference is a string: "." or "./child/path" is an object inside the prefab
// (a GameObject, or its component of the field's type), anything else the resource path of another asset.
// A prefab is an asset: it stands outside the scene and wakes nothing until it is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    static class AssetFile
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // The type a file's "$type" names, or null when the file names none.
        internal static Type DescribedType(JsonElement _Root)
        {
            JsonElement type;
            if (_Root.ValueKind != JsonValueKind.Object || !_Root.TryGetProperty("$type", out type) || type.ValueKind != JsonValueKind.String) return null;
            string name = type.GetString();
            if (name == "GameObject") return typeof(GameObject);
            if (name == "Material") return typeof(Material);
            if (name == "Mesh") return typeof(Mesh);
            Type found = Engine.FindType(name);
            return found != null && typeof(ScriptableObject).IsAssignableFrom(found) ? found : null;
        }

        internal static Object Build(JsonElement _Root, Type _Described, string _Name)
        {
            if (_Described == typeof(GameObject))
            {
                List<KeyValuePair<Object, JsonElement>> links = new List<KeyValuePair<Object, JsonElement>>();
                GameObject root = BuildGameObject(_Root, _Name, null, links);
                foreach (KeyValuePair<Object, JsonElement> link in links) Fill(link.Key, link.Value, root);
                return root;
            }
            if (_Described == typeof(Material)) return BuildMaterial(_Root);
            Object asset = _Described == typeof(Mesh) ? new Mesh() : ScriptableObject.CreateInstance(_Described);
            Fill(asset, _Root, null);
            return asset;
        }

        static GameObject BuildGameObject(JsonElement _Element, string _Name, GameObject _Parent, List<KeyValuePair<Object, JsonElement>> _Links)
        {
            JsonElement value;
            GameObject go = new GameObject(_Element.TryGetProperty("name", out value) ? value.GetString() : _Name, false);
            if (_Element.TryGetProperty("active", out value)) go.m_ActiveSelf = value.GetBoolean();
            if (_Element.TryGetProperty("layer", out value)) go.layer = value.GetInt32();
            if (_Element.TryGetProperty("tag", out value)) go.tag = value.GetString();
            if (_Element.TryGetProperty("position", out value)) go.transform.localPosition = JsonUtility.FromJson<Vector3>(value.GetRawText());
            if (_Element.TryGetProperty("rotation", out value)) go.transform.localEulerAngles = JsonUtility.FromJson<Vector3>(value.GetRawText());
            if (_Element.TryGetProperty("scale", out value)) go.transform.localScale = JsonUtility.FromJson<Vector3>(value.GetRawText());
            if ((object)_Parent != null)
            {
                go.transform.m_Parent = _Parent.transform;
                _Parent.transform.m_Children.Add(go.transform);
            }
            if (_Element.TryGetProperty("components", out value))
            {
                foreach (JsonElement component in value.EnumerateArray())
                {
                    Type type = Engine.FindType(component.GetProperty("$type").GetString());
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("No component type " + component.GetProperty("$type").GetString());
                    _Links.Add(new KeyValuePair<Object, JsonElement>(Attach(go, type), component));
                }
            }
            if (_Element.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray()) BuildGameObject(child, "GameObject", go, _Links);
            }
            return go;
        }

        // Attaches a component and what it requires without waking them, as an asset's components are.
        static Component Attach(GameObject _Go, Type _Type)
        {
            // A component listed after one that required it fills the one already attached.
            Component existing = _Go.GetComponent(_Type);
            if (_Type == typeof(Transform) || ((object)existing != null && existing.GetType() == _Type)) return existing;
            foreach (RequireComponent req in _Type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && (object)_Go.GetComponent(t) == null) Attach(_Go, t);
                }
            }
            return _Go.AttachComponent(_Type);
        }

        static Material BuildMaterial(JsonElement _Element)
        {
            JsonElement value;
            Material material = new Material(_Element.TryGetProperty("shader", out value) ? Shader.Find(value.GetString()) : null);
            if (!_Element.TryGetProperty("properties", out value)) return material;
            foreach (JsonProperty property in value.EnumerateObject())
            {
                JsonElement v = property.Value;
                if (v.ValueKind == JsonValueKind.Number) material.SetFloat(property.Name, v.GetSingle());
                else if (v.ValueKind == JsonValueKind.String) material.SetTexture(property.Name, Resources.Load<Texture>(v.GetString()));
                else if (v.TryGetProperty("r", out _)) material.SetColor(property.Name, JsonUtility.FromJson<Color>(v.GetRawText()));
                else material.SetVector(property.Name, JsonUtility.FromJson<Vector4>(v.GetRawText()));
            }
            return material;
        }

        // Sets each named field, or else settable property, of the object; object references are resolved
        // inside the prefab _Root or loaded as resources.
        static void Fill(Object _Target, JsonElement _Element, GameObject _Root)
        {
            foreach (JsonProperty property in _Element.EnumerateObject())
            {
                if (property.Name == "$type") continue;
                FieldInfo field = FindField(_Target.GetType(), property.Name);
                if (field != null)
                {
                    field.SetValue(_Target, Read(property.Value, field.FieldType, _Root));
                    continue;
                }
                PropertyInfo setter = _Target.GetType().GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                if (setter == null || !setter.CanWrite) throw new ArgumentException(_Target.GetType().Name + " has no member " + property.Name);
                setter.SetValue(_Target, Read(property.Value, setter.PropertyType, _Root));
            }
        }

        static FieldInfo FindField(Type _Type, string _Name)
        {
            for (Type t = _Type; t != null && t != typeof(Object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(_Name, Members | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsInitOnly && !f.IsLiteral) return f;
            }
            return null;
        }

        static object Read(JsonElement _Value, Type _Type, GameObject _Root)
        {
            if (typeof(Object).IsAssignableFrom(_Type)) return _Value.ValueKind == JsonValueKind.String ? Reference(_Value.GetString(), _Type, _Root) : null;
            Type item = _Type.IsArray ? _Type.GetElementType()
                : _Type.IsGenericType && _Type.GetGenericTypeDefinition() == typeof(List<>) ? _Type.GetGenericArguments()[0] : null;
            if (item != null && typeof(Object).IsAssignableFrom(item) && _Value.ValueKind == JsonValueKind.Array)
            {
                IList list = _Type.IsArray ? (IList)Array.CreateInstance(item, _Value.GetArrayLength()) : (IList)Activator.CreateInstance(_Type);
                int i = 0;
                foreach (JsonElement x in _Value.EnumerateArray())
                {
                    object o = Read(x, item, _Root);
                    if (_Type.IsArray) list[i++] = o;
                    else list.Add(o);
                }
                return list;
            }
            if (_Type == typeof(Rect))
            {
                return new Rect(_Value.GetProperty("x").GetSingle(), _Value.GetProperty("y").GetSingle(),
                    _Value.GetProperty("width").GetSingle(), _Value.GetProperty("height").GetSingle());
            }
            return JsonUtility.FromJson(_Value.GetRawText(), _Type);
        }

        static Object Reference(string _Path, Type _Type, GameObject _Root)
        {
            GameObject go = null;
            if ((object)_Root != null && (_Path == "." || _Path.StartsWith("./", StringComparison.Ordinal)))
            {
                Transform t = _Path == "." ? _Root.transform : _Root.transform.Find(_Path.Substring(2));
                if ((object)t == null) throw new ArgumentException("No object " + _Path + " in " + _Root.name);
                go = t.gameObject;
            }
            else
            {
                Object asset = Resources.Load(_Path, typeof(Component).IsAssignableFrom(_Type) ? typeof(GameObject) : _Type);
                if (!(asset is GameObject)) return asset;
                go = (GameObject)asset;
            }
            if (_Type.IsAssignableFrom(typeof(GameObject))) return go;
            return go.GetComponent(_Type);
        }
    }
}
