using Intuit.Spc.Foundations.Portability.Util;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer;


namespace Intuit.Spc.Oip.Messaging.Client.Core.Transfer
{
  /// <summary>
  /// One file of a download job. It is fetched to TemporaryName, beside its local name, and moved to the
  /// local name when the job is finalized.
  /// </summary>
  public class DownloadFileImpl : IDownloadFile
  {
    public DownloadFileImpl(string localName, string remoteName)
    {
      LocalName = localName;
      RemoteName = remoteName;
      TemporaryName = localName + ".part";
    }

    public virtual bool IsCompleted()
    {
      return Status == DownloadFileStateEnum.Complete;
    }

    public virtual string LocalName { get; set; }
    public virtual string RemoteName { get; }
    public virtual string TemporaryName { get; }
    public virtual long BytesTotal { get; set; }
    public virtual long BytesTransferred { get; set; }

    public virtual double PercentComplete
    {
      get { return BytesTotal > 0 ? 100.0 * BytesTransferred / BytesTotal : (IsCompleted() ? 100.0 : 0.0); }
    }

    public virtual DownloadFileStateEnum Status { get; set; }
    public virtual int ErrorCode { get; set; }
    public virtual int ErrorCodeSpecific { get; set; }
    public virtual string ErrorDescription { get; set; }
    public virtual SpcfCalendar ErrorTime { get; set; }
  }
}
