/*
 * Tracks a download job's files by local name, along with its settings, its callback listeners and
 * its state. The files are DownloadFileImpl objects. The listeners sit behind a lock and are
 * copied before being notified, and ChangeStatus moves the state, telling those listeners as it
 * does.
 */
using System.Collections.Generic;
using System.Linq;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;


namespace Intuit.Spc.Oip.Messaging.Client.Core.Transfer
{
  /// <summary>
  /// A download job: filled as a new job, then queued on the transfer broker, which runs it.
  /// </summary>
  public class DownloadJobImpl : INewDownloadJob, IQueuedDownloadJob
  {
    protected SpcfList<object> mFiles = SpcfFactory.Instance.CreateArrayList<object>();
    protected List<IDownloadListener> mListeners = new List<IDownloadListener>();
    protected DownloadJobStateEnum mStatus = DownloadJobStateEnum.Unqueued;

    public DownloadJobImpl()
    {
      // A new job starts Unqueued with Medium priority and a PRECONFIG proxy whose other two
      // arguments are null.
      Priority = DownloadPriorityEnum.Medium;
      Proxy = new DownloadProxy(DownloadProxy.PRECONFIG, null, null);
    }

    /// <summary>Adds a file; false when the job holds that local name already.</summary>
    public virtual bool AddFile(string localName, string remoteName)
    {
      // Local names are compared with ==, so the match is exact and case-sensitive.
      if (FindFile(localName) != null)
      {
        return false;
      }
      mFiles.Add(new DownloadFileImpl(localName, remoteName));
      return true;
    }

    public virtual bool RemoveFile(string localName)
    {
      DownloadFileImpl file = FindFile(localName);
      if (file == null)
      {
        return false;
      }
      // The remaining files go into a new list that replaces mFiles, so a list got earlier from
      // Files still holds the removed file.
      SpcfList<object> rest = SpcfFactory.Instance.CreateArrayList<object>();
      foreach (object other in mFiles.Where(other => other != file))
      {
        rest.Add(other);
      }
      mFiles = rest;
      return true;
    }

    private DownloadFileImpl FindFile(string localName)
    {
      // Each file is cast to DownloadFileImpl, the type AddFile stores.
      return mFiles.Cast<DownloadFileImpl>().FirstOrDefault(file => file.LocalName == localName);
    }

    public virtual string DisplayName { get; set; }
    public virtual DownloadPriorityEnum Priority { get; set; }

    /// <summary>Seconds without progress after which a file is in error; 0 waits without limit.</summary>
    public virtual int NoProgressTimeout { get; set; }

    public virtual DownloadProxy Proxy { get; set; }

    public virtual bool IsCompleted()
    {
      return mStatus == DownloadJobStateEnum.Complete;
    }

    public virtual bool HasErrors()
    {
      return mFiles.Cast<IDownloadFile>().Any(file => file.Status == DownloadFileStateEnum.Error);
    }

    public virtual void AddCallbackListener(IDownloadListener callback)
    {
      lock (mListeners)
      {
        mListeners.Add(callback);
      }
    }

    /// <summary>A snapshot of the listeners, for the broker to notify.</summary>
    public virtual SpcfList<IDownloadListener> Listeners
    {
      get
      {
        SpcfList<IDownloadListener> listeners = SpcfFactory.Instance.CreateArrayList<IDownloadListener>();
        lock (mListeners)
        {
          // Copying under the lock lets ChangeStatus call listeners without holding it. A listener
          // added during a notification is told only of later changes.
          mListeners.ForEach(listeners.Add);
        }
        return listeners;
      }
    }

    public virtual DownloadJobStateEnum Status
    {
      get { return mStatus; }
    }

    /// <summary>Sets the state and tells each listener of the change.</summary>
    public virtual void ChangeStatus(DownloadJobStateEnum newState)
    {
      DownloadJobStateEnum previous = mStatus;
      // The state is stored before listeners are told, so a listener that reads Status sees the
      // new state.
      mStatus = newState;
      // Setting the state the job already has tells no one.
      if (previous != newState)
      {
        foreach (IDownloadListener listener in Listeners)
        {
          listener.NotifyJobStatusChange(ID, previous, newState);
        }
      }
    }

    public virtual string ID { get; set; }
    public virtual SpcfCalendar CreationTime { get; set; }
    public virtual SpcfCalendar CompletionTime { get; set; }

    public virtual SpcfList<object> Files
    {
      get { return mFiles; }
    }
  }
}
