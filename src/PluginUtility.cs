/*
 * Creates a GameObject with a component of type T, keeps it across scene loads, and returns the
 * component; each call makes a new object.
 */
using UnityEngine;

public static class PluginUtility
{
    public static T CreateSinglton<T>() where T: MonoBehaviour
    {
		System.Type typeObj = typeof(T);
		GameObject obj      = new GameObject(typeObj.FullName, typeObj);
		Object.DontDestroyOnLoad(obj);

		return obj.GetComponent<T>();
    }

    /// <summary>
    /// Names the object _ObjectName rather than T's full name.
    /// </summary>
    public static T CreateSinglton<T>(string _ObjectName) where T: MonoBehaviour
    {
		System.Type typeObj = typeof(T);
		GameObject obj      = new GameObject(_ObjectName, typeObj);
		Object.DontDestroyOnLoad(obj);

		return obj.GetComponent<T>();
    }
}
