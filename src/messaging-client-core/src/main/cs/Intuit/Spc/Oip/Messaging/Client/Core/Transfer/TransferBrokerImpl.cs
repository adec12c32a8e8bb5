/*
 * Runs download jobs one at a time on a single background worker thread, which the first AddJob
 * starts. mJobs is the shared state and also the monitor: status changes happen under its lock,
 * and PulseAll wakes either the worker (waiting for an Active job) or a StopIfRunning caller
 * (waiting for mRunning to clear). The worker picks an Active job, marks it Transferring and runs
 * it outside the lock through Run and Fetch. The job ends Complete, or Suspended after a file
 * error; a suspend or cancel also stops it. FinalizeJob then moves a Complete job's temporary
 * files to their local names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;


namespace Intuit.Spc.Oip.Messaging.Client.Core.Transfer
{
  /// <summary>
  /// Runs download jobs in this process (no Windows download service here): one job at a time, the highest
  /// priority first, each file fetched over HTTP to a temporary file beside its local name.
  /// </summary>
  public class TransferBrokerImpl : ITransferBroker
  {
    /// <summary>
    /// Jobs not yet finalized or cancelled, in the order added; the lock and monitor for every
    /// field below.
    /// </summary>
    protected List<DownloadJobImpl> mJobs = new List<DownloadJobImpl>();
    /// <summary>
    /// The job the worker is running, or null between jobs; set and cleared under the lock.
    /// </summary>
    protected DownloadJobImpl mRunning;
    /// <summary>
    /// Replaced for each job; cancelling it makes the running Fetch throw
    /// OperationCanceledException, which Run handles.
    /// </summary>
    protected CancellationTokenSource mRunningCancel;
    /// <summary>
    /// Created once, in AddJob; Work never returns, so this one thread serves every job.
    /// </summary>
    protected Thread mWorker;

    public TransferBrokerImpl()
    {
    }

    public virtual bool UsingDownloadService()
    {
      return false;
    }

    /// <summary>Queues the job under a new ID; the job object is also the queued job.</summary>
    public virtual IQueuedDownloadJob AddJob(INewDownloadJob job)
    {
      // Only DownloadJobImpl objects can be queued; any other INewDownloadJob throws
      // InvalidCastException here.
      DownloadJobImpl queued = (DownloadJobImpl)job;
      lock (mJobs)
      {
        queued.ID = Guid.NewGuid().ToString();
        queued.CreationTime = SpcfCalendar.Now;
        mJobs.Add(queued);
        // Active makes the job eligible for Work's selection; the PulseAll below wakes the worker
        // if it is waiting.
        queued.ChangeStatus(DownloadJobStateEnum.Active);
        if (mWorker == null)
        {
          // IsBackground, so the worker does not keep the process alive.
          mWorker = new Thread(Work) { IsBackground = true };
          mWorker.Start();
        }
        // PulseAll rather than Pulse, because StopIfRunning callers wait on the same monitor.
        Monitor.PulseAll(mJobs);
      }
      return queued;
    }

    public virtual void SuspendJob(string jobID)
    {
      lock (mJobs)
      {
        DownloadJobImpl job = Job(jobID);
        // Only a queued (Active) or running (Transferring) job is suspended; in other states the
        // call does nothing.
        if (job.Status == DownloadJobStateEnum.Active || job.Status == DownloadJobStateEnum.Transferring)
        {
          // The status changes before the stop, so the cancelled Run finds the job no longer
          // Transferring and leaves its status alone.
          job.ChangeStatus(DownloadJobStateEnum.Suspended);
          StopIfRunning(job);
        }
      }
    }

    /// <summary>Queues a suspended job again; its files in error are tried again.</summary>
    public virtual void ResumeJob(string jobID)
    {
      lock (mJobs)
      {
        DownloadJobImpl job = Job(jobID);
        // Run skips only Complete files, so files left in Error or Suspended are fetched again
        // from byte zero.
        if (job.Status == DownloadJobStateEnum.Suspended)
        {
          job.ChangeStatus(DownloadJobStateEnum.Active);
          Monitor.PulseAll(mJobs);
        }
      }
    }

    /// <summary>Stops the job, deletes its temporary files and drops it from Jobs.</summary>
    public virtual void CancelJob(string jobID)
    {
      lock (mJobs)
      {
        DownloadJobImpl job = Job(jobID);
        // Cancelled first, so Work cannot pick the job again while it is being stopped.
        job.ChangeStatus(DownloadJobStateEnum.Cancelled);
        StopIfRunning(job);
        foreach (DownloadFileImpl file in job.Files)
        {
          // File.Delete does not throw for a file that was never created, as long as its folder
          // exists.
          File.Delete(file.TemporaryName);
        }
        // After this, Job(jobID) throws InvalidParameterException for this ID.
        mJobs.Remove(job);
      }
    }

    public virtual void CancelAllJobs()
    {
      // Jobs is a copy, so CancelJob removing entries from mJobs does not disturb this loop.
      foreach (IQueuedDownloadJob job in Jobs)
      {
        CancelJob(job.ID);
      }
    }

    /// <summary>Moves a complete job's files to their local names and drops the job from Jobs. A local name
    /// that can't be replaced gives the file a new name, of which the listeners are told.</summary>
    public virtual void FinalizeJob(string jobID)
    {
      lock (mJobs)
      {
        DownloadJobImpl job = Job(jobID);
        if (!job.IsCompleted())
        {
          throw new OipClientException("Download job " + jobID + " is " + job.Status + ", not Complete.");
        }
        foreach (DownloadFileImpl file in job.Files)
        {
          try
          {
            // Overwrites an existing file at the local name.
            File.Move(file.TemporaryName, file.LocalName, true);
          }
          catch (System.Exception e) when (e is IOException || e is UnauthorizedAccessException)
          {
            // The local name could not be replaced, for example because it is in use or is a
            // folder. Numbered names are tried until neither a file nor a folder has the name:
            // "d\report.pdf" gives "d\report (1).pdf", then "d\report (2).pdf".
            string previous = file.LocalName;
            string folder = Path.GetDirectoryName(Path.GetFullPath(previous));
            for (int i = 1; File.Exists(file.LocalName) || Directory.Exists(file.LocalName); i++)
            {
              file.LocalName = Path.Combine(folder, Path.GetFileNameWithoutExtension(previous) + " (" + i + ")"
                + Path.GetExtension(previous));
            }
            // The name is free, so no overwrite. If this throws, the files moved before it stay
            // moved and the job stays in Jobs.
            File.Move(file.TemporaryName, file.LocalName);
            foreach (IDownloadListener listener in job.Listeners)
            {
              listener.NotifyFileRenameOnFinalization(jobID, previous, file.LocalName);
            }
          }
        }
        // The job is dropped only after all its files are moved.
        mJobs.Remove(job);
      }
    }

    public virtual IQueuedDownloadJob GetJobByID(string jobID)
    {
      lock (mJobs)
      {
        // Null for an unknown ID; Job turns that into an exception.
        return mJobs.Find(job => job.ID == jobID);
      }
    }

    public virtual void AdjustJobNoProgressTimeout(string jobId, int newTimeout)
    {
      // Seconds. Fetch reads the value again at each progress step, so it applies to a running
      // file from its next read. Zero or less turns the stall check off.
      Job(jobId).NoProgressTimeout = newTimeout;
    }

    public virtual void AdjustJobPriority(string jobID, DownloadPriorityEnum priority)
    {
      // Priority is read only when Work picks the next job; a running job is not interrupted.
      Job(jobID).Priority = priority;
    }

    /// <summary>One step toward Foreground.</summary>
    public virtual void PromoteJobPriority(string jobID)
    {
      DownloadJobImpl job = Job(jobID);
      // Work runs smaller values first, so subtracting one raises the priority; Math.Max stops it
      // at Foreground.
      job.Priority = (DownloadPriorityEnum)Math.Max((int)DownloadPriorityEnum.Foreground, (int)job.Priority - 1);
    }

    /// <summary>One step toward Low.</summary>
    public virtual void DemoteJobPriority(string jobID)
    {
      DownloadJobImpl job = Job(jobID);
      // Adding one lowers the priority; Math.Min stops it at Low.
      job.Priority = (DownloadPriorityEnum)Math.Min((int)DownloadPriorityEnum.Low, (int)job.Priority + 1);
    }

    public virtual SpcfList<object> Jobs
    {
      get
      {
        // A copy taken under the lock: later adds and removals don't show in it, though the job
        // objects are shared.
        SpcfList<object> jobs = SpcfFactory.Instance.CreateArrayList<object>();
        lock (mJobs)
        {
          mJobs.ForEach(jobs.Add);
        }
        return jobs;
      }
    }

    private DownloadJobImpl Job(string jobID)
    {
      // GetJobByID takes the lock itself; Monitor locks are reentrant, so callers already holding
      // it are fine.
      DownloadJobImpl job = (DownloadJobImpl)GetJobByID(jobID);
      if (job == null)
      {
        throw new InvalidParameterException("No download job " + jobID + ".", "jobID");
      }
      return job;
    }

    /// <summary>Cancels the job's transfer if it runs, and waits until it has stopped unless called on the worker
    /// thread itself, as from a listener (called holding the lock).</summary>
    private void StopIfRunning(DownloadJobImpl job)
    {
      if (mRunning == job)
      {
        mRunningCancel.Cancel();
        // On the worker thread, for example from a listener inside Run, waiting would never end,
        // because only the worker clears mRunning after Run returns.
        while (mRunning == job && Thread.CurrentThread != mWorker)
        {
          // Wait releases the lock, which lets Work clear mRunning; Work's PulseAll then wakes
          // this caller.
          Monitor.Wait(mJobs);
        }
      }
    }

    private void Work()
    {
      while (true)
      {
        DownloadJobImpl job;
        lock (mJobs)
        {
          // OrderBy is stable, so jobs of equal priority run in the order they were added.
          while ((job = mJobs.Where(each => each.Status == DownloadJobStateEnum.Active)
            .OrderBy(each => each.Priority).FirstOrDefault()) == null)
          {
            // Woken by AddJob, ResumeJob, or the PulseAll after each job.
            Monitor.Wait(mJobs);
          }
          mRunning = job;
          mRunningCancel = new CancellationTokenSource();
          job.ChangeStatus(DownloadJobStateEnum.Transferring);
        }
        // Runs outside the lock, so other calls are not blocked during a transfer.
        Run(job, mRunningCancel.Token);
        lock (mJobs)
        {
          // Releases StopIfRunning waiters; the loop then looks again for an Active job.
          mRunning = null;
          Monitor.PulseAll(mJobs);
        }
      }
    }

    /// <summary>Fetches the job's files not yet complete; a file in error suspends the job.</summary>
    private void Run(DownloadJobImpl job, CancellationToken stop)
    {
      using HttpClient http = new HttpClient(HandlerFor(job.Proxy)) { Timeout = Timeout.InfiniteTimeSpan };
      // A copy of the unfinished files, so a resumed job goes on with those alone.
      foreach (DownloadFileImpl file in job.Files.Cast<DownloadFileImpl>().Where(file => !file.IsCompleted()).ToList())
      {
        try
        {
          Fetch(http, job, file, stop);
        }
        catch (OperationCanceledException) when (stop.IsCancellationRequested)
        {
          // Only a cancel of the job's own token gets here; Fetch turns a stall into a
          // DownloadFailure. The suspend or cancel that fired the token has already set the job's
          // status.
          file.Status = DownloadFileStateEnum.Suspended;
          return;
        }
        catch (DownloadFailure failure)
        {
          // The error is kept on the file, and the job goes no further: its remaining files are
          // not tried.
          file.Status = DownloadFileStateEnum.Error;
          file.ErrorCode = failure.Code;
          file.ErrorCodeSpecific = failure.SpecificCode;
          file.ErrorDescription = failure.Message;
          file.ErrorTime = SpcfCalendar.Now;
          // The listeners are called without the lock; each one is told of the file error first,
          // then of the job error.
          foreach (IDownloadListener listener in job.Listeners)
          {
            listener.NotifyFileError(job.ID, file.LocalName, file.RemoteName, failure.Code, failure.Message);
            listener.NotifyJobError(job.ID, failure.Code, failure.Message);
          }
          lock (mJobs)
          {
            // A suspend or cancel from a listener has already changed the status; it is kept.
            if (job.Status == DownloadJobStateEnum.Transferring)
            {
              job.ChangeStatus(DownloadJobStateEnum.Suspended);
            }
          }
          return;
        }
      }
      lock (mJobs)
      {
        // If the job was cancelled or suspended after its last file finished, that status is kept
        // rather than Complete.
        if (job.Status == DownloadJobStateEnum.Transferring)
        {
          job.CompletionTime = SpcfCalendar.Now;
          job.ChangeStatus(DownloadJobStateEnum.Complete);
        }
      }
    }

    /// <summary>Fetches one file to its temporary name; NoProgressTimeout seconds without a byte is an error.</summary>
    private static void Fetch(HttpClient http, DownloadJobImpl job, DownloadFileImpl file, CancellationToken stop)
    {
      Uri remote;
      // Only absolute URIs are accepted; anything else is MALFORMED_URL_ERROR_CODE.
      if (!Uri.TryCreate(file.RemoteName, UriKind.Absolute, out remote))
      {
        throw new DownloadFailure(DownloadFileError.MALFORMED_URL_ERROR_CODE, 0, "Malformed URL " + file.RemoteName);
      }
      file.Status = DownloadFileStateEnum.Transferring;
      // Every attempt starts from zero; a partial temporary file is not continued.
      file.BytesTransferred = 0;
      using CancellationTokenSource stalled = CancellationTokenSource.CreateLinkedTokenSource(stop);
      // CancelAfter restarts the timer on each call, so the stall timer measures time since the
      // last progress. With a timeout of 30, each buffer read moves the deadline to 30 seconds
      // later.
      Action progressed = delegate
      {
        if (job.NoProgressTimeout > 0)
        {
          stalled.CancelAfter(job.NoProgressTimeout * 1000);
        }
      };
      // Arms the timer before the request, so connecting and waiting for headers count too.
      progressed();
      try
      {
        using HttpResponseMessage response = http.GetAsync(remote, HttpCompletionOption.ResponseHeadersRead, stalled.Token)
          .GetAwaiter().GetResult();
        // A 404 is FILE_NOT_FOUND; any other status outside 2xx is BITS_REMOTE_FILE_ERROR. The
        // HTTP status, such as 503, becomes the specific code.
        if (!response.IsSuccessStatusCode)
        {
          throw new DownloadFailure(response.StatusCode == HttpStatusCode.NotFound ? DownloadFileError.FILE_NOT_FOUND_ERROR_CODE
            : DownloadFileError.BITS_REMOTE_FILE_ERROR, (int)response.StatusCode,
            "HTTP status " + (int)response.StatusCode + " for " + file.RemoteName);
        }
        // Without a Content-Length the total is 0, so PercentComplete stays 0 until the file is
        // Complete and then shows 100.
        file.BytesTotal = response.Content.Headers.ContentLength ?? 0;
        using Stream source = response.Content.ReadAsStream(stalled.Token);
        using FileStream target = OpenTemporary(file);
        byte[] buffer = new byte[81920];
        int read;
        // Each non-empty read counts as progress; a read of 0 ends the stream.
        while ((read = source.ReadAsync(buffer, stalled.Token).AsTask().GetAwaiter().GetResult()) > 0)
        {
          target.Write(buffer, 0, read);
          file.BytesTransferred += read;
          progressed();
        }
      }
      catch (OperationCanceledException e) when (!stop.IsCancellationRequested)
      {
        // The linked token fired but the job's token did not, so the stall timer ran out. A cancel
        // of the job passes on to Run unchanged.
        throw new DownloadFailure(DownloadFileError.BITS_GENERAL_TRANSPORT_ERROR, 0,
          "No progress for " + job.NoProgressTimeout + " seconds: " + e.Message);
      }
      catch (System.Exception e) when (e is HttpRequestException || e is IOException || e is NotSupportedException)
      {
        // DownloadFailure from OpenTemporary is not caught by these filters and reaches Run as it
        // is.
        throw new DownloadFailure(DownloadFileError.BITS_GENERAL_TRANSPORT_ERROR, 0, e.Message);
      }
      // Reached only after the whole stream has been written.
      file.Status = DownloadFileStateEnum.Complete;
    }

    private static FileStream OpenTemporary(DownloadFileImpl file)
    {
      try
      {
        // File.Create truncates an existing temporary file, so a retry starts clean.
        return File.Create(file.TemporaryName);
      }
      catch (System.Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        throw new DownloadFailure(DownloadFileError.BITS_LOCAL_FILE_ERROR, 0, e.Message);
      }
    }

    /// <summary>The job's proxy: none for NO_PROXY, the first of the list with its bypass list for OVERRIDE,
    /// the machine's settings for PRECONFIG.</summary>
    private static HttpMessageHandler HandlerFor(DownloadProxy proxy)
    {
      // A new handler for each Run; the HttpClient that takes it disposes it.
      SocketsHttpHandler handler = new SocketsHttpHandler();
      // A null proxy, or any other Usage such as PRECONFIG, keeps the handler's defaults, which
      // use the system proxy settings.
      if (proxy != null && proxy.Usage == DownloadProxy.NO_PROXY)
      {
        handler.UseProxy = false;
      }
      else if (proxy != null && proxy.Usage == DownloadProxy.OVERRIDE)
      {
        char[] separators = new char[] { ' ', ';', ',' };
        // Entries may be split by spaces, semicolons or commas. "<local>" sets BypassProxyOnLocal.
        // A wildcard entry becomes an anchored regex: "*.internal" gives "^.*\.internal$".
        string[] bypass = (proxy.BypassList ?? "").Split(separators, StringSplitOptions.RemoveEmptyEntries);
        // Only the first entry of ProxyList is used.
        handler.Proxy = new WebProxy(proxy.ProxyList.Split(separators, StringSplitOptions.RemoveEmptyEntries)[0],
          bypass.Contains("<local>"), bypass.Where(host => host != "<local>")
            .Select(host => "^" + Regex.Escape(host).Replace("\\*", ".*") + "$").ToArray());
      }
      return handler;
    }

    /// <summary>
    /// Carries the error codes from Fetch and OpenTemporary to Run, which copies them to the file
    /// and the listeners.
    /// </summary>
    private class DownloadFailure : System.Exception
    {
      public DownloadFailure(int code, int specificCode, string message) : base(message)
      {
        Code = code;
        SpecificCode = specificCode;
      }

      public int Code { get; }
      public int SpecificCode { get; }
    }
  }
}
