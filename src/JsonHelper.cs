/*
 * Lets UnityEngine.JsonUtility, which cannot read or write a top-level array, handle arrays by
 * wrapping them in an object with an "items" field.
 */
using UnityEngine;

public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        // The JSON has to be an object whose array sits under the "items" key.
        Wrapper<T> wrapper = UnityEngine.JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return UnityEngine.JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return UnityEngine.JsonUtility.ToJson(wrapper, prettyPrint);
    }

    [System.Serializable]
    class Wrapper<T>
    {
        public T[] items;
    }
}
