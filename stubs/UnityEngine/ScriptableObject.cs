// Stand-in for the Unity engine: ScriptableObject, a data object living outside the scene.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.s_ScriptableObjects.Add(so);
            Engine.CallMessage(so, "Awake", null);
            Engine.CallMessage(so, "OnEnable", null);
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = Engine.FindType(className);
            // A name that finds no ScriptableObject type gives null silently; Unity also gives
            // null but logs a message.
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            return CreateInstance(type);
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Engine.CallMessage(this, "OnDisable", null);
            Engine.CallMessage(this, "OnDestroy", null);
            m_Destroyed = true;
            Engine.s_ScriptableObjects.Remove(this);
        }

        internal override Object CloneObject()
        {
            ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(GetType(), true);
            copy.name = name;
            Cloner.CopyFields(this, copy, new System.Collections.Generic.Dictionary<Object, Object>());
            Engine.s_ScriptableObjects.Add(copy);
            return copy;
        }

        internal override void AfterInstantiate()
        {
            Engine.CallMessage(this, "Awake", null);
            Engine.CallMessage(this, "OnEnable", null);
        }
    }
}
