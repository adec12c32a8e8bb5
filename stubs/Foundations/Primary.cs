// Stand-in for the maker's foundation library (Intuit.Spc.Foundations, "Spcf"), which no registry serves:
// string helpers, logging and configuration that the OIP client calls, over the .NET library.
using System;
using System.Globalization;
using Intuit.Spc.Foundations.Portability.Collections;

namespace Intuit.Spc.Foundations.Primary
{
  public class SpcfStringUtil
  {
    public static string[] Split(string s, string separator)
    {
      return s.Split(separator);
    }
  }
}

namespace Intuit.Spc.Foundations.Primary.Logging
{
  public class SpcfLevel
  {
    public static readonly SpcfLevel Off = new SpcfLevel(0, "Off");
    public static readonly SpcfLevel Fatal = new SpcfLevel(1, "Fatal");
    public static readonly SpcfLevel Error = new SpcfLevel(2, "Error");
    public static readonly SpcfLevel Warn = new SpcfLevel(3, "Warn");
    public static readonly SpcfLevel Info = new SpcfLevel(4, "Info");
    public static readonly SpcfLevel Debug = new SpcfLevel(5, "Debug");
    public static readonly SpcfLevel Trace = new SpcfLevel(6, "Trace");

    private readonly int mSeverity;
    private readonly string mName;

    private SpcfLevel(int severity, string name)
    {
      mSeverity = severity;
      mName = name;
    }

    /// <summary>Whether a message at this level is written when the current level is the given one.</summary>
    internal bool IsEnabledAt(SpcfLevel current)
    {
      return mSeverity > 0 && mSeverity <= current.mSeverity;
    }

    public override string ToString()
    {
      return mName;
    }
  }

  public class SpcfLogManager
  {
    /// <summary>The level at and above which every logger writes; Warn by default.</summary>
    public static SpcfLevel Level { get; set; } = SpcfLevel.Warn;

    public static SpcfLogger GetLogger(Type type)
    {
      return new SpcfLogger(type.Name);
    }
  }

  /// <summary>Writes to standard error the messages at or above SpcfLogManager.Level.</summary>
  public class SpcfLogger
  {
    private readonly string mName;

    public SpcfLogger(string name)
    {
      mName = name;
    }

    public virtual void Debug(string message)
    {
      Log(SpcfLevel.Debug, message);
    }

    public virtual void Warn(string message)
    {
      Log(SpcfLevel.Warn, message);
    }

    private void Log(SpcfLevel level, string message)
    {
      if (level.IsEnabledAt(SpcfLogManager.Level))
      {
        Console.Error.WriteLine(level + " " + mName + ": " + message);
      }
    }
  }
}

namespace Intuit.Spc.Foundations.Primary.Config
{
  public interface ISpcfImmutableConfiguration
  {
    bool ContainsKey(string key);
    object GetEntry(string key);
    string GetString(string key);
    bool GetBoolean(string key);
    int GetInt(string key);
  }

  public interface ISpcfConfiguration : ISpcfImmutableConfiguration
  {
    void SetEntry(string key, object value);
    void SetBoolean(string key, bool value);
    ISpcfConfiguration Copy { get; }
  }
}

namespace Intuit.Spc.Foundations.Primary.Config.Util
{
  using Intuit.Spc.Foundations.Primary.Config;

  /// <summary>A configuration whose typed getters and setters work over GetEntry and SetEntry.</summary>
  public abstract class SpcfConfiguration : ISpcfConfiguration
  {
    public abstract void SetEntry(string key, object value);
    public abstract bool ContainsKey(string key);
    public abstract object GetEntry(string key);
    public abstract bool IsEmpty();
    public abstract ISpcfIterator<string> Keys { get; }
    public abstract ISpcfConfiguration Copy { get; }
    public abstract SpcfMap<string, object> ConfigurationEntries { get; }

    public virtual string GetString(string key)
    {
      object value = GetEntry(key);
      return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public virtual bool GetBoolean(string key)
    {
      bool value;
      return bool.TryParse(GetString(key), out value) && value;
    }

    public virtual int GetInt(string key)
    {
      return Convert.ToInt32(GetEntry(key), CultureInfo.InvariantCulture);
    }

    public virtual void SetBoolean(string key, bool value)
    {
      SetEntry(key, value);
    }
  }
}
