// Stand-ins for the small outside services: GoogleAnalyticsV4 and EventHitBuilder, the
// LocalNotification plugin and NativeShare write what they would send to the log; BestHTTP and
// UnityWebRequest read local files; SimpleJSON and cakman are only named in `using`.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EventHitBuilder
{
    public string Category { get; private set; } = "";
    public string Action { get; private set; } = "";
    public string Label { get; private set; } = "";
    public long Value { get; private set; }

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        Category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        Action = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        Label = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        Value = eventValue;
        return this;
    }

    public override string ToString()
    {
        return Category + " / " + Action + " / " + Label + " / " + Value;
    }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>Every event logged since the start, oldest first.</summary>
    public static readonly List<EventHitBuilder> Sent = new List<EventHitBuilder>();

    public void LogEvent(EventHitBuilder builder)
    {
        Sent.Add(builder);
        Debug.Log("analytics: " + builder);
    }
}

/// <summary>Local notifications: scheduling and cancelling are logged and kept in Pending.</summary>
public static class LocalNotification
{
    public static readonly Dictionary<int, string> Pending = new Dictionary<int, string>();

    internal static void Reset()
    {
        Pending.Clear();
        GoogleAnalyticsV4.Sent.Clear();
        NativeShare.Shared.Clear();
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor,
                                        bool sound = true, bool vibrate = true, bool lights = true,
                                        string bigIcon = "", string soundName = null, string channel = "default")
    {
        Pending[id] = title;
        Debug.Log("notification: schedule #" + id + " in " + (long)delay.TotalSeconds + " s: " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        Pending.Remove(id);
        Debug.Log("notification: cancel #" + id);
    }
}

public class NativeShare : MonoBehaviour
{
    public static readonly List<string> Shared = new List<string>();

    public void ShareScreenshotWithText(string text)
    {
        Shared.Add(text);
        Debug.Log("share: " + text.Replace("\n", " | "));
    }
}

namespace BestHTTP
{
    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public string DataAsText { get; internal set; }
    }

    /// <summary>Reads a file:// address; other addresses end in the Error state.</summary>
    public class HTTPRequest
    {
        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send()
        {
            Response = new HTTPResponse();
            try
            {
                Response.DataAsText = LocalFetch.Read(uri.OriginalString);
                State = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                Exception = e;
                State = HTTPRequestStates.Error;
            }
            // The callback runs inside Send, before it returns, while BestHTTP sends the request
            // in the background and calls back on a later frame; a failed read still calls back
            // here, with State set to Error.
            callback?.Invoke(this, Response);
            return this;
        }
    }

    internal static class LocalFetch
    {
        internal static string Read(string address)
        {
            if (address.StartsWith("file://")) return File.ReadAllText(new Uri(address).LocalPath);
            if (File.Exists(address)) return File.ReadAllText(address);
            throw new IOException("No network here: " + address);
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest
    {
        readonly string url;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation Send()
        {
            try
            {
                downloadHandler.text = BestHTTP.LocalFetch.Read(url);
            }
            catch (Exception e)
            {
                isError = true;
                error = e.Message;
            }
            // The operation is already done when returned, whereas Unity's UnityWebRequest
            // finishes its download on later frames, so code that yields on it here resumes at
            // once.
            return new DoneOperation();
        }

        class DoneOperation : AsyncOperation
        {
            public DoneOperation()
            {
                progress = 1f;
                isDone = true;
            }
        }
    }
}
