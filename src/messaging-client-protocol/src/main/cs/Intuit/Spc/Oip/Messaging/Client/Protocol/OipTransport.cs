/*
 * Sends one operation to an OIP service over HTTP and turns the reply into a JsonObject or an
 * exception. The request body is the caller's args plus op, customerId and domain from the
 * configuration, and a context object copied from the client context. The first Post overload only
 * fills in the configured timeout. All instances share one HttpClient, and each call blocks on it
 * under its own time limit.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;


namespace Intuit.Spc.Oip.Messaging.Client.Protocol
{
  /// <summary>
  /// Posts one op to an OIP service as a JSON object {"op", "customerId", "domain", "context", ...}
  /// and gives back the server's JSON answer.
  /// </summary>
  public class OipTransport
  {
    /// <summary>
    /// The timeout is infinite here so that the only limit is the per-call CancelAfter below.
    /// </summary>
    private static readonly HttpClient sHttp = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(OipTransport));

    protected ISpcfConfiguration mConfig;

    public OipTransport(ISpcfConfiguration config)
    {
      mConfig = config;
    }

    public virtual JsonObject Post(string url, string op, IClientContext ctxt, JsonObject args, CancellationToken cancel)
    {
      return Post(url, op, ctxt, args, mConfig.GetInt(OipConfigKeys.TIMEOUT_MILLIS), cancel);
    }

    /// <summary>Posts the op; an {"error"} answer throws OipClientException (detail in CauseDetails), no answer
    /// within timeoutMillis, a failed connection or another HTTP status a NetworkCommunicationException.</summary>
    public virtual JsonObject Post(string url, string op, IClientContext ctxt, JsonObject args, int timeoutMillis,
      CancellationToken cancel)
    {
      // A given args object is changed in place, and any op, customerId, domain and context keys
      // in it are overwritten.
      JsonObject request = args ?? new JsonObject();
      request["op"] = op;
      request["customerId"] = mConfig.GetString(OipConfigKeys.CUSTOMER_ID);
      request["domain"] = mConfig.GetString(OipConfigKeys.TARGET_DOMAIN);
      JsonObject context = new JsonObject();
      if (ctxt != null)
      {
        // Each key of the client context is copied, and a null context gives an empty object.
        foreach (string key in ctxt.KeyList())
        {
          context[key] = ctxt.Get(key);
        }
      }
      request["context"] = context;
      logger.Debug(op + " to " + url);

      using CancellationTokenSource timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel);
      // The linked token trips when the caller cancels or after timeoutMillis. For example, 5000
      // gives 5 s, shared by the send and the body read.
      timeout.CancelAfter(timeoutMillis);
      HttpResponseMessage response;
      string body;
      try
      {
        response = sHttp.PostAsync(url, new StringContent(request.ToJsonString(), Encoding.UTF8, "application/json"),
          timeout.Token).GetAwaiter().GetResult();
        body = response.Content.ReadAsStringAsync(timeout.Token).GetAwaiter().GetResult();
      }
      catch (OperationCanceledException e) when (!cancel.IsCancellationRequested)
      {
        // Only a cancel caused by the timer lands here; a cancel by the caller propagates as
        // OperationCanceledException.
        throw new NetworkCommunicationException("No answer from " + url + " within " + timeoutMillis + " ms", e);
      }
      catch (HttpRequestException e)
      {
        // Connection failures are wrapped as NetworkCommunicationException along with the
        // HttpRequestException message.
        throw new NetworkCommunicationException("Cannot reach " + url + ": " + e.Message, e);
      }
      JsonObject answer = null;
      try
      {
        // A body that is not JSON, or JSON that is not an object, leaves answer null.
        answer = JsonNode.Parse(body) as JsonObject;
      }
      catch (System.Text.Json.JsonException)
      {
      }
      // The error field is checked before the status, so an error object sent with a failing
      // status still becomes OipClientException.
      if (answer != null && answer["error"] != null)
      {
        OipClientException error = new OipClientException((string)answer["error"]);
        error.CauseDetails = (string)answer["detail"];
        throw error;
      }
      // This branch is also taken on a success status with an unusable body. For example, 200 with
      // plain text gives "HTTP status 200 from" the url.
      if (!response.IsSuccessStatusCode || answer == null)
      {
        throw new NetworkCommunicationException("HTTP status " + (int)response.StatusCode + " from " + url,
          (int)response.StatusCode, null);
      }
      return answer;
    }
  }
}
