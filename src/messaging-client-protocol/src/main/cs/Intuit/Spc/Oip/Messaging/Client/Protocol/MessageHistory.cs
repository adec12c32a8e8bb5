using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;


namespace Intuit.Spc.Oip.Messaging.Client.Protocol
{
  /// <summary>
  /// The messages delivered to this customer, as (channel, id) lines of a file under the persistence path,
  /// so that a message is not delivered again, by this broker or a later one.
  /// </summary>
  public class MessageHistory
  {
    protected string mFile;
    protected List<Tuple<string, string>> mEntries = new List<Tuple<string, string>>();

    public MessageHistory(string persistencePath, string customerId)
    {
      mFile = Path.Combine(persistencePath, "oip-message-history-" + customerId + ".txt");
      if (File.Exists(mFile))
      {
        foreach (string line in File.ReadAllLines(mFile).Where(line => line.Contains('\t')))
        {
          string[] parts = line.Split('\t');
          mEntries.Add(Tuple.Create(parts[0], parts[1]));
        }
      }
    }

    public virtual SpcfList<string> IdsForChannel(string channel)
    {
      SpcfList<string> ids = SpcfFactory.Instance.CreateArrayList<string>();
      lock (mEntries)
      {
        mEntries.Where(entry => entry.Item1 == channel).ToList().ForEach(entry => ids.Add(entry.Item2));
      }
      return ids;
    }

    /// <summary>Records the message unless it is there; true when it was not.</summary>
    public virtual bool Record(string channel, string messageId)
    {
      lock (mEntries)
      {
        Tuple<string, string> entry = Tuple.Create(channel, messageId);
        if (mEntries.Contains(entry))
        {
          return false;
        }
        mEntries.Add(entry);
        Save();
        return true;
      }
    }

    /// <summary>Removes the entries that match; the count removed.</summary>
    public virtual int Remove(Func<string, string, bool> match)
    {
      lock (mEntries)
      {
        int removed = mEntries.RemoveAll(entry => match(entry.Item1, entry.Item2));
        Save();
        return removed;
      }
    }

    private void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(mFile)));
      File.WriteAllLines(mFile, mEntries.Select(entry => entry.Item1 + "\t" + entry.Item2));
    }
  }
}
