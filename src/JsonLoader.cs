/*
 * Decodes JSON text with JSON.JsonDecode and reads values at most two levels deep from the result,
 * which the code treats as a Hashtable of Hashtables, ArrayLists and scalars. Each GetValue
 * overload funnels into _getValue, filling in index 0 and an empty key when they are omitted.
 * _getValue accepts either raw JSON text or an already decoded Hashtable, while GetCount needs the
 * decoded Hashtable. Lookups that find nothing return null or 0 rather than throwing.
 */
using UnityEngine;
using System;
using System.Collections;

public class JsonLoader : MonoBehaviour
{
    public static object GetObject(string inJsonString)
    {
        return JSON.JsonDecode(inJsonString);
    }

    public static object GetValue(object inJsonObj, string inHashName, int inIndex, string inKey)
    {
        return _getValue(inJsonObj, inHashName, inIndex, inKey);
    }

    public static object GetValue(object inJsonObj, string inHashName, string inKey)
    {
        return _getValue(inJsonObj, inHashName, 0, inKey);
    }

    public static object GetValue(object inJsonObj, string inHashName)
    {
        return _getValue(inJsonObj, inHashName, 0, string.Empty);
    }

    public static int GetCount(object inJsonObj, string inHashName)
    {
        // The direct cast means a raw JSON string fails here with InvalidCastException, so callers
        // decode it first with GetObject.
        Hashtable lHash = (Hashtable)inJsonObj;
        if(lHash.ContainsKey(inHashName))
        {
            // The count is the key count of an object, the length of an array, 0 for a value whose
            // text is empty and 1 for any other scalar: for {"a":[1,2,3],"b":"x"}, "a" gives 3 and
            // "b" gives 1. A JSON null stored under the name makes GetType throw.
            Type lType = lHash[inHashName].GetType();
            if(lType == typeof(Hashtable))
            {
                Hashtable lTemp = (Hashtable)lHash[inHashName];
                return lTemp.Count;
            }
            else if(lType == typeof(ArrayList))
            {
                ArrayList lTemp = (ArrayList)lHash[inHashName];
                return lTemp.Count;
            }
            else if(string.IsNullOrEmpty(lHash[inHashName].ToString()))
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        return 0;
    }

    static object _getValue(object inJsonObj, string inHashName, int inIndex, string inKey)
    {
        // Text input is decoded on every call, so repeated lookups on the same string parse it
        // each time.
        if(inJsonObj.GetType() != typeof(Hashtable))
        {
            inJsonObj = GetObject((string)inJsonObj);
        }

        Hashtable lTemp;
        Hashtable lHash = (Hashtable)inJsonObj;
        if(lHash.ContainsKey(inHashName))
        {
            Type lType = lHash[inHashName].GetType();
            if(lType == typeof(Hashtable))
            {
                lTemp = (Hashtable)lHash[inHashName];
                // For a nested object inIndex is ignored and only inKey is looked up.
                if(lTemp.ContainsKey(inKey))
                {
                    return lTemp[inKey];
                }
            }
            else if(lType == typeof(ArrayList))
            {
                ArrayList lList = (ArrayList)lHash[inHashName];
                // An index past the end falls through to the final null.
                if(inIndex < lList.Count)
                {
                    // For an array of scalars the whole list comes back, ignoring index and key:
                    // {"ids":[1,2]} with name "ids" returns the ArrayList [1,2].
                    if(lList[inIndex].GetType() == typeof(Hashtable))
                    {
                        lTemp = (Hashtable)lList[inIndex];
                        if(lTemp.ContainsKey(inKey))
                        {
                            return lTemp[inKey];
                        }
                    }
                    else
                    {
                        return lList;
                    }
                }
            }
            else
            {
                // A scalar is returned as is, whatever key was passed.
                return lHash[inHashName];
            }
        }

        // Reached when the name, the key or the array index is missing.
        return null;
    }
}
