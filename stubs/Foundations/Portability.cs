// Stand-in for the maker's foundation library (Intuit.Spc.Foundations, "Spcf"), which no registry serves:
// the portability types that the OIP client calls, written from their callers on the .NET library.
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Text;
using Intuit.Spc.Foundations.Portability.Util;

namespace Intuit.Spc.Foundations.Portability
{
  public class SpcfFactory
  {
    private static readonly SpcfFactory sInstance = new SpcfFactory();

    public static SpcfFactory Instance
    {
      get { return sInstance; }
    }

    public virtual SpcfMap<K, V> CreateHashMap<K, V>()
    {
      return new SpcfMap<K, V>();
    }

    public virtual SpcfList<T> CreateArrayList<T>()
    {
      return new SpcfArrayList<T>();
    }

    public virtual SpcfStringBuilder CreateStringBuilder(string s)
    {
      return SpcfStringBuilder.CreateInstance(s);
    }

    /// <summary>A calendar set to now.</summary>
    public virtual SpcfCalendar CreateCalendar()
    {
      return SpcfCalendar.Now;
    }
  }

  public class SpcfSystem
  {
    public static void SystemWriteOut(string s)
    {
      Console.WriteLine(s);
    }

    public static bool IsJavaPlatform()
    {
      return false;
    }
  }

  [Serializable]
  public class SpcfException : Exception
  {
    protected int mArchitectureId;
    protected int mModuleId;

    public SpcfException(string s) : base(s)
    {
    }

    public SpcfException(string s, Exception e) : base(s, e)
    {
    }

    public SpcfException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public virtual void OverrideArchitectureId(int architectureId)
    {
      mArchitectureId = architectureId;
    }

    public virtual void OverrideModuleId(int moduleId)
    {
      mModuleId = moduleId;
    }
  }

  public class SpcfStringBuilder
  {
    private readonly StringBuilder mBuilder;

    private SpcfStringBuilder(string s)
    {
      mBuilder = new StringBuilder(s);
    }

    public static SpcfStringBuilder CreateInstance(string s)
    {
      return new SpcfStringBuilder(s);
    }

    public virtual char CharAt(int index)
    {
      return mBuilder[index];
    }

    public virtual int Length
    {
      get { return mBuilder.Length; }
    }

    public override string ToString()
    {
      return mBuilder.ToString();
    }
  }

  public class SpcfInteger
  {
    private readonly int mValue;

    private SpcfInteger(int value)
    {
      mValue = value;
    }

    public static SpcfInteger ValueOf(string s)
    {
      return new SpcfInteger(int.Parse(s.Trim(), CultureInfo.InvariantCulture));
    }

    public virtual int IntValue()
    {
      return mValue;
    }
  }
}

namespace Intuit.Spc.Foundations.Portability.Util
{
  /// <summary>A point in time, in milliseconds since 1970 (UTC).</summary>
  public class SpcfCalendar
  {
    public static SpcfCalendar Now
    {
      get { return new SpcfCalendar { TimeInMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }; }
    }

    public virtual long TimeInMilliseconds { get; set; }
  }
}

namespace Intuit.Spc.Foundations.Portability.Text
{
  public enum SpcfDateTimeEnum
  {
    Iso8601
  }

  public class SpcfDateFormat
  {
    private const string ISO_8601 = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

    public static string Format(SpcfCalendar cal, SpcfDateTimeEnum format)
    {
      return DateTimeOffset.FromUnixTimeMilliseconds(cal.TimeInMilliseconds).UtcDateTime
        .ToString(ISO_8601, CultureInfo.InvariantCulture);
    }

    public static SpcfCalendar Parse(string s, SpcfDateTimeEnum format)
    {
      DateTimeOffset time = DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
      return new SpcfCalendar { TimeInMilliseconds = time.ToUnixTimeMilliseconds() };
    }
  }
}

namespace Intuit.Spc.Foundations.Portability.Reflect
{
  using System.Reflection;

  public class SpcfClass
  {
    /// <summary>The named assembly with the version, culture and key of the given type's assembly.</summary>
    public static string CreateAssemblyFullName(string assemblyName, Type sameVersionAs)
    {
      AssemblyName model = sameVersionAs.Assembly.GetName();
      AssemblyName name = new AssemblyName(assemblyName);
      name.Version = model.Version;
      name.CultureInfo = model.CultureInfo;
      name.SetPublicKeyToken(model.GetPublicKeyToken());
      return name.FullName;
    }

    public static object CreateInstanceFromName(string assemblyFullName, string className)
    {
      return Activator.CreateInstance(Assembly.Load(assemblyFullName).GetType(className, true));
    }
  }
}
