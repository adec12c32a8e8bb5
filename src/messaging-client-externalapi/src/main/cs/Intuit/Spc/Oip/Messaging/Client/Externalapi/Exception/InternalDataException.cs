using System;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception
{
  /// <summary>
  /// Data inside the client or from the server is not what it should be.
  /// </summary>
  [Serializable]
  public class InternalDataException : OipClientException
  {
    public InternalDataException(string s)
      : base(s)
    {
    }
  }
}
