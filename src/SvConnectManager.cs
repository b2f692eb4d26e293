using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using ZenlaVia;

/// <summary>
/// The game's network layer: JSON over HTTP to the game server (UrlApi.GetUrl) and the asset host (UrlApi.GetAssetUrl).
/// </summary>
public class SvConnectManager : Singleton<SvConnectManager>
{
    public static string DeviceID;
    /// <summary>
    /// Requests in flight that change server data (bsave); SingleMgr defers its save while any is open.
    /// </summary>
    public static int DataSavingCount = 0;
    // Requests sent whose answer is not yet queued for Update (a host that runs game time faster than real time waits on it).
    public static int InFlight = 0;

    static HttpClient client = null;

    // Work finished on a pool thread waits here until the next Update runs it on the main thread.
    readonly ConcurrentQueue<Action> queMain = new ConcurrentQueue<Action>();
    CancellationTokenSource ctsConnect = new CancellationTokenSource();
    /// <summary>
    /// The request sent last: the next one goes out once it is answered, so the server sees them in the order they are called.
    /// </summary>
    Task taskLastSend = Task.CompletedTask;
    bool bStopped = false;
    int iSessionServer = 0;

    readonly Dictionary<string, Sprite> dicEventImage = new Dictionary<string, Sprite>();
    readonly Dictionary<string, List<Action<Sprite>>> dicEventWait = new Dictionary<string, List<Action<Sprite>>>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        if (client != null) return;
        client = new HttpClient();
        client.Timeout = TimeSpan.FromSeconds(30);
    }

    void Update()
    {
        Action action;
        while (queMain.TryDequeue(out action))
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>
    /// Cancels the requests in flight (each reports a NETWORK failure) and refuses every later one,
    /// so nothing reaches the server after an account or server was deleted.
    /// </summary>
    public void StopConnection()
    {
        bStopped = true;
        ctsConnect.Cancel();
    }

    #region requests

    public void RequestSvPost(bool bwait, int ikind, string url, Type returnType, Action<object, object> succ, Action<SvError, object> fail,
        object sendData, bool bsave = true, bool bauth = true, int iserver = -1)
    {
        byte[] body = AsteriskCode.EncodeJson(sendData);
        Send(HttpMethod.Post, ikind, url, body, bsave, iserver,
            text => DecodeResult(text, returnType, result => succ(result, sendData), error => fail(error, sendData)),
            error => fail(error, sendData));
    }

    public void RequestSvGet(bool bwait, int ikind, string url, Type returnType, Action<object> succ, Action<SvError> fail,
        bool bsave = true, bool bauth = true, int iserver = -1)
    {
        Send(HttpMethod.Get, ikind, url, null, bsave, iserver,
            text => DecodeResult(text, returnType, succ, fail), fail);
    }

    /// <summary>
    /// Raw text, e.g. Localization.xml or BanWord.xml from the asset host.
    /// </summary>
    public void RequestSvString(bool bwait, int ikind, string url, Action<string> succ, Action<SvError> fail)
    {
        Send(HttpMethod.Get, ikind, url, null, false, -1, succ, fail);
    }

    /// <summary>
    /// The picture of an event (dEvent.path) from the asset host, loaded once and kept; a failed
    /// download hands null so the caller still fills its texts.
    /// </summary>
    public void RequestEventImage(string path, Action<Sprite> cb)
    {
        Sprite spr;
        if (dicEventImage.TryGetValue(path, out spr))
        {
            if (cb != null) cb(spr);
            return;
        }

        List<Action<Sprite>> waits;
        if (dicEventWait.TryGetValue(path, out waits))
        {
            if (cb != null) waits.Add(cb);
            return;
        }
        waits = new List<Action<Sprite>>();
        if (cb != null) waits.Add(cb);
        dicEventWait[path] = waits;

        string url = UrlApi.GetAssetUrl(string.Format(UrlApi.AsEventImage, path));
        SendBytes(url, bytes =>
        {
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
            Sprite img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            img.name = path;
            dicEventImage[path] = img;
            EndEventImage(path, img);
        }, error => EndEventImage(path, null));
    }

    void EndEventImage(string path, Sprite img)
    {
        List<Action<Sprite>> waits;
        if (!dicEventWait.TryGetValue(path, out waits)) return;
        dicEventWait.Remove(path);
        for (int i = 0; i < waits.Count; i++) waits[i](img);
    }

    /// <summary>
    /// Reads ImgList.txt (one event image path a line, '#' starts a comment); with bload the
    /// pictures are fetched into the cache ahead of the event screens.
    /// </summary>
    public void RequestEventImageList(bool bload)
    {
        RequestSvString(true, 2, UrlApi.GetAssetUrl(UrlApi.AsImageList), text =>
        {
            if (!bload) return;
            foreach (string line in text.Split('\n'))
            {
                string path = line.Trim();
                if (path.Length == 0 || path.StartsWith("#")) continue;
                RequestEventImage(path, null);
            }
        }, error => Debug.LogWarning("ImgList load fail."));
    }

    #endregion

    #region transport

    /// <summary>
    /// Decodes on the main thread (the decode callbacks of the wire types touch static game data);
    /// an undecodable body or a null result is a failure.
    /// </summary>
    static void DecodeResult(string text, Type returnType, Action<object> succ, Action<SvError> fail)
    {
        object result = null;
        try
        {
            result = AsteriskCode.DecodeJson(text, returnType);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Decode fail " + returnType.Name + ": " + e.Message);
            fail(new SvError(eErrorCode.PARSE_ERROR));
            return;
        }
        if (result == null) fail(new SvError(eErrorCode.NULL_OR_EMPTY));
        else succ(result);
    }

    /// <summary>
    /// Runs the request off the main thread after the one before it is answered and queues exactly
    /// one of succ (non-empty body of a 2xx answer) or fail for the next Update.
    /// </summary>
    void Send(HttpMethod method, int ikind, string url, byte[] body, bool bsave, int iserver, Action<string> succ, Action<SvError> fail)
    {
        if (client == null) Init();
        if (iserver > 0) iSessionServer = iserver;
        if (bStopped)
        {
            queMain.Enqueue(() => fail(new SvError(eErrorCode.NETWORK)));
            return;
        }

        HttpRequestMessage req = new HttpRequestMessage(method, url);
        if (body != null)
        {
            req.Content = new ByteArrayContent(body);
            req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
        }
        if (ikind != 2)
        {
            if (!string.IsNullOrEmpty(SingleMgr.UserToken))
                req.Headers.Authorization = new AuthenticationHeaderValue("Bearer", SingleMgr.UserToken);
            if (!string.IsNullOrEmpty(DeviceID)) req.Headers.Add("DeviceID", DeviceID);
            req.Headers.Add("Server", (iserver >= 0 ? iserver : iSessionServer).ToString());
        }

        if (bsave) DataSavingCount++;
        Action<Action> deliver = action => queMain.Enqueue(() =>
        {
            if (bsave) DataSavingCount--;
            action();
        });

        CancellationToken token = ctsConnect.Token;
        Interlocked.Increment(ref InFlight);
        Task taskBefore = taskLastSend;
        taskLastSend = Task.Run(async () =>
        {
            await taskBefore;
            try
            {
                using (HttpResponseMessage res = await client.SendAsync(req, token))
                {
                    string text = await res.Content.ReadAsStringAsync();
                    if (!res.IsSuccessStatusCode)
                    {
                        SvError error = ReadError(text, (int)res.StatusCode);
                        Debug.LogWarning("Sv " + (int)res.StatusCode + " " + url + " " + error.message);
                        deliver(() => fail(error));
                    }
                    else if (string.IsNullOrEmpty(text)) deliver(() => fail(new SvError(eErrorCode.NULL_OR_EMPTY)));
                    else deliver(() => succ(text));
                }
            }
            catch (OperationCanceledException)
            {
                eErrorCode code = token.IsCancellationRequested ? eErrorCode.NETWORK : eErrorCode.TIMEOUT;
                deliver(() => fail(new SvError(code)));
            }
            catch (Exception e)
            {
                Debug.LogWarning("Sv network " + url + ": " + e.Message);
                deliver(() => fail(new SvError(eErrorCode.NETWORK)));
            }
            finally
            {
                req.Dispose();
                Interlocked.Decrement(ref InFlight);
            }
        });
    }

    /// <summary>
    /// Binary GET for pictures; one of succ/fail runs on the main thread.
    /// </summary>
    void SendBytes(string url, Action<byte[]> succ, Action<SvError> fail)
    {
        if (client == null) Init();
        if (bStopped)
        {
            queMain.Enqueue(() => fail(new SvError(eErrorCode.NETWORK)));
            return;
        }
        CancellationToken token = ctsConnect.Token;
        Interlocked.Increment(ref InFlight);
        Task.Run(async () =>
        {
            try
            {
                using (HttpResponseMessage res = await client.GetAsync(url, token))
                {
                    byte[] bytes = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) queMain.Enqueue(() => fail(ReadError(null, (int)res.StatusCode)));
                    else if (bytes.Length == 0) queMain.Enqueue(() => fail(new SvError(eErrorCode.NULL_OR_EMPTY)));
                    else queMain.Enqueue(() => succ(bytes));
                }
            }
            catch (Exception)
            {
                queMain.Enqueue(() => fail(new SvError(eErrorCode.NETWORK)));
            }
            finally
            {
                Interlocked.Decrement(ref InFlight);
            }
        });
    }

    /// <summary>
    /// The server answers an error with a JSON SvError; without one the HTTP status is kept.
    /// </summary>
    static SvError ReadError(string text, int status)
    {
        SvError error = null;
        if (!string.IsNullOrEmpty(text))
        {
            try { error = AsteriskCode.DecodeJson<SvError>(text); }
            catch (Exception) { error = null; }
        }
        if (error == null) error = new SvError(eErrorCode.HTTP_ERROR);
        if (error.code == eErrorCode.NONE) error.code = eErrorCode.HTTP_ERROR;
        if (error.status == 0 || error.status == ResCode.NONE || error.status == ResCode.SUCCESS) error.status = status;
        if (string.IsNullOrEmpty(error.message)) error.message = text;
        return error;
    }

    #endregion
}
