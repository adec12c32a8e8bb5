/*
 * Holds a message's bytes and a map of string properties, with the content type stored as one of
 * those properties under a reserved key. The broker checks ExceedsMaxAllowableSize before sending
 * and then writes both to JSON, with the property keys in ordinal order.
 */
using System;
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;


namespace Intuit.Spc.Oip.Messaging.Client.Core
{
  /// <summary>
  /// The content of a message: its bytes and its string properties (the content type among them).
  /// </summary>
  public class PayloadImpl : IPayload
  {
    /// <summary>The most bytes that a payload may carry, its properties' keys and values included.</summary>
    public const int MAX_ALLOWABLE_SIZE = 64 * 1024;

    protected byte[] mContent = new byte[0];
    protected SpcfMap<string, string> mProperties = SpcfFactory.Instance.CreateHashMap<string, string>();

    public PayloadImpl()
    {
    }

    public virtual void SetProperty(string key, string propValue)
    {
      mProperties.Add(key, propValue);
    }

    public virtual string GetProperty(string name)
    {
      return mProperties.GetItem(name);
    }

    public virtual byte[] PayloadBytes
    {
      // A null value is stored as an empty array, so PayloadContent does not return null.
      set { mContent = value ?? new byte[0]; }
    }

    public virtual byte[] PayloadContent
    {
      get { return mContent; }
    }

    public virtual string ContentType
    {
      get { return GetProperty(ReservedPropertyValues.CONTENT_TYPE); }
      set { SetProperty(ReservedPropertyValues.CONTENT_TYPE, value); }
    }

    public virtual SpcfMap<string, string> Properties
    {
      get { return mProperties; }
    }

    public virtual SpcfCollection<string> PropertyKeysOrdered
    {
      // Ordinal order compares character codes, so Zone sorts before app.
      get { return new SpcfCollection<string>(mProperties.KeyList.OrderBy(key => key, StringComparer.Ordinal)); }
    }

    public virtual int MaxAllowableSize
    {
      get { return MAX_ALLOWABLE_SIZE; }
    }

    public virtual bool ExceedsMaxAllowableSize()
    {
      // A total of exactly 65,536 bytes is allowed. For example, 65,000 content bytes plus
      // properties counted at 600 give 65,600, which exceeds the limit.
      return mContent.Length + StringUtil.CountMapBytes(mProperties) > MaxAllowableSize;
    }
  }
}
