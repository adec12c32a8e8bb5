/*
 * Defines the base exception for the messaging client, which adds optional cause details and a
 * suggested resolution to the message held by SpcfException. The three ordinary constructors pass
 * the message and inner exception to the base and then set architecture id 101 and the client
 * module id. The serialization constructor and GetObjectData carry the two extra strings through
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Util;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception
{
  /// <summary>
  /// The base OIP API exception.
  /// </summary>
  [Serializable]
  public class OipClientException : SpcfException
  {
    private const long serialVersionUID = 182425564263468881L;

    public new const int MODULE_OIP_CLIENT = 50;
    public new const int MODULE_OIP_SERVER = 51;

    protected string mCauseDetails;
    protected string mSuggestedResolution;


    /** Constructor */
    public OipClientException (SerializationInfo info, StreamingContext context) : base(info, context)
    {
      mCauseDetails = info.GetString("mCauseDetails");
      mSuggestedResolution = info.GetString("mSuggestedResolution");
    }
    /// <summary>
    /// Writes the base data first, then both module constants and the two strings; only the two
    /// strings are read back by the serialization constructor.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("MODULE_OIP_CLIENT", MODULE_OIP_CLIENT);
      info.AddValue("MODULE_OIP_SERVER", MODULE_OIP_SERVER);
      info.AddValue("mCauseDetails", mCauseDetails);
      info.AddValue("mSuggestedResolution", mSuggestedResolution);
    }

    /** Constructor with no string msg  */
    public OipClientException()
      : base("")
    {
      OverrideArchitectureId(101);
      OverrideModuleId(MODULE_OIP_CLIENT);
    }

    /** Constructor */
    public OipClientException(string s)
      : base(s)
    {
      OverrideArchitectureId(101);
      OverrideModuleId(MODULE_OIP_CLIENT);
    }

    /** Constructor */
    public OipClientException(string s, System.Exception e)
      : base(s, e)
    {
      OverrideArchitectureId(101);
      OverrideModuleId(MODULE_OIP_CLIENT);
    }


    public override string ToString()
    {
      // Null parts are left out, so message m with cause c and no resolution gives "Msg: m; Cause:
      // c".
      string s = "Msg: "+Message;
      if(CauseDetails != null)
        s = s + "; Cause: "+CauseDetails;
      if(SuggestedResolution != null)
        s = s + "; Resolve: "+SuggestedResolution;
      return s;
    }

    public virtual string CauseDetails
    {
      get { return mCauseDetails; }
      set { mCauseDetails = value; }
    }

    public virtual string SuggestedResolution
    {
      get { return mSuggestedResolution; }
      set { mSuggestedResolution = value; }
    }

  }//end of class
}
