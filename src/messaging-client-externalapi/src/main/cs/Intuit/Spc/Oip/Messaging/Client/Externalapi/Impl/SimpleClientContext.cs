/*
 * Stores string values by key in one map and a type name for each key in a parallel map, both
 * filled together by Set. Get and GetValueType read the two maps back, KeyList exposes the keys of
 * the value map, and ToString joins the pairs into query-string style text.
 */
using System;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl
{
  public class SimpleClientContext : IClientContext
  {
    //------------------------------------------------------------------------
    protected SpcfMap<string, string> mKeyValueMap;
    protected SpcfMap<string, string> mKeyTypeMap;

    //------------------------------------------------------------------------
    public SimpleClientContext()
    {
      mKeyValueMap = SpcfFactory.Instance.CreateHashMap<string, string>();
      mKeyTypeMap = SpcfFactory.Instance.CreateHashMap<string, string>();
    }

    public virtual void Set(string key, string val, string valType)
    {
      mKeyValueMap.Add(key, val);
      // A null or empty type is recorded as "string", so _verifyTypeIsString treats untyped values
      // as strings.
      if (valType == null || valType.Equals(""))
      {
        mKeyTypeMap.Add(key, "string");
      }
      else
      {
        mKeyTypeMap.Add(key, valType);
      }
    }


    public virtual string Get(string key)
    {
      return mKeyValueMap.GetItem(key);
    }

    public virtual string GetValueType(string key)
    {
      return mKeyTypeMap.GetItem(key);
    }

    public virtual SpcfCollection<string> KeyList()
    {
      return mKeyValueMap.KeyList;
    }

    public override string ToString()
    {
      string outStr = "";
      ISpcfIterator<string> it = KeyList().Iterator;
      while(it.HasNext())
      {
        string s = it.Next();
        outStr += s+"="+Get(s);
        // The separator goes only between pairs, so keys a and b with values 1 and 2 give a=1&b=2,
        // in the map's iteration order.
        if (it.HasNext())
        {
          outStr += "&";
        }
      }
      return outStr;
    }

    public virtual bool _verifyTypeIsString(string key)
    {
      bool isString = false;
      // Returns false when the key has no value, so an absent key never reaches the type lookup.
      if (Get(key) != null)
        isString = GetValueType(key).Equals("string");
      return isString;
    }

    //end of class
  }
}
