using System;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception
{
  /// <summary>
  /// A parameter given to the API is not valid; FieldName names it.
  /// </summary>
  [Serializable]
  public class InvalidParameterException : OipClientException
  {
    protected string mFieldName;

    public InvalidParameterException(string s, string fieldName)
      : base(s)
    {
      mFieldName = fieldName;
    }

    public virtual string FieldName
    {
      get { return mFieldName; }
    }
  }
}
