// Stand-in for the OIP server, which cannot be had here; not the maker's server. An HttpListener on
// 127.0.0.1 that keeps channels, messages and destinations in memory per domain, answers the JSON calls
// of the client's transport (one POST of {"op", "customerId", "domain", "context", ...} per call, to the
// path of the op's service), and serves the files of FOLDER over GET as a source for download jobs.
// Start: dotnet run --project stubs/OipServer -- PORT [FOLDER]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace OipServer
{
  public class OipStandInServer
  {
    private static readonly Dictionary<string, string> sServiceOfOp = new Dictionary<string, string>
    {
      ["SendMessages"] = "Messaging", ["GetMessages"] = "Messaging",
      ["Ping"] = "ServerManager", ["ServerInfo"] = "ServerManager",
      ["CreateChannel"] = "ChannelManager", ["GetChannel"] = "ChannelManager", ["UpdateChannel"] = "ChannelManager",
      ["ClearChannel"] = "ChannelManager", ["DeleteChannel"] = "ChannelManager",
      ["GetChannelState"] = "ChannelManager", ["SetChannelState"] = "ChannelManager",
      ["UpdateDestination"] = "ChannelManager", ["GetDestination"] = "ChannelManager",
      ["FindMessage"] = "MessageManager", ["SetMessageSuspended"] = "MessageManager",
      ["GetMessageStatus"] = "MessageManager", ["DeleteMessage"] = "MessageManager",
      ["TransitionMessagesStage"] = "MessageManager", ["UpdateMessages"] = "MessageManager",
    };

    private readonly HttpListener mListener = new HttpListener();
    private readonly string mFolder;
    private readonly Dictionary<string, Domain> mDomains = new Dictionary<string, Domain>();

    public OipStandInServer(int port, string folder)
    {
      mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      mFolder = folder;
    }

    public static void Main(string[] args)
    {
      int port = int.Parse(args[0], CultureInfo.InvariantCulture);
      string folder = args.Length > 1 ? Path.GetFullPath(args[1]) : null;
      new OipStandInServer(port, folder).Start();
      Console.WriteLine("OIP stand-in server on http://127.0.0.1:" + port + "/" + (folder == null ? "" : ", files from " + folder));
      Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
      mListener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
      mListener.Close();
    }

    private void Serve()
    {
      while (true)
      {
        HttpListenerContext call;
        try
        {
          call = mListener.GetContext();
        }
        catch (Exception)
        {
          return;
        }
        ThreadPool.QueueUserWorkItem(_ => Handle(call));
      }
    }

    private void Handle(HttpListenerContext call)
    {
      try
      {
        if (call.Request.HttpMethod == "GET")
        {
          ServeFile(call);
          return;
        }
        JsonObject request = JsonNode.Parse(call.Request.InputStream).AsObject();
        JsonObject answer;
        lock (mDomains)
        {
          answer = Dispatch(call.Request.Url.AbsolutePath, request);
        }
        Reply(call, 200, answer);
      }
      catch (Exception e)
      {
        ServerError error = e as ServerError ?? new ServerError("Bad request", e.Message);
        Reply(call, 500, new JsonObject { ["error"] = error.Message, ["detail"] = error.Detail });
      }
    }

    private void ServeFile(HttpListenerContext call)
    {
      string path = mFolder == null ? null : Path.Combine(mFolder, Path.GetFileName(call.Request.Url.AbsolutePath));
      if (path == null || !File.Exists(path))
      {
        call.Response.StatusCode = 404;
        call.Response.Close();
        return;
      }
      byte[] content = File.ReadAllBytes(path);
      call.Response.ContentLength64 = content.Length;
      call.Response.OutputStream.Write(content, 0, content.Length);
      call.Response.Close();
    }

    private static void Reply(HttpListenerContext call, int status, JsonObject answer)
    {
      byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
      call.Response.StatusCode = status;
      call.Response.ContentType = "application/json";
      call.Response.ContentLength64 = body.Length;
      call.Response.OutputStream.Write(body, 0, body.Length);
      call.Response.Close();
    }

    private JsonObject Dispatch(string path, JsonObject request)
    {
      string op = (string)request["op"];
      string service;
      if (op == null || !sServiceOfOp.TryGetValue(op, out service))
      {
        throw new ServerError("Unknown operation", "No operation '" + op + "'");
      }
      if (!path.StartsWith("/" + service + "_", StringComparison.Ordinal))
      {
        throw new ServerError("Wrong service", "Operation " + op + " belongs to " + service + ", not to " + path);
      }
      string domainName = (string)request["domain"] ?? "default";
      Domain domain;
      if (!mDomains.TryGetValue(domainName, out domain))
      {
        domain = mDomains[domainName] = new Domain();
      }
      JsonObject answer = new JsonObject();
      string name = (string)request["name"];
      string id = (string)request["id"];
      switch (op)
      {
        case "Ping":
          break;
        case "ServerInfo":
          answer["info"] = new JsonObject
          {
            ["ServerVersion"] = "OIP stand-in 1.0", ["ServerTime"] = Format(DateTimeOffset.UtcNow),
            ["ChannelCount"] = "" + domain.Channels.Count, ["MessageCount"] = "" + domain.Messages.Count,
            ["PrivilegedSupported"] = "true",
          };
          break;
        case "CreateChannel":
          JsonObject channel = request["channel"].AsObject();
          if (domain.Channels.ContainsKey((string)channel["name"]))
          {
            throw new ServerError("Channel exists", "Channel " + channel["name"] + " exists already");
          }
          channel["state"] = "Enabled";
          domain.Channels[(string)channel["name"]] = (JsonObject)channel.DeepClone();
          break;
        case "UpdateChannel":
          JsonObject update = (JsonObject)request["channel"].DeepClone();
          update["state"] = domain.Channel((string)update["name"])["state"].DeepClone();
          domain.Channels[(string)update["name"]] = update;
          break;
        case "GetChannel":
          answer["channel"] = domain.Channel(name).DeepClone();
          break;
        case "ClearChannel":
          domain.Channel(name);
          string status = (string)request["status"];
          int? stage = (int?)request["stage"];
          answer["removed"] = domain.Messages.RemoveAll(message => (string)message["channel"] == name
            && (status == null || (StatusOf(message) == status && (int)message["stage"] == stage)));
          break;
        case "DeleteChannel":
          domain.Channel(name);
          domain.Channels.Remove(name);
          domain.Messages.RemoveAll(message => (string)message["channel"] == name);
          break;
        case "GetChannelState":
          answer["state"] = domain.Channel(name)["state"].DeepClone();
          break;
        case "SetChannelState":
          domain.Channel(name)["state"] = (string)request["state"];
          break;
        case "UpdateDestination":
          JsonObject destination = (JsonObject)request["destination"].DeepClone();
          domain.Destinations[(string)destination["name"]] = destination;
          break;
        case "GetDestination":
          if (!domain.Destinations.ContainsKey(name))
          {
            throw new ServerError("Destination not found", "No destination " + name);
          }
          answer["destination"] = domain.Destinations[name].DeepClone();
          break;
        case "SendMessages":
          answer["responses"] = new JsonArray(request["messages"].AsArray()
            .Select(message => (JsonNode)domain.Send((JsonObject)message.DeepClone())).ToArray());
          break;
        case "GetMessages":
          domain.GetMessages(request, answer);
          break;
        case "FindMessage":
          answer["message"] = domain.Message(id).DeepClone();
          break;
        case "SetMessageSuspended":
          domain.Message(id)["suspended"] = (bool)request["suspended"];
          break;
        case "GetMessageStatus":
          answer["status"] = StatusOf(domain.Messages.Find(message => (string)message["id"] == id));
          break;
        case "DeleteMessage":
          domain.Messages.Remove(domain.Message(id));
          break;
        case "TransitionMessagesStage":
          List<JsonObject> moved = request["ids"].AsArray().Select(each => domain.Message((string)each)).ToList();
          moved.ForEach(message => message["stage"] = (int)request["stage"]);
          break;
        case "UpdateMessages":
          answer["responses"] = new JsonArray(request["messages"].AsArray()
            .Select(message => (JsonNode)domain.Update((JsonObject)message.DeepClone())).ToArray());
          break;
      }
      return answer;
    }

    internal static string StatusOf(JsonObject message)
    {
      DateTimeOffset now = DateTimeOffset.UtcNow;
      if (message == null)
      {
        return "NotFound";
      }
      if ((bool)message["suspended"])
      {
        return "Suspended";
      }
      if (message["expire"] != null && Parse(message["expire"]) <= now)
      {
        return "Expired";
      }
      return message["start"] != null && Parse(message["start"]) > now ? "Scheduled" : "Active";
    }

    internal static DateTimeOffset Parse(JsonNode time)
    {
      return DateTimeOffset.Parse((string)time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
    }

    internal static string Format(DateTimeOffset time)
    {
      return time.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }
  }

  /// <summary>What one domain holds: channels, messages in the order received, destinations.</summary>
  internal class Domain
  {
    public readonly Dictionary<string, JsonObject> Channels = new Dictionary<string, JsonObject>();
    public readonly List<JsonObject> Messages = new List<JsonObject>();
    public readonly Dictionary<string, JsonObject> Destinations = new Dictionary<string, JsonObject>();

    public JsonObject Channel(string name)
    {
      JsonObject channel;
      if (name == null || !Channels.TryGetValue(name, out channel))
      {
        throw new ServerError("Channel not found", "No channel " + name);
      }
      return channel;
    }

    public JsonObject Message(string id)
    {
      JsonObject message = Messages.Find(each => (string)each["id"] == id);
      if (message == null)
      {
        throw new ServerError("Message not found", "No message " + id);
      }
      return message;
    }

    /// <summary>Nak for an unknown or disabled channel, Expire for a message expired already, else stored and Ack.</summary>
    public JsonObject Send(JsonObject message)
    {
      string type = "Ack";
      string detail = null;
      JsonObject channel;
      if (!Channels.TryGetValue((string)message["channel"] ?? "", out channel))
      {
        type = "Nak";
        detail = "Channel " + message["channel"] + " does not exist";
      }
      else if ((string)channel["state"] == "Disabled")
      {
        type = "Nak";
        detail = "Channel " + message["channel"] + " is disabled";
      }
      else
      {
        ApplyChannelDefaults(channel, message);
        if (OipStandInServer.StatusOf(message) == "Expired")
        {
          type = "Expire";
          detail = "Message expired before it was stored";
        }
        else
        {
          Messages.Add(message);
        }
      }
      return new JsonObject { ["id"] = (string)message["id"], ["type"] = type, ["detail"] = detail };
    }

    /// <summary>Ack and replaces the message of a known id on a known channel, Nak otherwise.</summary>
    public JsonObject Update(JsonObject message)
    {
      int index = Messages.FindIndex(each => (string)each["id"] == (string)message["id"]);
      string detail = null;
      JsonObject channel;
      if (index < 0)
      {
        detail = "No message " + message["id"];
      }
      else if (!Channels.TryGetValue((string)message["channel"] ?? "", out channel))
      {
        detail = "Channel " + message["channel"] + " does not exist";
      }
      else
      {
        ApplyChannelDefaults(channel, message);
        Messages[index] = message;
      }
      return new JsonObject { ["id"] = (string)message["id"], ["type"] = detail == null ? "Ack" : "Nak", ["detail"] = detail };
    }

    private static void ApplyChannelDefaults(JsonObject channel, JsonObject message)
    {
      if ((string)message["priority"] == "Default")
      {
        message["priority"] = channel["defaultPriority"].DeepClone();
      }
      DateTimeOffset start = message["start"] == null ? DateTimeOffset.UtcNow : OipStandInServer.Parse(message["start"]);
      message["start"] = OipStandInServer.Format(start);
      int timeToLive = (int)channel["defaultTtl"];
      if (message["expire"] == null && timeToLive > 0)
      {
        message["expire"] = OipStandInServer.Format(start.AddSeconds(timeToLive));
      }
    }

    /// <summary>The active messages of the stages asked for (or the channel's default stage), not in "seen",
    /// at most "limit" of them (limit &lt;= 0: all); none from a disabled channel.</summary>
    public void GetMessages(JsonObject request, JsonObject answer)
    {
      JsonObject channel = Channel((string)request["channel"]);
      string included = (string)request["context"]?["IncludeStage"];
      HashSet<int> stages = string.IsNullOrEmpty(included)
        ? new HashSet<int> { (int)channel["defaultStage"] }
        : new HashSet<int>(included.Split(',').Select(stage => int.Parse(stage.Trim(), CultureInfo.InvariantCulture)));
      HashSet<string> seen = new HashSet<string>(request["seen"]?.AsArray().Select(each => (string)each) ?? new string[0]);
      List<JsonObject> found = (string)channel["state"] == "Disabled" ? new List<JsonObject>() : Messages.Where(message =>
        (string)message["channel"] == (string)channel["name"] && OipStandInServer.StatusOf(message) == "Active"
        && stages.Contains((int)message["stage"]) && !seen.Contains((string)message["id"])).ToList();
      int limit = (int?)request["limit"] ?? 0;
      answer["more"] = limit > 0 && found.Count > limit;
      answer["messages"] = new JsonArray(found.Take(limit > 0 ? limit : found.Count).Select(message => message.DeepClone()).ToArray());
    }
  }

  internal class ServerError : Exception
  {
    public ServerError(string error, string detail) : base(error)
    {
      Detail = detail;
    }

    public string Detail { get; }
  }
}
