/*
 * Exercises the download side of a broker: jobs of HTTP files served by the in-process server,
 * their state changes as reported to a listener, finalization to local names, suspension on errors
 * and resume, queue order by priority, cancellation, and transport failures from a socket that
 * stalls or drops. Each test gets a fresh broker and target folder, and Job attaches the shared
 * RecordingListener so its queues collect the events of every job in arrival order. Serve writes
 * content into the server's folder and returns the URL that fetches it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Factory;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;
using Xunit;

namespace OipClient.Tests
{
  public class TransferTests
  {
    private readonly ITransferBroker mTransfer = TestServer.NewBroker().TransferBroker;
    private readonly string mTarget = Directory.CreateTempSubdirectory("oip-downloads").FullName;
    private readonly RecordingListener mListener = new RecordingListener();

    [Fact]
    public void JobOfTwoFilesIsDownloadedAndFinalizedToItsLocalNames()
    {
      // A directory already named b.txt makes the second file's local name taken, so finalizing is
      // expected to pick "b (1).txt" and report the rename.
      Directory.CreateDirectory(Path.Combine(mTarget, "b.txt"));
      INewDownloadJob job = Job("a.txt", Serve("alpha"));
      job.AddFile(Path.Combine(mTarget, "b.txt"), Serve("beta"));
      Assert.False(mTransfer.UsingDownloadService());
      IQueuedDownloadJob queued = mTransfer.AddJob(job);
      TestServer.WaitUntil(() => mListener.Events.Contains("Transferring>Complete"));
      // The exact list shows the job going Unqueued, Active, Transferring, Complete, with no other
      // transitions and no errors for either file.
      Assert.Equal(new[] { "Unqueued>Active", "Active>Transferring", "Transferring>Complete" }, mListener.Events);
      IDownloadFile file = (IDownloadFile)queued.Files[0];
      // "alpha" is 5 bytes in UTF-8.
      Assert.Equal(5, file.BytesTotal);
      Assert.Equal(100.0, file.PercentComplete);

      // Finalizing puts the downloaded files under their local names and removes the job, so it
      // can no longer be looked up.
      mTransfer.FinalizeJob(queued.ID);
      Assert.Equal("alpha", File.ReadAllText(Path.Combine(mTarget, "a.txt")));
      Assert.Equal("beta", File.ReadAllText(Path.Combine(mTarget, "b (1).txt")));
      Assert.Contains("renamed b (1).txt", mListener.Events);
      Assert.Null(mTransfer.GetJobByID(queued.ID));
    }

    [Fact]
    public void MissingRemoteFileSuspendsTheJobUntilResumed()
    {
      // An ftp job whose extra listener cancels it on its first job error; the test expects it to
      // end Cancelled.
      INewDownloadJob ftp = Job("ftp.txt", "ftp://127.0.0.1/x");
      ((IQueuedDownloadJob)ftp).AddCallbackListener(new RecordingListener { mCancelOnError = mTransfer });
      mTransfer.AddJob(ftp);
      string name = TestServer.NewName();
      // The named file does not exist yet, so the server answers 404 and the job is expected to
      // suspend with a file-not-found error.
      IQueuedDownloadJob queued = mTransfer.AddJob(Job("late.txt", "http://" + TestServer.Host + "/" + name));
      TestServer.WaitUntil(() => queued.Status == DownloadJobStateEnum.Suspended);
      Assert.Equal(DownloadJobStateEnum.Cancelled, ((IQueuedDownloadJob)ftp).Status);
      IDownloadFile file = (IDownloadFile)queued.Files[0];
      Assert.True(queued.HasErrors());
      Assert.Equal(DownloadFileStateEnum.Error, file.Status);
      Assert.Equal(DownloadFileError.FILE_NOT_FOUND_ERROR_CODE, file.ErrorCode);
      Assert.Equal(404, file.ErrorCodeSpecific);
      Assert.Contains("file error 70", mListener.Events);
      Assert.Contains("job error 70", mListener.Events);
      // A job with errors cannot be finalized; the broker throws OipClientException.
      Assert.Throws<OipClientException>(() => mTransfer.FinalizeJob(queued.ID));

      // Creating the file and resuming lets the retry succeed, and the test ends once the job
      // completes.
      File.WriteAllText(Path.Combine(TestServer.Folder, name), "here now");
      mTransfer.ResumeJob(queued.ID);
      TestServer.WaitUntil(queued.IsCompleted);
    }

    [Fact]
    public void QueuedJobsRunHighestPriorityFirstAndCancelDeletesTheTemporaryFile()
    {
      // A raw TCP server that never finishes its replies: it reads 16 request bytes, announces 100
      // bytes of content and sends only 10.
      TcpListener stalling = new TcpListener(IPAddress.Loopback, 0);
      stalling.Start();
      List<TcpClient> clients = new List<TcpClient>();
      Task.Run(() =>
      {
        while (true)
        {
          TcpClient client = stalling.AcceptTcpClient();
          clients.Add(client);
          byte[] request = new byte[16];
          client.GetStream().ReadExactly(request);
          client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100\r\n\r\n0123456789"));
          // The first 16 bytes cover the request's method and path; for /drop the server also
          // shuts down its sending side, so the client sees the body end after 10 of 100 bytes.
          if (Encoding.ASCII.GetString(request).Contains("/drop"))
          {
            client.Client.Shutdown(SocketShutdown.Send);
          }
        }
      });
      string slow = "http://127.0.0.1:" + ((IPEndPoint)stalling.LocalEndpoint).Port + "/slow";
      IQueuedDownloadJob running = mTransfer.AddJob(Job("slow.bin", slow));
      // Once 10 bytes have arrived, the slow job is transferring and the test expects jobs added
      // now to wait behind it.
      TestServer.WaitUntil(() => ((IDownloadFile)running.Files[0]).BytesTransferred == 10);
      IQueuedDownloadJob low = mTransfer.AddJob(Job("low.txt", Serve("low")));
      IQueuedDownloadJob high = mTransfer.AddJob(Job("high.txt", Serve("high")));
      // Demoting one job and promoting the other gives Low and High, so high is expected to start
      // before low once the running job is cancelled.
      mTransfer.DemoteJobPriority(low.ID);
      mTransfer.PromoteJobPriority(high.ID);
      Assert.Equal(DownloadPriorityEnum.Low, low.Priority);
      Assert.Equal(DownloadPriorityEnum.High, high.Priority);

      // Cancelling deletes the partial download, leaving no slow* file in the target, and drops
      // the job from the broker.
      mTransfer.CancelJob(running.ID);
      Assert.Empty(Directory.GetFiles(mTarget, "slow*"));
      Assert.Null(mTransfer.GetJobByID(running.ID));
      TestServer.WaitUntil(() => low.IsCompleted() && high.IsCompleted());
      // Started records jobs as they enter Transferring: the slow job, then high, then low.
      Assert.Equal(new[] { running.ID, high.ID, low.ID }, mListener.Started);

      INewDownloadJob stalled = Job("stalled.bin", slow);
      // A no-progress timeout of 1 lets the stalled transfer fail instead of waiting, suspending
      // the job with a general transport error.
      stalled.NoProgressTimeout = 1;
      IQueuedDownloadJob failed = mTransfer.AddJob(stalled);
      TestServer.WaitUntil(() => failed.Status == DownloadJobStateEnum.Suspended);
      Assert.Equal(DownloadFileError.BITS_GENERAL_TRANSPORT_ERROR, ((IDownloadFile)failed.Files[0]).ErrorCode);
      // The dropped connection ends the body early and is expected to give the same transport
      // error.
      IQueuedDownloadJob dropped = mTransfer.AddJob(Job("dropped.bin", slow.Replace("slow", "drop")));
      TestServer.WaitUntil(() => dropped.Status == DownloadJobStateEnum.Suspended);
      Assert.Equal(DownloadFileError.BITS_GENERAL_TRANSPORT_ERROR, ((IDownloadFile)dropped.Files[0]).ErrorCode);
      stalling.Stop();
    }

    private INewDownloadJob Job(string localName, string remoteName)
    {
      INewDownloadJob job = OipFactory.CreateDownloadJob();
      // NO_PROXY so the downloads go straight to the loopback servers.
      job.Proxy = new DownloadProxy(DownloadProxy.NO_PROXY, null, null);
      job.AddFile(Path.Combine(mTarget, localName), remoteName);
      ((IQueuedDownloadJob)job).AddCallbackListener(mListener);
      return job;
    }

    private static string Serve(string content)
    {
      string name = TestServer.NewName();
      File.WriteAllText(Path.Combine(TestServer.Folder, name), content);
      return "http://" + TestServer.Host + "/" + name;
    }

    private class RecordingListener : IDownloadListener
    {
      /// <summary>
      /// Concurrent queues because notifications arrive while the test thread is reading them in
      /// WaitUntil.
      /// </summary>
      public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
      public readonly ConcurrentQueue<string> Started = new ConcurrentQueue<string>();
      /// <summary>
      /// When set, each job error cancels that job through this broker.
      /// </summary>
      public ITransferBroker mCancelOnError;

      public void NotifyJobError(string jobID, int errorCode, string errorDescription)
      {
        Events.Enqueue("job error " + errorCode);
        mCancelOnError?.CancelJob(jobID);
      }

      public void NotifyFileError(string jobID, string localFileName, string remoteFileName, int errorCode, string errorDescription)
      {
        Events.Enqueue("file error " + errorCode);
      }

      public void NotifyJobStatusChange(string jobID, DownloadJobStateEnum previousState, DownloadJobStateEnum currentState)
      {
        Events.Enqueue(previousState + ">" + currentState);
        // Only entering Transferring records the job id, which gives the order in which jobs
        // started.
        if (currentState == DownloadJobStateEnum.Transferring)
        {
          Started.Enqueue(jobID);
        }
      }

      public void NotifyFileRenameOnFinalization(string jobID, string previousLocalName, string currentLocalName)
      {
        // Only the file name part is kept, e.g. "renamed b (1).txt".
        Events.Enqueue("renamed " + Path.GetFileName(currentLocalName));
      }
    }
  }
}
