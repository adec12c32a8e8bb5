namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
	/// <summary>
	/// Every callback is a no-op and CanContinue always allows the call to go on, so a subclass
	/// overrides only the events it cares about.
	/// </summary>
	public class
	GetMessagesEmptyListener
		: IGetMessagesListener,
		  IApiCallListener
	{
		public GetMessagesEmptyListener()
		{
		}

		public virtual bool CanContinue()
		{
			// Always true, so this listener never asks a running call to stop.
			return true;
		}

		public virtual void NotifyMessagesReceived(string channelName, int count)
		{
		}

		public virtual void NotifyGettingMessagesForChannel(string channelName)
		{
		}

		public virtual void NotifyPercentComplete(int percentComplete)
		{
		}

		public virtual void NotifyComplete(IGetMessagesResponse result)
		{
		}

		public virtual void NotifyException(OipClientException ex)
		{
		}

		public virtual void NotifyApiCallAccepted()
		{
		}

		public virtual void NotifyCancelAcknowledged()
		{
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(GetMessagesEmptyListener));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
	public class
	ApiCallEmptyListener
		: IApiCallListener
	{
		public ApiCallEmptyListener()
		{
		}

		public virtual void NotifyApiCallAccepted()
		{
		}

		public virtual bool CanContinue()
		{
			// Always true, so this listener never asks a running call to stop.
			return true;
		}

		public virtual void NotifyException(OipClientException ex)
		{
			// The exception must not be null, since both its Message and its CauseDetails are read
			// for the warning. This is the only callback here that does anything.
			string msg = "ApiCallEmptyListener was notified of an Exception. Message: " + ex
				.Message + " ... ";
			msg += "Details: " + ex.CauseDetails;
			logger.Warn(msg);
		}

		public virtual void NotifyPercentComplete(int percentComplete)
		{
		}

		public virtual void NotifyCancelAcknowledged()
		{
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(ApiCallEmptyListener
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Transfer
{
	/// <summary>Class that contains constants for error code that the BitsDownloader can return.
	/// 	</summary>
	/// <remarks>Class that contains constants for error code that the BitsDownloader can return.
	/// 	</remarks>
	public class DownloadFileError
	{
		/// <summary>General file transfer error.</summary>
		/// <remarks>General file transfer error.</remarks>
		public const int BITS_GENERAL_FILE_ERROR = 10;

		/// <summary>General transport error.</summary>
		/// <remarks>General transport error.</remarks>
		public const int BITS_GENERAL_TRANSPORT_ERROR = 20;

		/// <summary>General BITS error.</summary>
		/// <remarks>General BITS error.</remarks>
		public const int BITS_GENERAL_QUEUE_ERROR = 30;

		/// <summary>Remote file error.</summary>
		/// <remarks>Remote file error.</remarks>
		public const int BITS_REMOTE_FILE_ERROR = 40;

		/// <summary>Local file error.</summary>
		/// <remarks>Local file error.</remarks>
		public const int BITS_LOCAL_FILE_ERROR = 50;

		/// <summary>Malformed URL error.</summary>
		/// <remarks>Malformed URL error.</remarks>
		public const int MALFORMED_URL_ERROR_CODE = 60;

		/// <summary>File not found error.</summary>
		/// <remarks>File not found error.</remarks>
		public const int FILE_NOT_FOUND_ERROR_CODE = 70;

		/// <summary>File not deletable error.</summary>
		/// <remarks>File not deletable error.</remarks>
		public const int UNDELETABLE_FILE_ERROR_CODE = 80;

		/// <summary>Error in finalizing file.</summary>
		/// <remarks>Error in finalizing file.</remarks>
		public const int FILE_FINALIZATION_ERROR_CODE = 90;

		/// <summary>General I/O error in file finalization.</summary>
		/// <remarks>General I/O error in file finalization.</remarks>
		public const int FILE_IO_ERROR_CODE = 100;

		/// <summary>
		/// The private constructor prevents instances, so this class serves only as a holder for
		/// the error code constants.
		/// </summary>
		private DownloadFileError()
		{
		}
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
	public class
	SendMessagesStoresEventListener
		: ISendMessagesListener,
		  IApiCallListener
	{
		/// <summary>Holds the result of the most recent non-empty NotifyMessagesSent() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent non-empty NotifyMessagesSent() call from the caller.
		/// 	</remarks>
		internal string mMessagesSend;

		/// <summary>Holds the argument of the most recent NotifySendingMessagesForChannel() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the argument of the most recent NotifySendingMessagesForChannel() call from the caller.
		/// 	</remarks>
		internal string mSendingMessagesForChannel;

		/// <summary>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</remarks>
		internal string mComplete;

		/// <summary>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</remarks>
		internal SpcfList<IMessageResponse> mCompleteResponse;

		/// <summary>Holds whether NotifyCancelIgnored was called or not.</summary>
		/// <remarks>Holds whether NotifyCancelIgnored was called or not.</remarks>
		internal bool mCancelIgnored;

		/// <summary>Holds whether the API call (SendMessages) was accepted.</summary>
		/// <remarks>Holds whether the API call (SendMessages) was accepted.</remarks>
		internal bool mApiCallAccepted;

		/// <summary>Holds the percent complete value from the most recent NotifyPercentComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the percent complete value from the most recent NotifyPercentComplete() call from the caller.
		/// 	</remarks>
		internal int mPercentComplete;

		/// <summary>Holds the exception from the most recent NotifyException() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the exception from the most recent NotifyException() call from the caller.
		/// 	</remarks>
		internal System.Exception mException;

		/// <summary>Holds whether the call was acknowledged as cancelled.</summary>
		/// <remarks>Holds whether the call was acknowledged as cancelled.</remarks>
		internal bool mCancelAck;

		/// <summary>Used to simulate a cancel from the java-calling-code.</summary>
		/// <remarks>Used to simulate a cancel from the java-calling-code.</remarks>
		internal bool mDebugCancelCall;

		public SendMessagesStoresEventListener()
		{
		}

		public virtual void NotifyMessagesSent(string channelName, int count)
		{
			// Channel and count are joined with a bar, so ("ch", 3) is stored as "ch|3". Each call
			// replaces the previous value.
			mMessagesSend = channelName + "|" + count;
		}

		public virtual void NotifySendingMessagesForChannel(string channelName)
		{
			mSendingMessagesForChannel = channelName;
		}

		public virtual void NotifyComplete(SpcfList<IMessageResponse> result)
		{
			// A null result throws here before either field is assigned, so a listener given null
			// never reports itself finished through completion. The string form is kept so that
			// IsFinished can test it for null.
			mComplete = result.ToString();
			mCompleteResponse = result;
		}

		public virtual void NotifyCancelIgnored(SpcfList<IMessageResponse> result)
		{
			// Only the flag is recorded, and the result argument is not kept.
			mCancelIgnored = true;
		}

		public virtual void NotifyApiCallAccepted()
		{
			mApiCallAccepted = true;
		}

		public virtual bool CanContinue()
		{
			// This returns false only after mDebugCancelCall has been set to true, which lets a
			// test ask the running call to stop as if the caller had cancelled.
			return !mDebugCancelCall;
		}

		public virtual void NotifyPercentComplete(int percentComplete)
		{
			mPercentComplete = percentComplete;
		}

		public virtual void NotifyException(OipClientException ex)
		{
			// Only the most recent exception is kept, and any earlier one is overwritten.
			mException = ex;
		}

		public virtual void NotifyCancelAcknowledged()
		{
			// Once set, this flag is never cleared, so IsFinished stays true for the rest of this
			// listener's life.
			mCancelAck = true;
		}

		public virtual bool IsCancelAck()
		{
			return mCancelAck;
		}

		public virtual bool IsApiCallAccepted()
		{
			return mApiCallAccepted;
		}

		public virtual bool IsCancelIgnored()
		{
			return mCancelIgnored;
		}

		public virtual bool IsFinished()
		{
			// Finished means any one of three outcomes has been recorded: a completion, a cancel
			// acknowledgement or an exception. A cancel that was ignored does not count.
			return mComplete != null || IsCancelAck() || Exception != null;
		}

		/// <summary>Holds the result of the most recent NotifyComplete() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call.
		/// 	</remarks>
		public virtual string Complete
		{
			get
			{
				return mComplete;
			}
		}

		/// <summary>Holds the result of the most recent NotifyComplete() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call.
		/// 	</remarks>
		public virtual SpcfList<IMessageResponse> CompleteResponse
		{
			get
			{
				return mCompleteResponse;
			}
		}

		/// <summary>Holds the exception from the most recent NotifyException() call.
		/// 	</summary>
		/// <remarks>Holds the exception from the most recent NotifyException() call.
		/// 	</remarks>
		public virtual System.Exception Exception
		{
			get
			{
				return mException;
			}
		}

		/// <summary>Holds the result of the most recent NotifyMessagesSent() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyMessagesSent() call.
		/// 	</remarks>
		public virtual string MessagesSend
		{
			get
			{
				return mMessagesSend;
			}
		}

		/// <summary>Holds the percent complete value from the most recent NotifyPercentComplete() call.
		/// 	</summary>
		/// <remarks>Holds the percent complete value from the most recent NotifyPercentComplete() call.
		/// 	</remarks>
		public virtual int PercentComplete
		{
			get
			{
				return mPercentComplete;
			}
		}

		/// <summary>Holds the result of the most recent NotifySendingMessagesForChannel() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifySendingMessagesForChannel() call.
		/// 	</remarks>
		public virtual string SendingMessagesForChannel
		{
			get
			{
				return mSendingMessagesForChannel;
			}
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(SendMessagesStoresEventListener
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
	/// <summary>Class StronglyTypedClientContext - made to allow for strongly typed operations on it.
	/// 	</summary>
	/// <remarks>Class StronglyTypedClientContext - made to allow for strongly typed operations on it.
	/// 	</remarks>
	/// <since>1.0</since>
	public class StronglyTypedClientContext : SimpleClientContext
	{
		public StronglyTypedClientContext()
		{
		}

		/// <since>1.1</since>
		public virtual SpcfList<int> IncludedStages
		{
			get
			{
				// A missing or empty value gives an empty list rather than null.
				string stageList = Get("IncludeStage");
				if (stageList == null || stageList.Equals
					(""))
				{
					return SpcfArrayList<object>.CreateInstance<int>();
				}
				// The stored form is a comma-separated list of integers. For example, "1,3,5"
				// becomes [1, 3, 5].
				string[] stages = SpcfStringUtil.Split(stageList, ",");
				// A new list is built on every read, so changing the returned list does not change
				// the stored value. Assign the list back through the setter to store it.
				SpcfList<int> includedStages = SpcfArrayList<object>.CreateInstance<int>();
				for (int i = 0; i < stages.Length; i++)
				{
					SpcfInteger nextStage = SpcfInteger.ValueOf(stages[i]);
					includedStages.Add(nextStage.IntValue());
				}
				return includedStages;
			}
			set
			{
				// Null and an empty list both store null, which the getter reads back as an empty
				// list.
				if (value == null || value.Size == 0)
				{
					Set("IncludeStage", null, "string");
					return;
				}
				string stageList = null;
				foreach (int next in value)
				{
					// The first value starts the string without a leading comma. For example, [2,
					// 4] is stored as "2,4".
					if (stageList == null)
					{
						stageList = "" + next;
					}
					else
					{
						stageList += "," + next;
					}
				}
				Set("IncludeStage", stageList, "string");
			}
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(StronglyTypedClientContext
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Util
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Config;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
	/// <summary>OipClientUtil useful methods (static).</summary>
	/// <remarks>
	/// OipClientUtil useful methods (static).
	/// </remarks>
	public class OipClientUtil
	{
		/// <summary>URL generator for MessageManager.</summary>
		/// <param name="requireSecureComm">whether secure comm is required, switches between https and http</param>
		/// <param name="host">the target server host</param>
		/// <returns>a server target url</returns>
		public static string GenerateMessageManagerUrl(bool requireSecureComm, string host)
		{
			// A non-null entry for this key takes precedence over the built URL, and in that case
			// requireSecureComm and host are ignored.
			string url = (string)sParamMap.GetItem("MESSAGE_MANAGER_URL");
			if (url == null)
			{
				url = requireSecureComm ? "https" : "http";
				url += "://" + host + "/MessageManager_" + ServerWSDLVersion + "/MessageManagerBean";
			}
			return url;
		}

		/// <summary>URL generator for MessageManager.</summary>
		/// <param name="config">the configuration to use to find the service</param>
		/// <returns>a server target url</returns>
		public static string GenerateMessageManagerUrl(ISpcfConfiguration config)
		{
			// Host and security come from OIP_SERVER_HOST and REQUIRE_SECURE_COMM.
			// REQUIRE_SECURE_COMM picks https when true and http when false.
			string host = config.GetString(OipConfigKeys.OIP_SERVER_HOST);
			bool requireSecureComm = config.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM);
			return GenerateMessageManagerUrl(requireSecureComm, host);
		}

		/// <summary>URL generator for Channels.</summary>
		/// <param name="requireSecureComm">whether secure comm is required, switches between https and http</param>
		/// <param name="host">the target server host</param>
		/// <returns>a server target url</returns>
		public static string GenerateChannelManagerUrl(bool requireSecureComm, string host)
		{
			// A non-null entry for this key is returned as is, and the arguments are ignored.
			string url = (string)sParamMap.GetItem("CHANNEL_MANAGER_URL");
			if (url == null)
			{
				url = requireSecureComm ? "https" : "http";
				url += "://" + host + "/ChannelManager_" + ServerWSDLVersion + "/ChannelManagerBean";
			}
			return url;
		}

		/// <summary>URL generator for Channels.</summary>
		/// <param name="config">the configuration to use to find the service</param>
		/// <returns>a server target url</returns>
		public static string GenerateChannelManagerUrl(ISpcfConfiguration config)
		{
			string host = config.GetString(OipConfigKeys.OIP_SERVER_HOST);
			bool requireSecureComm = config.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM);
			return GenerateChannelManagerUrl(requireSecureComm, host);
		}

		/// <summary>URL generator for Messaging.</summary>
		/// <param name="requireSecureComm">whether secure comm is required, switches between https and http</param>
		/// <param name="host">the target server host</param>
		/// <returns>a server target url</returns>
		public static string GenerateMessagingUrl(bool requireSecureComm, string host)
		{
			// A non-null entry for this key is returned as is, and the arguments are ignored.
			string url = (string)sParamMap.GetItem("MESSAGING_URL");
			if (url == null)
			{
				url = requireSecureComm ? "https" : "http";
				url += "://" + host + "/Messaging_" + ServerWSDLVersion + "/MessagingBean";
			}
			return url;
		}

		/// <summary>URL generator for Messaging.</summary>
		/// <param name="config">the configuration to use to find the service</param>
		/// <returns>a server target url</returns>
		public static string GenerateMessagingUrl(ISpcfConfiguration config)
		{
			string host = config.GetString(OipConfigKeys.OIP_SERVER_HOST);
			bool requireSecureComm = config.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM);
			return GenerateMessagingUrl(requireSecureComm, host);
		}

		/// <summary>URL generator for ServerManager.</summary>
		/// <param name="requireSecureComm">determines whether http or https should be used</param>
		/// <param name="host">the host for the server to locate at</param>
		/// <returns>a server target url</returns>
		public static string GenerateServerManagerUrl(bool requireSecureComm, string host)
		{
			// A non-null entry for this key is returned as is, and the arguments are ignored.
			string url = (string)sParamMap.GetItem("SERVER_MANAGER_URL");
			if (url == null)
			{
				url = requireSecureComm ? "https" : "http";
				url += "://" + host + "/ServerManager_" + ServerWSDLVersion + "/ServerManagerBean";
			}
			return url;
		}

		/// <summary>URL generator for ServerManager.</summary>
		/// <param name="config">the configuration to use to find the service</param>
		/// <returns>a server target url</returns>
		public static string GenerateServerManagerUrl(ISpcfConfiguration config)
		{
			string host = config.GetString(OipConfigKeys.OIP_SERVER_HOST);
			bool requireSecureComm = config.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM);
			return GenerateServerManagerUrl(requireSecureComm, host);
		}

		/// <summary>Version reference for the OIP client.</summary>
		/// <remarks>Version reference for the OIP client.</remarks>
		/// <returns>a string representing build tag of client</returns>
		public static string OipClientVersion
		{
			get
			{
				return "SNAPSHOT";
			}
		}

		/// <summary>Version reference for the currently supported OIP server.</summary>
		/// <remarks>Version reference for the currently supported OIP server.</remarks>
		public static string ServerWSDLVersion
		{
			get
			{
				// This value is part of every generated service path, so changing it moves all
				// four default URLs at once.
				return "v1_1";
			}
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(OipClientUtil));

		/// <summary>
		/// The map is static, so one set of URL overrides is shared by every caller in the process.
		/// </summary>
		private static SpcfMap<object, object> sParamMap = SpcfFactory.Instance.CreateHashMap
			<object, object>();
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener
{
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Listener;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
	/// <summary>Simple implements IGetMessagesListener and holds a series of public members to interrogate for info.
	/// 	</summary>
	/// <remarks>
	/// Simple implements IGetMessagesListener and holds a series of public members to interrogate for info.
	/// <p>
	/// Synchronization isn't an issue, because an consumer that is using this is presumably
	/// intending to use it in a synchronous fashion as they call getMessages().
	/// </remarks>
	public class GetMessagesStoresEventListener : GetMessagesLoggingListener, IGetMessagesListener,
		 IApiCallListener
	{
		/// <summary>Holds the result of the most recent non-null NotifyMessagesReceived() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent non-null NotifyMessagesReceived() call from the caller.
		/// 	</remarks>
		protected string mMessagesReceived;

		/// <summary>Holds the argument of the most recent NotifyGettingMessagesForChannel() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the argument of the most recent NotifyGettingMessagesForChannel() call from the caller.
		/// 	</remarks>
		protected string mGettingMessagesForChannel;

		/// <summary>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</remarks>
		protected string mComplete;

		/// <summary>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call from the caller.
		/// 	</remarks>
		protected IGetMessagesResponse mCompleteResponse;

		/// <summary>Holds whether the API call (GetMessages) was accepted.</summary>
		/// <remarks>Holds whether the API call (GetMessages) was accepted.</remarks>
		protected bool mApiCallAccepted;

		/// <summary>Holds the percent complete value from the most recent NotifyPercentComplete() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the percent complete value from the most recent NotifyPercentComplete() call from the caller.
		/// 	</remarks>
		protected int mPercentComplete;

		/// <summary>Holds the exception from the most recent NotifyException() call from the caller.
		/// 	</summary>
		/// <remarks>Holds the exception from the most recent NotifyException() call from the caller.
		/// 	</remarks>
		protected System.Exception mException;

		/// <summary>Holds whether the call was acknowledged as cancelled.</summary>
		/// <remarks>Holds whether the call was acknowledged as cancelled.</remarks>
		protected bool mCancelAck;

		/// <summary>Used to simulate a cancel from the java-calling-code.</summary>
		/// <remarks>Used to simulate a cancel from the java-calling-code.</remarks>
		protected bool mDebugCancelCall = false;

		/// <summary>
		/// The default constructor passes false for copyToConsole to the logging base.
		/// </summary>
		public GetMessagesStoresEventListener() : base(false)
		{
		}

		public GetMessagesStoresEventListener(bool copyToConsole) : base(copyToConsole)
		{
		}

		public override void NotifyMessagesReceived(string channelName, int count)
		{
			// The base listener is called first, so it sees every event before the field is
			// updated. If the base call throws, the stored value keeps its previous state.
			base.NotifyMessagesReceived(channelName, count);
			// Channel and count are joined with a bar, so ("ch", 3) is stored as "ch|3". Each call
			// replaces the previous value.
			mMessagesReceived = channelName + "|" + count;
		}

		public override void NotifyGettingMessagesForChannel(string channelName)
		{
			base.NotifyGettingMessagesForChannel(channelName);
			mGettingMessagesForChannel = channelName;
		}

		public override void NotifyComplete(IGetMessagesResponse result)
		{
			base.NotifyComplete(result);
			// A null result throws here after the base listener has already seen the call, and
			// neither field is assigned.
			mComplete = result.ToString();
			mCompleteResponse = result;
		}

		public override void NotifyApiCallAccepted()
		{
			base.NotifyApiCallAccepted();
			mApiCallAccepted = true;
		}

		public override bool CanContinue()
		{
			// The base CanContinue is not consulted, so the answer depends only on
			// mDebugCancelCall.
			return !mDebugCancelCall;
		}

		public override void NotifyPercentComplete(int percentComplete)
		{
			base.NotifyPercentComplete(percentComplete);
			mPercentComplete = percentComplete;
		}

		public override void NotifyException(OipClientException ex)
		{
			base.NotifyException(ex);
			// Only the most recent exception is kept, and once set it makes IsFinished true.
			mException = ex;
		}

		public override void NotifyCancelAcknowledged()
		{
			base.NotifyCancelAcknowledged();
			mCancelAck = true;
		}

		/// <summary>Useful to determine after the fact if the API was called connected to the server.
		/// 	</summary>
		/// <remarks>
		/// Useful to determine after the fact if the API was called connected to the server.
		/// </remarks>
		/// <returns>if the API call was accepted</returns>
		public virtual bool IsApiCallAccepted()
		{
			return mApiCallAccepted;
		}

		/// <summary>Useful to determine after the fact if the API was cancelled or not.</summary>
		/// <remarks>Useful to determine after the fact if the API was cancelled or not.</remarks>
		/// <returns>if the API call was acknowledged to be cancelled</returns>
		public virtual bool IsCancelAck()
		{
			return mCancelAck;
		}

		/// <summary>Useful to determine after the fact if the API was cancelled or not.</summary>
		/// <remarks>Useful to determine after the fact if the API was cancelled or not.</remarks>
		/// <returns>if the API call was finished or not</returns>
		public virtual bool IsFinished()
		{
			// This reads through the virtual Complete and Exception properties rather than the
			// fields, so a subclass that overrides them changes what counts as finished.
			return Complete != null || IsCancelAck() || Exception != null;
		}

		/// <summary>Holds the result of the most recent NotifyComplete() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call.
		/// 	</remarks>
		public virtual string Complete
		{
			get
			{
				return mComplete;
			}
		}

		/// <summary>Holds the result of the most recent NotifyComplete() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyComplete() call.
		/// 	</remarks>
		public virtual IGetMessagesResponse CompleteResponse
		{
			get
			{
				return mCompleteResponse;
			}
		}

		/// <summary>Holds the exception from the most recent NotifyException() call.
		/// 	</summary>
		/// <remarks>Holds the exception from the most recent NotifyException() call.
		/// 	</remarks>
		public virtual System.Exception Exception
		{
			get
			{
				return mException;
			}
		}

		/// <summary>Holds the result of the most recent NotifyGettingMessagesForChannel() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyGettingMessagesForChannel() call.
		/// 	</remarks>
		public virtual string GettingMessagesForChannel
		{
			get
			{
				return mGettingMessagesForChannel;
			}
		}

		/// <summary>Holds the result of the most recent NotifyMessagesReceived() call.
		/// 	</summary>
		/// <remarks>Holds the result of the most recent NotifyMessagesReceived() call.
		/// 	</remarks>
		public virtual string MessagesReceived
		{
			get
			{
				return mMessagesReceived;
			}
		}

		/// <summary>Holds the percent complete value from the most recent NotifyPercentComplete() call.
		/// 	</summary>
		/// <remarks>Holds the percent complete value from the most recent NotifyPercentComplete() call.
		/// 	</remarks>
		public virtual int PercentComplete
		{
			get
			{
				return mPercentComplete;
			}
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(GetMessagesStoresEventListener
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	/// <summary>Indicate values that are reserved by OIP at a system level.</summary>
	/// <remarks>Indicate values that are reserved by OIP at a system level.</remarks>
	/// <since>1.2</since>
	public class ReservedPropertyValues
	{
		/// <since>1.2</since>
		public const string CONTENT_TYPE = "content-type";

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(ReservedPropertyValues
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Types
{
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	/// <summary>The set of system property keys that are understood by the OIP system.</summary>
	/// <remarks>The set of system property keys that are understood by the OIP system. These keys are to be used
	/// 	with the ISpcfConfiguration framework. Their values are all string values, however through the
	/// 	configuration framework you can get typed values from the underlying string values.
	/// 	</remarks>
	public class OipConfigKeys
	{
		/// <summary>The Customer Id to use when communicating with OIP.</summary>
		/// <remarks>The Customer Id to use when communicating with OIP.</remarks>
		public const string CUSTOMER_ID = "CustomerId";

		/// <summary>The target host name (no protocol).</summary>
		/// <remarks>The target host name (no protocol).</remarks>
		public const string OIP_SERVER_HOST = "OipServerHost";

		/// <summary>The target domain for the request, default is 'default'.</summary>
		/// <remarks>The target domain for the request, default is 'default'.</remarks>
		public const string TARGET_DOMAIN = "TargetDomain";

		/// <summary>The directory that any persisted messages will be stored in.</summary>
		/// <remarks>The directory that any persisted messages will be stored in.</remarks>
		public const string PERSISTENCE_PATH = "PersistencePath";

		/// <summary>The number of milliseconds to allow for a network read timeout before considering the connection lost.
		/// 	</summary>
		/// <remarks>
		/// The number of milliseconds to allow for a network read timeout before considering the connection lost.
		/// 	</remarks>
		public const string TIMEOUT_MILLIS = "TimeoutMillis";

		/// <summary>Whether or not to require the underlying channel to be secured.</summary>
		/// <remarks>Whether or not to require the underlying channel to be secured.</remarks>
		public const string REQUIRE_SECURE_COMM = "RequireSecureComm";

		/// <summary>Frequency with which to check in a non-blocking call to see if it's completed.
		/// 	</summary>
		/// <remarks>Frequency with which to check in a non-blocking call to see if it's completed.
		/// 	</remarks>
		public const string ASYNC_THREAD_DELAY = "AsyncThreadDelay";

		/// <summary>Whether or not to stub client calls for testing purposes.</summary>
		/// <remarks>Whether or not to stub client calls for testing purposes.</remarks>
		public const string STUB_SERVER_CALLS = "StubServerCalls";

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(OipConfigKeys
			));
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl
{
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Portability.Collections;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Config;
	using Intuit.Spc.Foundations.Primary.Config.Util;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
	/// <summary>Internal SpcfConfiguration used by the client when no configuration is specified.
	/// 	</summary>
	/// <remarks>Internal SpcfConfiguration used by the client when no configuration is specified.
	/// 	</remarks>
	public class DefaultOipSpcfConfiguration : SpcfConfiguration
	{
		/// <summary>
		/// A field initializer runs before the base constructor, so the map already exists when any
		/// SetEntry call reaches it, even one made during base construction. The field is public
		/// and ConfigurationEntries returns this same instance, so outside changes to the map
		/// change this configuration.
		/// </summary>
		public SpcfMap<string, object> mEntryMap = SpcfFactory.Instance.CreateHashMap
			<string, object>();

		public DefaultOipSpcfConfiguration()
		{
			// These key strings must stay equal to the matching OipConfigKeys constants, because
			// the URL helpers read host and security settings through those constants.
			SetEntry("CustomerId", "oip_def");
			SetEntry("OipServerHost", "oipmsg-dev.example");
			SetEntry("TargetDomain", "default");
			SetEntry("PersistencePath", "C:\\temp");
			// The timeout is in milliseconds, so 60000 gives a 60 second network read timeout.
			SetEntry("TimeoutMillis", 60000);
			SetEntry("RequireSecureComm", true);
			SetEntry("AsyncThreadDelay", 8000);
			SetBoolean("StubServerCalls", false);
		}

		public override void SetEntry(string key, object value)
		{
			// Copy calls SetEntry on keys the constructor has already filled, so Add must replace
			// an existing entry for a copy to carry the source values.
			mEntryMap.Add(key, value);
		}

		public override bool ContainsKey(string key)
		{
			return mEntryMap.ContainsKey(key);
		}

		public override object GetEntry(string key)
		{
			return mEntryMap.GetItem(key);
		}

		public override bool IsEmpty()
		{
			// The constructor always adds entries, so this stays false unless the map is emptied
			// through the public field or ConfigurationEntries.
			return mEntryMap.Size == 0;
		}

		public override ISpcfIterator<string> Keys
		{
			get
			{
				return mEntryMap.KeyList.Iterator;
			}
		}

		public override ISpcfConfiguration Copy
		{
			get
			{
				// A fresh instance starts with all defaults, and then only the eight known keys
				// are copied over. Any other entry added to the source is not carried into the
				// copy.
				ISpcfConfiguration copy = new DefaultOipSpcfConfiguration();
				copy.SetEntry("CustomerId", GetEntry("CustomerId"));
				copy.SetEntry("OipServerHost", GetEntry("OipServerHost"));
				copy.SetEntry("TargetDomain", GetEntry("TargetDomain"));
				copy.SetEntry("PersistencePath", GetEntry("PersistencePath"));
				copy.SetEntry("TimeoutMillis", GetEntry("TimeoutMillis"));
				copy.SetEntry("RequireSecureComm", GetEntry("RequireSecureComm"));
				copy.SetEntry("AsyncThreadDelay", GetEntry("AsyncThreadDelay"));
				// StubServerCalls goes through the boolean accessors, both here and in the
				// constructor, while the other keys go through SetEntry and GetEntry.
				copy.SetBoolean("StubServerCalls", GetBoolean("StubServerCalls"));
				return copy;
			}
		}

		public override SpcfMap<string, object> ConfigurationEntries
		{
			get
			{
				return mEntryMap;
			}
		}

		public virtual ISpcfConfiguration InMemoryCopy
		{
			get
			{
				// This gives the same result as Copy, a new instance holding the eight known keys.
				return Copy;
			}
		}
	}
}

namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception
{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Serialization;
	using Intuit.Spc.Foundations.Portability;
	using Intuit.Spc.Foundations.Primary;
	using Intuit.Spc.Foundations.Primary.Logging;
	using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
	/// <summary>Denotes an error that is related to network access issues and the interrupting thereof.
	/// 	</summary>
	/// <remarks>
	/// Denotes an error that is related to network access issues and the interrupting thereof.
	/// </remarks>
	[Serializable]
	public class NetworkCommunicationException : OipClientException
	{
		/// <summary>Holds the HTTP status code if the HTTP transport was used and the HTTP response code was not 200.
		/// 	</summary>
		/// <remarks>Holds the HTTP status code if the HTTP transport was used and the HTTP response code was not 200.
		/// 	</remarks>
		private int mHttpStatus = -1;

		public NetworkCommunicationException(SerializationInfo info, StreamingContext context
			) : base(info, context)
		{
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context
			)
		{
			base.GetObjectData(info, context);
		}

		public NetworkCommunicationException(string s) : base(s)
		{
		}

		public NetworkCommunicationException(string s, System.Exception e) : base(s, e)
		{
		}

		/// <summary>
		/// This is the only constructor that records a status. All the others leave
		/// HttpStatusIfKnown at -1.
		/// </summary>
		public NetworkCommunicationException(string s, int httpStatus, System.Exception e)
			 : base(s, e)
		{
			mHttpStatus = httpStatus;
		}

		/// <summary>If the HTTP transport is configured to send over HTTP and not HTTPS then this can provide the HTTP status
		/// 	code for the raw failed communication.
		/// 	</summary>
		/// <remarks>
		/// If the HTTP transport is configured to send over HTTP and not HTTPS then this can provide the HTTP status
		/// 	code for the raw failed communication.
		/// 	</remarks>
		/// <returns>the HTTP status code or -1 if the value is not known</returns>
		public virtual int HttpStatusIfKnown
		{
			get
			{
				return mHttpStatus;
			}
		}

		private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(NetworkCommunicationException
			));
	}
}
