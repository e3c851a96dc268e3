/*
 * Keeps a per-component registry in two separate dictionaries: one keyed by a generic type
 * argument, one keyed by a string id. CreateObject replaces any earlier entry for the same key.
 * GetObject returns default (null or zero) when the key is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravirel.Helpers
{
    public class IoC : MonoBehaviour
    {
        Dictionary<Type, object> objects = new Dictionary<Type, object>();
        Dictionary<string, object> stringObjects = new Dictionary<string, object>();
        

        public T GetObject<T>()
        {
            if (objects.ContainsKey(typeof(T)))
            {
                // The key is the T written at the call, not the object's runtime type, so
                // something stored through CreateObject<Base> is found only through
                // GetObject<Base>.
                return (T)objects[typeof(T)];
            }
            return default(T);
        }
        
        public T GetObject<T>(string key)
        {
            if (stringObjects.ContainsKey(key))
            {
                // A stored value whose type doesn't match T makes this cast throw
                // InvalidCastException.
                return (T)stringObjects[key];
            }
            return default(T);
        }

        public void CreateObject<T>(T obj)
        {
            if (objects.ContainsKey(typeof(T)))
            {
                objects[typeof(T)] = obj;
            }
            else
            {
                objects.Add(typeof(T), obj);
            }
        }
        
        public void CreateObject<T>(string id, T obj)
        {
            if (stringObjects.ContainsKey(id))
            {
                stringObjects[id] = obj;
            }
            else
            {
                stringObjects.Add(id, obj);
            }
        }
    }
}
