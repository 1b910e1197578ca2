/*
 * Bridges Sony NP toolkit calls over TCP to a proxy. Each Handlers method becomes a JSON request
 * naming a class and a method, and the caller blocks until the reply is parsed into a typed result
 * or a timeout throws. Events come back on a second socket that the proxy opens to a port
 * announced in the handshake. Update reads at most one packet per frame and invokes the private
 * method of that name, many of which raise the matching Handlers event. The wrapped classes make
 * the same calls in-process under the same names, and all sockets are static and set up once by
 * ConnectToProxy.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using Sony.NP;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using LitJson;
using System.Diagnostics;
using System.Reflection;
using Debug = UnityEngine.Debug;
using EventHandler = Sony.NP.Messages.EventHandler;
using PluginMessage = Sony.NP.Messages.PluginMessage;
using Session = Sony.NP.Matching.Session;
using SessionAttribute = Sony.NP.Matching.SessionAttribute;
using ModifySessionAttribute = Sony.NP.Matching.ModifySessionAttribute;
using SessionAttributeInfo = Sony.NP.Matching.SessionAttributeInfo;
using FlagSessionSearch = Sony.NP.Matching.FlagSessionSearch;
using FlagSessionCreate = Sony.NP.Matching.FlagSessionCreate;
using EnumSessionType = Sony.NP.Matching.EnumSessionType;
using EnumAttributeType = Sony.NP.Matching.EnumAttributeType;
using EnumAttributeMaxSize = Sony.NP.Matching.EnumAttributeMaxSize;
using EnumSearchOperators = Sony.NP.Matching.EnumSearchOperators;
using NpDialogReturn = Sony.NP.Dialogs.NpDialogReturn;
using CommerceDialogMode = Sony.NP.Dialogs.CommerceDialogMode;
using InGameDataMessage = Sony.NP.Messaging.InGameDataMessage;
using MsgRequest = Sony.NP.Messaging.MsgRequest;
using Rank = Sony.NP.Ranking.Rank;
using PlusFeature = Sony.NP.Requests.PlusFeature;
using NetInfoBasic = Sony.NP.System.NetInfoBasic;
using Bandwidth = Sony.NP.System.Bandwidth;
using NetDeviceType = Sony.NP.System.NetDeviceType;
using RemoteUserProfile = Sony.NP.User.RemoteUserProfile;
using UserProfile = Sony.NP.User.UserProfile;
using Request = NPWrapperManager.Request;
using Response = NPWrapperManager.Response;
using Response2 = NPWrapperManager.Response2;
using Response3 = NPWrapperManager.Response3;
using Response5 = NPWrapperManager.Response5;
using CallbackPacket = NPWrapperManager.CallbackPacket;
using Handshake = NPWrapperManager.Handshake;
using PluginMessageCopy = NPWrapperManager.PluginMessageCopy;

//-----------------------------------------------------------------------------
// NPWrapper 
// - The class that creates a wrapper around the NP Libraries for Unity3d
//-----------------------------------------------------------------------------
public class NPWrapper : MonoBehaviour
{
    #region Networking
    /// <summary>
    /// Singleton set in Awake. Log reads its disableLogging flag, and OnDestroy releases the shared
    /// static sockets only when the destroyed object is this instance.
    /// </summary>
    public static NPWrapper _;

    /// <summary>
    /// Listens for the proxy's connection back to this client. Its port is the one sent in the
    /// handshake, and only event packets travel over it.
    /// </summary>
    private static TcpListener serverSocket;
    /// <summary>
    /// The accepted event connection from the proxy. It stays null until ProcessMessages accepts a
    /// connection from the proxy address in state 0.
    /// </summary>
    private static TcpClient clientSocket;

    /// <summary>
    /// Outgoing connection to the proxy on port 8888. Every request is written to this one stream
    /// and its reply read back from it before the send method returns.
    /// </summary>
    private static TcpClient requestSocket;
    private static NetworkStream requestStream;

    /// <summary>
    /// Reads length-prefixed strings from the event connection. It is created together with
    /// clientSocket and cleared together with it.
    /// </summary>
    private static BinaryReader binaryCallbackReader;

    /// <summary>
    /// 0 while waiting for the proxy to connect back, 1 once the event connection is accepted.
    /// Nothing in this class sets it back to 0.
    /// </summary>
    private int state = 0;

    /// <summary>
    /// When true, Log drops its messages. Errors and warnings written with Debug.LogError or
    /// Debug.LogWarning directly are still shown.
    /// </summary>
    public bool disableLogging = false;

    /// <summary>
    /// Keeps one instance across scene loads. A later copy destroys its own GameObject, and the
    /// first instance stays in _.
    /// </summary>
    public void Awake(){
        if (_ != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _ = this;
            // Keeps the owning object alive across scene loads, so the static sockets keep the
            // component that polls and closes them.
            DontDestroyOnLoad(this);
        }
    }

    public void Start()
    {
        // Connects once at startup. If the proxy address does not parse or the request connection
        // fails, the method logs and returns, and later SocketSend calls log "Could not connect to
        // proxy" and return null.
        ConnectToProxy();
    }

    public void Update()
    {
        // Polls the event socket once per frame, so proxy events are dispatched on Unity's main
        // thread, at most one per frame.
        ProcessMessages();
    }

    public void OnDestroy()
    {
        // A duplicate destroyed in Awake must not close the sockets owned by the surviving
        // instance, since the socket fields are static and shared.
        if (_ != this) return;

        if (serverSocket != null)
        {
            // Stopping the listener frees its port, so a later ConnectToProxy in the same process
            // can bind it again.
            serverSocket.Stop();
            serverSocket = null;
        }

        if (clientSocket != null)
        {
            clientSocket.Close();
            clientSocket = null;
            // The reader wraps the client's network stream, so it is dropped together with the
            // socket.
            binaryCallbackReader = null;
        }

        if (requestSocket != null)
        {
            requestSocket.Close();
            requestSocket = null;
            requestStream = null;
        }
    }

    static void Log(string msg)
    {
        // Also silent before Awake has set _, which covers static calls made before any instance
        // exists.
        if (_ == null || _.disableLogging)
            return;

        Debug.Log(msg);
    }

    /// <summary>
    /// Sets up both directions in order: first the listener for events, then the request
    /// connection, then the handshake naming the listener's port so the proxy knows where to
    /// connect back. The handshake goes through SocketSend, so this method blocks until the proxy
    /// replies or about twenty seconds pass.
    /// </summary>
    private void ConnectToProxy()
    {
        // LitJson reads JSON integers as long. This importer lets those values be assigned to
        // ulong fields in the reply types.
        JsonMapper.RegisterImporter<long, ulong>((value) => (ulong)value);

        IPAddress ip;
        // The configured proxyIP must be a literal address. A host name fails here, and neither
        // socket is opened.
        if (!IPAddress.TryParse(Configuration.Manager.Data.proxyIP, out ip))
        {
            Debug.LogError("Unable to connect to resolve proxy IP, it is incorrect or ill-formated : " + Configuration.Manager.Data.proxyIP);
            return;
        }

        // The event port is 9000 plus the fourth dot-separated field of the proxy address, so a
        // last field of 42 gives 9042. The address must have at least four dot-separated fields,
        // and the fourth must parse as an integer, or this line throws.
        int port = 9000 + Int32.Parse(Configuration.Manager.Data.proxyIP.Split('.')[3]);

        try
        {
            serverSocket = new TcpListener(IPAddress.Any, port);
            serverSocket.Start();
        }
        catch
        {
            // If the first port cannot be bound, the next one is tried once (9043 in the example).
            // A second failure is not caught and ends ConnectToProxy with an exception. Whichever
            // port succeeds is the one the handshake reports.
            port++;
            serverSocket = new TcpListener(IPAddress.Any, port);
            serverSocket.Start();
        }

        Log("CONNECTING TO: " + Configuration.Manager.Data.proxyIP + " Receiving events on port " + port);
        try
        {
            requestSocket = new TcpClient();
            // Requests always go to port 8888 on the proxy, whatever the event port is.
            requestSocket.Connect(ip, 8888);
            requestStream = requestSocket.GetStream();
        }
        catch (SocketException se)
        {
            Debug.LogError("Unable to connect to proxy : [" + se.ErrorCode + "] "+se.Message);
            return;
        }
        catch
        {
            Debug.LogError("An error occured while creating the request socket.");
            return;
        }

        Handshake h = new Handshake();
        h.port = port;
        // Sent only after the listener is running, so the proxy can connect back at once.
        // ProcessMessages accepts that connection on a later frame.
        SocketSend(JsonMapper.ToJson(h));
    }

    /// <summary>
    /// A two-state poll run from Update. State 0 accepts the proxy's event connection without
    /// blocking. State 1 reads and dispatches one event packet if bytes are waiting.
    /// </summary>
    void ProcessMessages()
    {
        // Stays idle while there is no listener, for example when the proxy address did not parse.
        if (serverSocket == null) return;

        switch (state)
        {
            case 0:
                // Pending() keeps AcceptTcpClient from blocking the frame when nobody is
                // connecting.
                if (serverSocket.Pending())
                {
                    TcpClient pending = serverSocket.AcceptTcpClient();
                    IPEndPoint remote = pending.Client.RemoteEndPoint as IPEndPoint;
                    IPAddress proxyAddress;
                    // Only a connection from the configured proxy address is kept. Any other is
                    // closed, and the listener keeps waiting in state 0 for the next one.
                    if (remote == null
                        || !IPAddress.TryParse(Configuration.Manager.Data.proxyIP, out proxyAddress)
                        || !remote.Address.Equals(proxyAddress))
                    {
                        Debug.LogError("Rejected event connection from " + (remote != null ? remote.Address.ToString() : "unknown endpoint"));
                        pending.Close();
                        break;
                    }
                    state = 1;
                    clientSocket = pending;
                    clientSocket.ReceiveBufferSize = 4096;
                    binaryCallbackReader = new BinaryReader(clientSocket.GetStream());
                }
                break;
            case 1:
                // Available > 0 only means some bytes have arrived. ReadString then blocks until
                // the whole length-prefixed string is in, so a partly sent packet holds up the
                // frame.
                if (clientSocket.Available > 0)
                {
                    // BinaryReader.ReadString expects a 7-bit encoded length prefix followed by
                    // UTF-8 text, so each event must be framed that way on the wire.
                    String str = binaryCallbackReader.ReadString();
                    CallbackPacket c = JsonMapper.ToObject<CallbackPacket>(str);
                    // The log shows the packet re-serialised from CallbackPacket, so it contains
                    // only the fields that type keeps.
                    Log("EVENT CALLBACK ->" + JsonMapper.ToJson(c));

                    var type = this.GetType();
                    // The packet's name is matched against NPWrapper's non-public instance
                    // methods. For example, the name OnSignedIn invokes OnSignedIn, which raises
                    // Handlers.User.OnSignedIn.
                    MethodInfo method = type.GetMethod(c.name, BindingFlags.NonPublic | BindingFlags.Instance);
                    // Only parameterless methods declared on NPWrapper itself are accepted. The
                    // two connection methods are excluded, so a packet cannot re-run setup or
                    // re-enter the event loop. Any other name is logged as unknown and skipped.
                    if (method == null
                        || method.DeclaringType != typeof(NPWrapper)
                        || method.GetParameters().Length != 0
                        || method.Name == "ConnectToProxy"
                        || method.Name == "ProcessMessages")
                    {
                        Debug.LogError("Unknown event callback : " + c.name);
                        break;
                    }
                    // An exception inside the handler comes back wrapped in
                    // TargetInvocationException and propagates out of Update.
                    method.Invoke(this, null);
                }
                break;
        }
    }

    /// <summary>
    /// Sends one request line and waits for the reply, then turns it into a result. The result is
    /// null when the reply names no deserialiser; otherwise it is whatever the static method
    /// "Deserialise_" plus that name returns, so deserialiser Session runs Deserialise_Session on
    /// the full reply text. An error flag throws "NPProxy error", and no reply within about twenty
    /// seconds throws "NPProxy timeout". The calling thread is blocked throughout.
    /// </summary>
    public static object SocketSend(string message)
    {
        if (requestSocket == null || requestStream == null)
        {
            Debug.LogError("Could not connect to proxy");
            return null;
        }

        Log("SENDING <- " + message);

        // Each request is one ASCII line ended by a newline. Encoding.ASCII turns any character
        // outside ASCII into '?' before it is sent.
        Byte[] sendData = Encoding.ASCII.GetBytes(message + '\n');
        requestStream.Write(sendData, 0, sendData.Length);
        requestStream.Flush();

        int i = 0;
        // Polls every 100 ms. The loop stops once i passes 200, that is after 201 sleeps, about
        // 20.1 seconds.
        while (requestSocket.Available <= 0)
        {
            Thread.Sleep(100);
            i++;
            if (i > 20 * 10) break;
        };

        // Checked again because the loop also ends on timeout with nothing to read.
        if (requestSocket.Available > 0)
        {
            // Sets the size that ReadReply uses for its read buffer.
            requestSocket.ReceiveBufferSize = 4096;

            string ret = ReadReply();

            Log("\tRESPONSE -> " + ret);
            // At this point the reply is read only for its error and deserialiser fields. The
            // typed read happens in the chosen deserialiser, which parses the same text again.
            Response r = JsonMapper.ToObject<Response>(ret);
            if (!r.error)
            {
                if (r.deserialiser != null)
                {
                    try
                    {
                        // Type.GetType("NPWrapper") finds this class by its global name. If no
                        // Deserialise_ method matches, GetMethod returns null and the Invoke call
                        // raises a NullReferenceException, which lands in the catch below.
                        return Type.GetType("NPWrapper").GetMethod("Deserialise_" + r.deserialiser, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { ret });
                    }
                    catch
                    {
                        // Logs the deserialiser name and rethrows, so the caller still sees the
                        // failure. Exceptions from inside the deserialiser, such as a failed cast,
                        // arrive here wrapped in TargetInvocationException and are logged with the
                        // same message.
                        Debug.LogError("\tERROR: No deserialiser for " + r.deserialiser);
                        throw;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new SystemException("NPProxy error");
            }
        }
        else
        {
            throw new SystemException("NPProxy timeout");
        }
    }

    /// <summary>
    /// Sends and waits like SocketSend but with a shorter wait of 51 polls of 100 ms, about 5.1
    /// seconds. It returns the raw reply text without checking its error flag, so each caller
    /// parses and checks the reply itself. It returns null without logging when no request socket
    /// exists.
    /// </summary>
    public static string SocketSend2(string message)
    {
        if (requestSocket == null)
        {
            return null;
        }

        Log("SENDING <- " + message);

        Byte[] sendData = Encoding.ASCII.GetBytes(message + '\n');
        requestStream.Write(sendData, 0, sendData.Length);
        requestStream.Flush();

        int i = 0;
        while (requestSocket.Available <= 0)
        {
            Thread.Sleep(100);
            i++;
            if (i > 50) break;
        };

        if (requestSocket.Available > 0)
        {
            requestSocket.ReceiveBufferSize = 4096;

            string ret = ReadReply();

            Log("\tRESPONSE2 ->" + ret);
            return ret;
        }
        else
        {
            throw new SystemException("NPProxy timeout");
        }
	}

    /// <summary>
    /// The proxy's reply has no end mark: it may be longer than one read of ReceiveBufferSize bytes
    /// or arrive over several, so reading goes on until the text is whole JSON or the link closes.
    /// </summary>
    static string ReadReply()
    {
        // The buffer is sized from ReceiveBufferSize, which both send methods set to 4096 just
        // before calling.
        Byte[] readData = new Byte[requestSocket.ReceiveBufferSize];
        string ret = "";
        int read;
        do
        {
            read = requestStream.Read(readData, 0, readData.Length);
            // Decoding each chunk separately works because ASCII maps one byte to one character,
            // so no character is split between reads.
            ret += Encoding.ASCII.GetString(readData, 0, read);
        } while (read > 0 && !IsWholeJson(ret));
        return ret;
    }

    /// <summary>
    /// Treats text as complete when LitJson can parse it. Only JsonException counts as incomplete;
    /// any other exception propagates to ReadReply and its caller.
    /// </summary>
    static bool IsWholeJson(string text)
    {
        try
        {
            JsonMapper.ToObject(text);
            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>
    /// Reply shape for NetInfoBasic results. LitJson fills error and value from the reply fields of
    /// the same names.
    /// </summary>
    public class Response_NetInfoBasic
    {
        public bool error;
        public NetInfoBasic value;
    }

    /// <summary>
    /// Each Deserialise_ method parses the full reply into its own shape and returns only the
    /// payload. SocketSend has already checked the error flag before calling it.
    /// </summary>
    private static NetInfoBasic Deserialise_NetInfoBasic(string returndata)
    {
        Response_NetInfoBasic r = JsonMapper.ToObject<Response_NetInfoBasic>(returndata);
        return r.value;
    }

    /// <summary>
    /// Reads the payload from the shared Response type and casts it to ErrorCode.
    /// </summary>
    private static ErrorCode Deserialise_ErrorCode(string returndata)
    {
        Response r = JsonMapper.ToObject<Response>(returndata);
        return (ErrorCode)r.value;
    }

    /// <summary>
    /// Unboxes the payload as bool. If the payload holds another type, the cast throws inside
    /// SocketSend's try, and SocketSend logs "No deserialiser for Boolean" before rethrowing.
    /// </summary>
    private static bool Deserialise_Boolean(string returndata)
    {
        Response r = JsonMapper.ToObject<Response>(returndata);
        return (bool)r.value;
    }

    public struct Response_NpDialogReturn
    {
        public bool error;
        public NpDialogReturn value;
    }

    private static NpDialogReturn Deserialise_NpDialogReturn(string returndata)
    {
        Response_NpDialogReturn r = JsonMapper.ToObject<Response_NpDialogReturn>(returndata);
        return r.value;
    }

    /// <summary>
    /// Session lists arrive in a field named list rather than value, so this shape differs from the
    /// single-value ones.
    /// </summary>
    public struct Response_SessionList
    {
        public bool error;

        public Session[] list;
    }

    private static Session[] Deserialise_SessionList(string returndata)
    {
        Response_SessionList r = JsonMapper.ToObject<Response_SessionList>(returndata);
        return r.list;
    }

    public struct Response_Session
    {
        public bool error;
        public Session value;
    }

    private static Session Deserialise_Session(string returndata)
    {
        Response_Session r = JsonMapper.ToObject<Response_Session>(returndata);
        return r.value;
    }

    #endregion

    #region Handlers
    /// <summary>
    /// Client-side mirror of the toolkit API. Its methods send requests to the proxy, and its
    /// static events are raised by the private NPWrapper methods that ProcessMessages invokes for
    /// incoming event packets.
    /// </summary>
    public class Handlers
    {
        public class Matching {
            public static event EventHandler OnCreatedSession;
            public static event EventHandler OnFoundSessions;
            public static event EventHandler OnJoinedSession;
            public static event EventHandler OnJoinInvalidSession;
            public static event EventHandler OnKickedOut;
            public static event EventHandler OnLeftSession;
            public static event EventHandler OnSessionDestroyed;
            public static event EventHandler OnSessionError;
            public static event EventHandler OnUpdatedSession;

        
            /// <summary>
            /// Each _Callback method is the entry point that the private NPWrapper method of the
            /// same event name calls.
            /// </summary>
            public static void OnCreatedSession_Callback() { Callback(OnCreatedSession );}
            public static void OnFoundSessions_Callback() { Callback(OnFoundSessions );}
            public static void OnJoinedSession_Callback() { Callback(OnJoinedSession );}
            public static void OnJoinInvalidSession_Callback() { Callback(OnJoinInvalidSession );}
            public static void OnKickedOut_Callback() { Callback(OnKickedOut );}
            public static void OnLeftSession_Callback() { Callback(OnLeftSession );}
            public static void OnSessionDestroyed_Callback() { Callback(OnSessionDestroyed );}
            public static void OnSessionError_Callback() { Callback(OnSessionError );}
            public static void OnUpdatedSession_Callback() { Callback(OnUpdatedSession );}

            /// <summary>
            /// Calls each subscriber in turn through reflection, passing null as the single
            /// argument, so subscribers here never receive a plugin message and any details must be
            /// fetched with another call. An exception in one subscriber stops the rest and
            /// surfaces wrapped in TargetInvocationException.
            /// </summary>
            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            /// <summary>
            /// Each method below hands its arguments to CallMethod, which names the proxy call
            /// after this method and its class, for example NPWrapper, Matching,
            /// AddAttributeDefinitionBin, the same names as the wrapped NPWrapper.Matching further
            /// down. Renaming or moving one of these methods changes what the proxy is asked to
            /// run. The cast assumes the reply's deserialiser returns that type.
            /// </summary>
            public static ErrorCode AddAttributeDefinitionBin(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode AddAttributeDefinitionInt(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode AddModifySessionAttribute(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode AddSessionAttribute(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode ClearAttributeDefinitions()
            {
                // With no arguments CallMethod receives an empty array, so Args is sent as an
                // empty JSON list.
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode ClearModifySessionAttributes()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode ClearSessionAttributes()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode CreateFriendsSession(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode CreateSession(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            /// <summary>
            /// Explicit parameters are packed by the compiler into the same args array, in
            /// declaration order, as a params call would produce.
            /// </summary>
            public static ErrorCode InviteToSession(string text, int npIDCount)
            {
                return (ErrorCode)NPWrapper.CallMethod(text, npIDCount);
            }
            public static ErrorCode InviteToSession(string text, string[] invitedOnlineIDs, bool userEditable)
            {
                return (ErrorCode)NPWrapper.CallMethod(text, invitedOnlineIDs, userEditable);
            }
            public static ErrorCode FindSessionFriends(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode FindSessionRegional(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            /// <summary>
            /// The cast needs a reply naming the SessionList deserialiser, the one here that
            /// returns Session[]. A reply with no deserialiser gives null, which casts to a null
            /// array.
            /// </summary>
            public static Session[] GetFoundSessionList()
            {
                return (Session[])NPWrapper.CallMethod();
            }
            /// <summary>
            /// result is sent in Args with its default value. The real result code and return value
            /// come back together in Response2, read through the shorter SocketSend2 wait.
            /// </summary>
            public static bool GetLastError(out ResultCode result)
            {
                result = default(ResultCode);
                Response2 r = NPWrapper.CallMethodOuts2(new object[] { result });
                result = r.resultCode;
                return r.value;
            }
            public static Session GetSession()
            {
                return (Session)NPWrapper.CallMethod();
            }
            public static IntPtr GetSessionInformationPtr()
            {
                return (IntPtr)NPWrapper.CallMethod();
            }
            /// <summary>
            /// Builds the request by hand instead of through CallMethod, because the reply carries
            /// two results, returnValue and attributeInfo, read through Response5. The info sent in
            /// Args is a freshly created SessionAttributeInfo. An error flag in the reply throws
            /// "NPProxy error".
            /// </summary>
            public static ErrorCode GetSessionInviteSessionAttribute(string attributeName, out SessionAttributeInfo info)
            {
                info = new SessionAttributeInfo();

                Request r = new Request();
                r.Call = new string[] { "NPWrapper", "Matching", "GetSessionInviteSessionAttribute" };
                r.Args = new object[] {  attributeName, info };
                string response = NPWrapper.SocketSend2(JsonMapper.ToJson(r));
                Response5 r2 = JsonMapper.ToObject<Response5>(response);
                if (r2.error)
                    throw new SystemException("NPProxy error");

                info = r2.attributeInfo;
                return r2.returnValue;
            }
            public static ErrorCode FindSession(int serverID, int worldID)
            {
                return (ErrorCode)NPWrapper.CallMethod(serverID, worldID);
            }
            public static ErrorCode FindSession(int serverID, int worldID, FlagSessionSearch flags)
            {
                return (ErrorCode)NPWrapper.CallMethod(serverID, worldID, flags);
            }
            public static ErrorCode JoinInvitedSession()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode JoinInvitedSession(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode JoinSession(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode LeaveSession()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode ModifySession(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            public static bool ProcessMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }
            public static ErrorCode RegisterAttributeDefinitions()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            #endregion

            #region Properties
            /// <summary>
            /// Each property asks the proxy through GetProperty with a dotted path that becomes the
            /// Call array. No value is cached, so every read is a full blocking round trip.
            /// </summary>
            public static bool InSession
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.Matching.InSession");
                }
            }

            public static bool IsHost
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.Matching.IsHost");
                }
            }

            public static bool SessionIsBusy
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.Matching.SessionIsBusy");
                }
            }
            #endregion
        }
        public class Dialogs {
            public static event EventHandler OnDlgCommerceClosed;

            public static void OnDlgCommerceClosed_Callback() { Callback(OnDlgCommerceClosed );}

            /// <summary>
            /// Same dispatch as Handlers.Matching.Callback: each subscriber is invoked with a
            /// single null argument.
            /// </summary>
            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            public static ErrorCode Commerce(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            /// <summary>
            /// CallMethod(null) passes a null array, so the request's Args is null rather than the
            /// empty list that CallMethod() sends.
            /// </summary>
            public static ErrorCode FriendsList()
            {
                return (ErrorCode)NPWrapper.CallMethod(null);
            }

            public static NpDialogReturn GetDialogResult()
            {
                return (NpDialogReturn)NPWrapper.CallMethod(null);
            }

            public static bool GetLastError(out ResultCode code)
            {
                throw new SystemException("not implemented");
            }

            public static bool ProcessMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static ErrorCode Profile(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            /// <summary>
            /// Calls the toolkit directly in this process instead of going through the proxy.
            /// </summary>
            public static ErrorCode SharedPlayHistory()
            {
                return Sony.NP.Dialogs.SharedPlayHistory();
            }
            #endregion

            #region Properties
            public static bool IsDialogOpen
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("Dialogs.IsDialogOpen");
                }
            }
            #endregion
        }
        public class Main {
            public static event EventHandler OnNPInitialized;

            public static void OnNPInitialized_Callback() { Callback(OnNPInitialized );}

            /// <summary>
            /// Same dispatch as the other Callback methods, invoked from OnNPInitialized when the
            /// proxy reports initialisation.
            /// </summary>
            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            /// <summary>
            /// Returns nothing, but CallMethod still waits for the proxy's reply, so an error flag
            /// or a timeout throws here too.
            /// </summary>
            public static void Initialize(params object[] vals)
            {
                NPWrapper.CallMethod(vals);
            }

            public static void InitializeWithNpAgeRating(params object[] vals)
            {
                NPWrapper.CallMethod(vals);
            }

            public static ErrorCode RegisterCommsID(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static ErrorCode RegisterServiceLabel(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static void SetSessionImage(params object[] vals)
            {
                NPWrapper.CallMethod(vals);
            }

            public static void ShutDown()
            {
                NPWrapper.CallMethod();
            }

            /// <summary>
            /// Each call is a blocking round trip. If it is called every frame, every frame waits
            /// for the proxy's reply.
            /// </summary>
            public static void Update()
            {
                NPWrapper.CallMethod();
            }
            #endregion
        }
        public class Messaging {
            public static event EventHandler OnMessageCanceled;
            public static event EventHandler OnMessageError;
            public static event EventHandler OnMessageSent;
            public static event EventHandler OnSessionInviteMessageRetrieved;

            public static void OnMessageCanceled_Callback() { Callback(OnMessageCanceled );}
            public static void OnMessageError_Callback() { Callback(OnMessageError );}
            public static void OnMessageSent_Callback() { Callback(OnMessageSent );}
            public static void OnSessionInviteMessageRetrieved_Callback() { Callback(OnSessionInviteMessageRetrieved );}

            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            public static int GetErrorFromMessage(params object[] vals)
            {
                return (int)NPWrapper.CallMethod(vals);
            }

            public static byte[] GetGameInviteAttachment()
            {
                return (byte[])NPWrapper.CallMethod();
            }

            public static InGameDataMessage GetInGameDataMessage()
            {
                return (InGameDataMessage)NPWrapper.CallMethod();
            }

            public static byte[] GetMessageAttachment()
            {
                return (byte[])NPWrapper.CallMethod();
            }

            /// <summary>
            /// Value-type casts such as this one throw when the reply names no deserialiser,
            /// because SocketSend then returns null.
            /// </summary>
            public static bool InGameDataMessagesRecieved()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static bool IsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static bool ProcessMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static bool SendGameInvite(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static bool SendInGameDataMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static bool SendMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static bool ShowRecievedDataMessageDialog()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static bool ShowRecievedInviteDialog()
            {
                return (bool)NPWrapper.CallMethod();
            }
            #endregion
        }
        public class Ranking {
            public static event EventHandler OnRankingError;

            public static void OnRankingError_Callback() { Callback(OnRankingError);}

            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            /// <summary>
            /// CallMethod names the proxy call after its immediate caller, so this request goes out
            /// as NPWrapper, Requests, CheckNpAvailability.
            /// </summary>
            public static ErrorCode CheckNpAvailability(params object[] vals)
            {
                // The toolkit's availability check is a request, not a ranking call.
                return Requests.CheckNpAvailability(vals);
            }

            public static Rank[] GetFriendRanks()
            {
                return (Rank[])NPWrapper.CallMethod();
            }

            public static bool GetLastError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            public static Rank GetOwnRank()
            {
                return (Rank)NPWrapper.CallMethod();
            }

            public static Rank[] GetRankList()
            {
                return (Rank[])NPWrapper.CallMethod();
            }

            public static int GetRanksCountOnServer()
            {
                return (int)NPWrapper.CallMethod();
            }

            public static bool ProcessMessage(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }

            public static ErrorCode RefreshFriendRank(params object[] vals)
            {
                return (ErrorCode)(int)NPWrapper.CallMethod(vals);
            }

            public static bool RefreshFriendRankIsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static ErrorCode RefreshOwnRank(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static bool RefreshOwnRankIsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static ErrorCode RefreshRankList(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static bool RefreshRankListIsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static ErrorCode RegisterCache(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static ErrorCode RegisterScore(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }

            public static bool RegisterScoreIsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static ErrorCode RegisterScoreWithData(params object[] vals)
            {
                return (ErrorCode)NPWrapper.CallMethod(vals);
            }
            #endregion
        }
        public class Requests {
            public static event EventHandler OnCheckPlusResult;

            public static void OnCheckPlusResult_Callback() { Callback(OnCheckPlusResult );}

            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            public static ErrorCode CheckNpAvailability(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static ErrorCode GetAccountLanguage(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static string GetAccountLanguageResult(params object[] val)
            {
                return (string)NPWrapper.CallMethod(val);
            }

            /// <summary>
            /// Sends GetCheckPlusResult_msg with no Args, so the msg parameter is not sent to the
            /// proxy. The two outs are taken from CheckPlusResult and userId in Response3, and the
            /// reply's error flag is not checked here.
            /// </summary>
            public static void GetCheckPlusResult(PluginMessage msg, out bool CheckPlusResult, out int userId)
            {
                CheckPlusResult = false;
                userId = 0;

                Request r = new Request();
                r.Call = new string[] { "NPWrapper", "Requests", "GetCheckPlusResult_msg" };
                string response = NPWrapper.SocketSend2(JsonMapper.ToJson(r));
                Response3 r2 = JsonMapper.ToObject<Response3>(response);
                CheckPlusResult = r2.CheckPlusResult;
                userId = r2.userId;
            }

            public static ErrorCode GetParentalControlInfo(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static void GetParentalControlInfoResult(PluginMessage msg, out int Age, out bool chatRestriction, out bool ugcRestriction)
            {
                throw new SystemException("not implemented");
            }

            public static string GetRequestOnlineId(params object[] val)
            {
                return (string)NPWrapper.CallMethod(val);
            }

            public static byte[] GetRequestResultData(params object[] val)
            {
                return (byte[])NPWrapper.CallMethod(val);
            }

            public static bool ProcessMessage(params object[] val)
            {
                return (bool)NPWrapper.CallMethod(val);
            }

            public static ErrorCode SetGamePresenceOnline(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }
            #endregion

            #region Overloads
            public static ErrorCode CheckPlus(PlusFeature features)
            {
                return (ErrorCode)NPWrapper.CallMethod(features);
            }
            public static ErrorCode CheckPlus2(int userid, PlusFeature features)
            {
                return (ErrorCode)NPWrapper.CallMethod(userid, features);
            }
            public static ErrorCode NotifyPlusFeature(PlusFeature features)
            {
                return (ErrorCode)NPWrapper.CallMethod(features);
            }
            /// <summary>
            /// Overloads with the same name reach the proxy under the same method name. They differ
            /// only in how many Args the request carries, one here against two in the other
            /// version.
            /// </summary>
            public static ErrorCode NotifyPlusFeature(int userid, PlusFeature features)
            {
                return (ErrorCode)NPWrapper.CallMethod(userid,features);
            }
            #endregion
        }
        public class System {
            public static event EventHandler OnConnectionDown;
            public static event EventHandler OnConnectionUp;
            public static event EventHandler OnGotNetInfo;
            public static event EventHandler OnSysResume;

            public static void OnConnectionDown_Callback() { Callback(OnConnectionDown);}
            public static void OnConnectionUp_Callback() { Callback(OnConnectionUp );}
            public static void OnGotNetInfo_Callback() { Callback(OnGotNetInfo );}
            public static void OnSysResume_Callback() { Callback(OnSysResume );}

            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            /// <summary>
            /// Built by hand so the request names GetLastOnLogWarningMessage_fake exactly. The raw
            /// reply is parsed straight into PluginMessageCopy without checking an error flag.
            /// OnLogWarning uses it to fetch the warning text.
            /// </summary>
            public static PluginMessageCopy GetLastOnLogWarningMessage_fake()
            {
                Request r = new Request();
                r.Call = new string[] { "NPWrapper", "System", "GetLastOnLogWarningMessage_fake" };
                string response = NPWrapper.SocketSend2(JsonMapper.ToJson(r));
                return JsonMapper.ToObject<PluginMessageCopy>(response);
            }
            #endregion

            #region Properties
            public static bool connectionUp
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("System.connectionUp");
                }
            }

            public static bool IsConnected
            {
                get
                {
                    // A dotted path with two parts, so the Call array sent for this property has
                    // two names.
                    return (bool)NPWrapper.GetProperty("System.IsConnected");
                }
            }
            #endregion

            #region Methods
            public static Bandwidth GetBandwidthInfo()
            {
                return (Bandwidth)NPWrapper.CallMethod();
            }

            public static bool GetLastConnectionError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            public static bool GetLastError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            /// <summary>
            /// Pairs with Deserialise_NetInfoBasic, which returns this type from a reply naming
            /// NetInfoBasic.
            /// </summary>
            public static NetInfoBasic GetNetInfo()
            {
                return (NetInfoBasic)NPWrapper.CallMethod();
            }

            public static NetDeviceType GetNetworkDeviceType()
            {
                return (NetDeviceType)NPWrapper.CallMethod();
            }

            public static Int64 GetNetworkTime()
            {
                return (Int64)NPWrapper.CallMethod();
            }

            public static bool ProcessMessage(params object[] val)
            {
                return (bool)NPWrapper.CallMethod(val);
            }

            public static ErrorCode RequestBandwidthInfo(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static bool RequestBandwidthInfoIsBusy()
            {
                return (bool)NPWrapper.CallMethod();
            }

            public static ErrorCode RequestNetInfo()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            #endregion
        }
        public class User
        {
            public static event EventHandler OnSignedIn;
            public static event EventHandler OnSignedOut;
            public static event EventHandler OnSignInError;

            public static void OnSignedIn_Callback() { Callback(OnSignedIn);}
            public static void OnSignedOut_Callback() { Callback(OnSignedOut);}
            public static void OnSignInError_Callback() { Callback(OnSignInError);}

            /// <summary>
            /// Same dispatch as the other Callback methods. The sign-in events reach it from
            /// OnSignedIn, OnSignedOut and OnSignInError.
            /// </summary>
            public static void Callback(EventHandler h)
            {
                if (h == null)
                    return;

                Delegate[] invokeList = h.GetInvocationList();
                for (int i = 0; i < invokeList.Length; i++)
                {
                    invokeList[i].Method.Invoke(invokeList[i].Target, new object[] { null });
                }
            }

            #region Methods
            public static byte[] GetCachedRemoteUserNpID(params object[] val)
            {
                return (byte[])NPWrapper.CallMethod(val);
            }

            public static RemoteUserProfile GetCachedRemoteUserProfile(params object[] val)
            {
                return (RemoteUserProfile)NPWrapper.CallMethod(val);
            }

            public static UserProfile GetCachedUserProfile(params object[] val)
            {
                return (UserProfile)NPWrapper.CallMethod(val);
            }

            public static int GetCurrentUserId(params object[] val)
            {
                return (int)NPWrapper.CallMethod(val);
            }

            public static bool GetLastPresenceError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            public static bool GetLastSignInError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            public static bool GetLastUserProfileError(out ResultCode result)
            {
                throw new SystemException("not implemented");
            }

            public static int GetUserSigninStatus(int userID, out byte[] npID)
            {
                throw new SystemException("not implemented");
            }

            public static int LogOutUser(params object[] val)
            {
                return (int)NPWrapper.CallMethod(val);
            }

            public static bool OnlinePresenceIsBusy(params object[] val)
            {
                return (bool)NPWrapper.CallMethod(val);
            }
        
            public static bool ProcessMessage(params object[] val)
            {
                return (bool)NPWrapper.CallMethod(val);
            }

            public static ErrorCode RequestRemoteUserNpID(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static ErrorCode RequestRemoteUserProfileForNpID(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static ErrorCode RequestRemoteUserProfileForOnlineID(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static ErrorCode RequestUserProfile(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static int SetCurrentUserId(params object[] val)
            {
                return (int)NPWrapper.CallMethod(val);
            }

            public static ErrorCode SetOnlinePresence(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static ErrorCode SignIn(params object[] val)
            {
                return (ErrorCode)NPWrapper.CallMethod(val);
            }

            public static bool UserProfileIsBusy(params object[] val)
            {
                return (bool)NPWrapper.CallMethod(val);
            }
            #endregion

            #region Properties
            public static bool signedIn
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.User.signedIn");
                }
                set
                {
                    NPWrapper.SetProperty("NPWrapper.User.signedIn", signedIn);
                }
            }

            public static bool IsSignedIn
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.User.IsSignedIn");
                }
            }

            public static bool IsSignedInPSN
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.User.IsSignedInPSN");
                }
            }

            public static bool IsSigninBusy
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.User.IsSigninBusy");
                }
            }

            public static bool IsUserProfileBusy
            {
                get
                {
                    return (bool)NPWrapper.GetProperty("NPWrapper.User.IsUserProfileBusy");
                }
            }
            #endregion
        }
        /// <summary>
        /// Each helper goes to the proxy as one request named after it, for example
        /// SetSessionAttributes, instead of the several Matching calls that the in-process
        /// NPWrapper.CustomWrapped version makes.
        /// </summary>
        public class CustomWrapped
        {
            public static ErrorCode AddSessionLockedAttribute()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            public static ErrorCode AddModifySessionLockedAttribute()
            {
                return (ErrorCode)NPWrapper.CallMethod();
            }
            /// <summary>
            /// Args holds exactly what the caller passed in vals; a call with no arguments sends an
            /// empty list.
            /// </summary>
            public static void SetSessionAttributes(params object[] vals)
            {
                NPWrapper.CallMethod(vals);
            }
            public static bool InvitedSessionAttributeExists(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }
            public static bool InvitedSessionAttributeBinHasValue(params object[] vals)
            {
                return (bool)NPWrapper.CallMethod(vals);
            }
        }
    }

    /// <summary>
    /// Event targets for ProcessMessages: each private parameterless method below is looked up by
    /// the name in an incoming event packet. Methods with empty bodies accept their event and drop
    /// it. A name with no method here is logged as unknown.
    /// </summary>
    private void OnGotUserProfile()
    {
    }
    private void OnPresenceError()
    {
    }
    private void OnPresenceSet()
    {
    }
    /// <summary>
    /// Raises Handlers.User.OnSignedIn for its subscribers. Each forwarding method below follows
    /// this pattern, calling the Handlers class and event of the same name.
    /// </summary>
    private void OnSignedIn()
    {
        Handlers.User.OnSignedIn_Callback();
    }
    private void OnSignedOut()
    {
        Handlers.User.OnSignedOut_Callback();
    }
    private void OnSignInError()
    {
        Handlers.User.OnSignInError_Callback();
    }
    private void OnUserProfileError()
    {
    }


    private void OnTwitterDialogCanceled()
    {
    }
    private void OnTwitterDialogFinished()
    {
    }
    private void OnTwitterDialogStarted()
    {
    }
    private void OnTwitterMessagePosted()
    {
    }
    private void OnTwitterMessagePostFailed()
    {
    }

    private void OnTssDataRecieved()
    {
    }
    private void OnTssNoData()
    {
    }
    private void OnTusDataRecieved()
    {
    }
    private void OnTusDataSet()
    {
    }
    private void OnTusTssError()
    {
    }
    private void OnTusVariablesModified()
    {
    }
    private void OnTusVariablesRecieved()
    {
    }
    private void OnTusVariablesSet()
    {
    }

    private void OnAlreadyAwardedTrophy()
    {
    }
    private void OnAwardedTrophy()
    {
    }
    private void OnAwardTrophyFailed()
    {
    }
    private void OnGotGameInfo()
    {
    }
    private void OnGotGroupInfo()
    {
    }
    private void OnGotProgress()
    {
    }
    private void OnGotTrophyInfo()
    {
    }
    private void OnPackageRegistered()
    {
    }
    private void OnRegisterPackageFailed()
    {
    }
    private void OnTrophyError()
    {
    }
    private void OnUnlockedPlatinum()
    {
    }
    private void Ticketing_OnError()
    {
    }
    private void OnGotAccessToken()
    {
    }
    private void OnGotTicket()
    {
    }

    private void OnConnectionDown()
    {
        Handlers.System.OnConnectionDown_Callback();
    }
    private void OnConnectionUp()
    {
        Handlers.System.OnConnectionUp_Callback();
    }
    private void OnGotBandwidth()
    {
        //OnGotBandwidth not handled
    }
    private void OnGotNetInfo()
    {
        Handlers.System.OnGotNetInfo_Callback();
    }
    private void OnNetInfoError()
    {
    }
    private void OnSysEvent()
    {
    }
    private void OnSysNpMessageArrived()
    {
    }
    private void OnSysResume()
    {
        Handlers.System.OnSysResume_Callback();
    }
    private void OnSysStorePurchase()
    {
    }
    private void OnSysStoreRedemption()
    {
    }


    private void OnAccountLanguageResult()
    {
    }
    /// <summary>
    /// Forwards to Handlers.Requests. Subscribers then read the result with GetCheckPlusResult,
    /// which is a further request to the proxy.
    /// </summary>
    private void OnCheckPlusResult()
    {
        NPWrapper.Handlers.Requests.OnCheckPlusResult_Callback();
    }
    private void OnParentalControlResult()
    {
    }

    private void OnCacheRegistered()
    {
    }
    private void OnGotFriendRank()
    {
    }
    private void OnGotOwnRank()
    {
    }
    private void OnGotRankList()
    {
    }
    private void OnNotBestScore()
    {
    }
    private void OnRankingError()
    {
        Handlers.Ranking.OnRankingError_Callback();
    }
    private void OnRegisteredNewBestScore()
    {
    }

    private void OnCustomDataMessageRetrieved()
    {
    }
    private void OnCustomInviteMessageRetrieved()
    {
    }
    private void OnInGameDataMessageRetrieved()
    {
    }
    private void OnMessageCanceled()
    {
        Handlers.Messaging.OnMessageCanceled_Callback();
    }
    private void OnMessageError()
    {
        Handlers.Messaging.OnMessageError_Callback();
    }
    private void OnMessageNotSent()
    {
    }
    private void OnMessageNotSentFreqTooHigh()
    {
    }
    private void OnMessageSent()
    {
        Handlers.Messaging.OnMessageSent_Callback();
    }
    private void OnMessageSessionInviteAccepted()
    {
    }
    private void OnMessageSessionInviteReceived()
    {
    }
    private void OnSessionInviteMessageRetrieved()
    {
        Handlers.Messaging.OnSessionInviteMessageRetrieved_Callback();
    }

    private void OnCreatedSession()
    {
        Handlers.Matching.OnCreatedSession_Callback();
    }
    private void OnFoundSessions()
    {
        Handlers.Matching.OnFoundSessions_Callback();
    }
    private void OnJoinedSession()
    {
        Handlers.Matching.OnJoinedSession_Callback();
    }
    private void OnJoinInvalidSession()
    {
        Handlers.Matching.OnJoinInvalidSession_Callback();
    }
    private void OnKickedOut()
    {
        Handlers.Matching.OnKickedOut_Callback();
    }
    private void OnLeftSession()
    {
        Handlers.Matching.OnLeftSession_Callback();
    }
    private void OnSessionDestroyed()
    {
        Handlers.Matching.OnSessionDestroyed_Callback();
    }
    private void OnSessionError()
    {
        Handlers.Matching.OnSessionError_Callback();
    }
    private void OnUpdatedSession()
    {
        Handlers.Matching.OnUpdatedSession_Callback();
    }

    private void OnLog()
    {
    }
    private void OnLogError()
    {
    }
    /// <summary>
    /// Makes a second, synchronous request while handling the event, so the frame waits up to about
    /// 5 seconds for the warning text before logging it.
    /// </summary>
    private void OnLogWarning()
    {
        string msg = Handlers.System.GetLastOnLogWarningMessage_fake().Text;
        Debug.LogWarning("-----> OnLogWarning: " + msg);
    }

    private void OnNPInitialized()
    {
        Handlers.Main.OnNPInitialized_Callback();
    }

    private void OnFriendsListError()
    {
    }
    private void OnFriendsListUpdated()
    {
    }
    private void OnFriendsPresenceUpdated()
    {
    }
    private void OnGotFriendsList()
    {
    }
    private void OnFacebookDialogFinished()
    {
    }
    private void OnFacebookDialogStarted()
    {
    }
    private void OnFacebookMessagePosted()
    {
    }
    private void OnFacebookMessagePostFailed()
    {
    }

    private void OnDlgCommerceClosed()
    {
        Handlers.Dialogs.OnDlgCommerceClosed_Callback();
    }
    private void OnDlgFriendsListClosed()
    {
    }
    private void OnDlgProfileClosed()
    {
    }
    private void OnDlgSharedPlayHistoryClosed()
    {
    }

    private void OnCheckoutFinished()
    {
    }
    private void OnCheckoutStarted()
    {
    }
    private void OnConsumedEntitlement()
    {
    }
    private void OnDownloadListFinished()
    {
    }
    private void OnDownloadListStarted()
    {
    }
    private void Commerce_OnError()
    {
    }
    private void OnGotCategoryInfo()
    {
    }
    private void OnGotEntitlementList()
    {
    }
    private void OnGotProductInfo()
    {
    }
    private void OnGotProductList()
    {
    }
    private void OnProductBrowseAborted()
    {
    }
    private void OnProductBrowseFinished()
    {
    }
    private void OnProductBrowseStarted()
    {
    }
    private void OnProductBrowseSuccess()
    {
    }
    private void OnProductCategoryBrowseFinished()
    {
    }
    private void OnProductCategoryBrowseStarted()
    {
    }
    private void OnProductVoucherInputFinished()
    {
    }
    private void OnProductVoucherInputStarted()
    {
    }
    private void OnSessionAborted()
    {
    }
    private void OnSessionCreated()
    {
    }
    #endregion

    #region Wrap Methods

    /// <summary>
    /// Splits the dotted path into the Call array, so "NPWrapper.User.IsSignedIn" becomes
    /// NPWrapper, User, IsSignedIn. It marks the request as a property read and sends it with no
    /// Args. The result comes from the reply's deserialiser; with none it is null, and the bool
    /// casts in the callers then throw.
    /// </summary>
    static object GetProperty(string command)
    {
        Request r = new Request();
        r.Call = command.Split('.');
        r.property = true;
        r.Args = null;

        return NPWrapper.SocketSend(JsonMapper.ToJson(r));
    }

    static void SetProperty(string command, object value)
    {
        throw new SystemException("not implemented");
    }

    /// <summary>
    /// Frame 0 is CallMethod itself and frame 1 is its caller. The caller's declaring type's simple
    /// name and its method name become the second and third parts of Call. A nested class's simple
    /// name drops the outer names, so Handlers.User.SignIn becomes NPWrapper, User, SignIn. Any
    /// method that wraps this call in another layer changes the name that is sent.
    /// </summary>
    static object CallMethod(params object[] args)
    {
        StackTrace stackTrace = new StackTrace();
        StackFrame frame = stackTrace.GetFrame(1);
        MethodBase from = frame.GetMethod();

        Request r = new Request();
        r.Call = new string[] { "NPWrapper", from.DeclaringType.Name, from.Name };
        r.Args = args;
        return NPWrapper.SocketSend(JsonMapper.ToJson(r));
    }

    /// <summary>
    /// Names the call the same way as CallMethod but reads through SocketSend2 and parses
    /// Response2, so a return value and a result code can come back together. An error flag in the
    /// reply throws "NPProxy error".
    /// </summary>
    static Response2 CallMethodOuts2(object[] args)
    {
        StackTrace stackTrace = new StackTrace();
        StackFrame frame = stackTrace.GetFrame(1);
        MethodBase from = frame.GetMethod();

        Request r = new Request();
        r.Call = new string[] { "NPWrapper", from.DeclaringType.Name, from.Name };
        r.Args = args;

        string response = NPWrapper.SocketSend2(JsonMapper.ToJson(r));
        Response2 r2 = JsonMapper.ToObject<Response2>(response);
        if (r2.error)
            throw new SystemException("NPProxy error");

        return r2;
    }

    static ErrorCode GetLastErrorCode()
    {
        throw new SystemException("no implemented");
    }
    #endregion

    #region Wrapped Classes
    /// <summary>
    /// In-process counterparts carrying the same class and method names as the proxy requests; each
    /// member forwards straight to Sony.NP.Matching.
    /// </summary>
    public class Matching
    {
        #region Methods
        public static ErrorCode AddAttributeDefinitionBin(string name, EnumAttributeType type, EnumAttributeMaxSize maxSize)
        {
            return Sony.NP.Matching.AddAttributeDefinitionBin(name, type, maxSize);
        }
        public static ErrorCode AddAttributeDefinitionInt(string name, EnumAttributeType type)
        {
            return Sony.NP.Matching.AddAttributeDefinitionInt(name, type);
        }
        public static ErrorCode AddModifySessionAttribute(ModifySessionAttribute sessionAttribute)
        {
            return Sony.NP.Matching.AddModifySessionAttribute(sessionAttribute);
        }
        public static ErrorCode AddSessionAttribute(SessionAttribute sessionAttribute)
        {
            return Sony.NP.Matching.AddSessionAttribute(sessionAttribute);
        }
        public static ErrorCode ClearAttributeDefinitions()
        {
            return Sony.NP.Matching.ClearAttributeDefinitions();
        }
        public static ErrorCode ClearModifySessionAttributes()
        {
            return Sony.NP.Matching.ClearModifySessionAttributes();
        }
        public static ErrorCode ClearSessionAttributes()
        {
            return Sony.NP.Matching.ClearSessionAttributes();
        }
        public static ErrorCode CreateFriendsSession(string name, int serverID, int worldID, int numSlots, int friendSlots, string password, FlagSessionCreate creationFlags, string ps4SessionStatus)
        {
            return Sony.NP.Matching.CreateFriendsSession(name, serverID, worldID, numSlots, friendSlots, password, creationFlags, ps4SessionStatus);
        }
        public static ErrorCode CreateSession(string name, int serverID, int worldID, int numSlots, string password, FlagSessionCreate creationFlags, EnumSessionType sessionType, string ps4SessionStatus)
        {
            return Sony.NP.Matching.CreateSession(name, serverID, worldID, numSlots, password, creationFlags, sessionType, ps4SessionStatus);
        }
        public static ErrorCode FindSession(int serverID, int worldID)
        {
            return Sony.NP.Matching.FindSession(serverID, worldID);
        }
        public static ErrorCode FindSession(int serverID, int worldID, FlagSessionSearch flags)
        {
            return Sony.NP.Matching.FindSession(serverID, worldID, flags);
        }
        public static ErrorCode FindSessionFriends(int serverID, int worldID)
        {
            return Sony.NP.Matching.FindSessionFriends(serverID, worldID);
        }
        public static ErrorCode FindSessionRegional(int serverID, int worldID)
        {
            return Sony.NP.Matching.FindSessionRegional(serverID, worldID);
        }
        public static Session[] GetFoundSessionList()
        {
            return Sony.NP.Matching.GetFoundSessionList();
        }
        public static bool GetLastError(out ResultCode result)
        {
            return Sony.NP.Matching.GetLastError(out result);
        }
        public static Session GetSession()
        {
            return Sony.NP.Matching.GetSession();
        }
        public static IntPtr GetSessionInformationPtr()
        {
            return Sony.NP.Matching.GetSessionInformationPtr();
        }
        public static ErrorCode GetSessionInviteSessionAttribute(string attributeName, out SessionAttributeInfo info)
        {
            return Sony.NP.Matching.GetSessionInviteSessionAttribute(attributeName, out info);
        }
        public static ErrorCode InviteToSession(string text, int npIDCount)
        {
            return Sony.NP.Matching.InviteToSession(text, npIDCount);
        }
        public static ErrorCode InviteToSession(string text, string[] invitedOnlineIDs, bool userEditable)
        {
            return Sony.NP.Matching.InviteToSession(text, invitedOnlineIDs, userEditable);
        }
        public static ErrorCode JoinInvitedSession()
        {
            return Sony.NP.Matching.JoinInvitedSession();
        }
        public static ErrorCode JoinInvitedSession(string password)
        {
            return Sony.NP.Matching.JoinInvitedSession(password);
        }
        public static ErrorCode JoinSession(int sessionID, string password)
        {
            return Sony.NP.Matching.JoinSession(sessionID, password);
        }
        public static ErrorCode LeaveSession()
        {
            return Sony.NP.Matching.LeaveSession();
        }
        public static ErrorCode ModifySession(EnumAttributeType attributeType)
        {
            return Sony.NP.Matching.ModifySession(attributeType);
        }
        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.Matching.ProcessMessage(msg);
        }
        public static ErrorCode RegisterAttributeDefinitions()
        {
            return Sony.NP.Matching.RegisterAttributeDefinitions();
        }
        #endregion

        #region Properties
        public static bool InSession
        {
            get
            {
                return Sony.NP.Matching.InSession;
            }
        }

        public static bool IsHost
        {
            get
            {
                return Sony.NP.Matching.IsHost;
            }
        }

        public static bool SessionIsBusy
        {
            get
            {
                return Sony.NP.Matching.SessionIsBusy;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Subscribing here subscribes directly on the toolkit event, with no list kept in this
        /// class.
        /// </summary>
        public static event EventHandler OnCreatedSession
        {
            add
            {
                Sony.NP.Matching.OnCreatedSession += value;
            }
            remove
            {
                Sony.NP.Matching.OnCreatedSession -= value;
            }
        }

        public static event EventHandler OnFoundSessions
        {
            add
            {
                Sony.NP.Matching.OnFoundSessions += value;
            }
            remove
            {
                Sony.NP.Matching.OnFoundSessions -= value;
            }
        }

        public static event EventHandler OnJoinedSession
        {
            add
            {
                Sony.NP.Matching.OnJoinedSession += value;
            }
            remove
            {
                Sony.NP.Matching.OnJoinedSession -= value;
            }
        }

        public static event EventHandler OnJoinInvalidSession
        {
            add
            {
                Sony.NP.Matching.OnJoinInvalidSession += value;
            }
            remove
            {
                Sony.NP.Matching.OnJoinInvalidSession -= value;
            }
        }

        public static event EventHandler OnKickedOut
        {
            add
            {
                Sony.NP.Matching.OnKickedOut += value;
            }
            remove
            {
                Sony.NP.Matching.OnKickedOut -= value;
            }
        }

        public static event EventHandler OnLeftSession
        {
            add
            {
                Sony.NP.Matching.OnLeftSession += value;
            }
            remove
            {
                Sony.NP.Matching.OnLeftSession -= value;
            }
        }

        public static event EventHandler OnSessionDestroyed
        {
            add
            {
                Sony.NP.Matching.OnSessionDestroyed += value;
            }
            remove
            {
                Sony.NP.Matching.OnSessionDestroyed -= value;
            }
        }

        public static event EventHandler OnSessionError
        {
            add
            {
                Sony.NP.Matching.OnSessionError += value;
            }
            remove
            {
                Sony.NP.Matching.OnSessionError -= value;
            }
        }

        public static event EventHandler OnUpdatedSession
        {
            add
            {
                Sony.NP.Matching.OnUpdatedSession += value;
            }
            remove
            {
                Sony.NP.Matching.OnUpdatedSession -= value;
            }
        }
        #endregion

    }

    /// <summary>
    /// Direct toolkit versions of the Dialogs calls. Here GetLastError returns the toolkit's result
    /// instead of throwing.
    /// </summary>
    public class Dialogs
    {
        #region Methods
        public static ErrorCode Commerce(CommerceDialogMode mode, PlusFeature features)
        {
            return Sony.NP.Dialogs.Commerce(mode, features);
        }

        public static ErrorCode FriendsList()
        {
            return Sony.NP.Dialogs.FriendsList();
        }

        public static NpDialogReturn GetDialogResult()
        {
            return Sony.NP.Dialogs.GetDialogResult();
        }

        public static bool GetLastError(out ResultCode result)
        {
            return Sony.NP.Dialogs.GetLastError(out result);
        }

        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.Dialogs.ProcessMessage(msg);
        }

        public static ErrorCode Profile(byte[] npID)
        {
            return Sony.NP.Dialogs.Profile(npID);
        }

        public static ErrorCode SharedPlayHistory()
        {
            return Sony.NP.Dialogs.SharedPlayHistory();
        }
        #endregion

        #region Properties
        public static bool IsDialogOpen
        {
            get
            {
                return Sony.NP.Dialogs.IsDialogOpen;
            }
        }
        #endregion

        #region Events
        public static event EventHandler OnDlgCommerceClosed
        {
            add
            {
                Sony.NP.Dialogs.OnDlgCommerceClosed += value;
            }
            remove
            {
                Sony.NP.Dialogs.OnDlgCommerceClosed -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Direct toolkit versions of initialisation and the per-frame Update, under the names the
    /// proxy requests use.
    /// </summary>
    public class Main
    {
        public static int kNpToolkitCreate_CacheTrophyIcons;
        public static int kNpToolkitCreate_DoNotInitializeTrophies;
        public static int kNpToolkitCreate_NoAgeRestriction;
        public static int kNpToolkitCreate_NoRanking;

        #region Methods
        public static void Initialize(int creationFlags)
        {
            Sony.NP.Main.Initialize(creationFlags);
        }

        public static void InitializeWithNpAgeRating(int creationFlags, int npAgeRating)
        {
            Sony.NP.Main.InitializeWithNpAgeRating(creationFlags, npAgeRating);
        }

        public static ErrorCode RegisterCommsID(NpServiceType serviceType, string npCommsID, byte[] npCommunicationPassphrase, byte[] npCommunicationSignature)
        {
            return Sony.NP.Main.RegisterCommsID(serviceType, npCommsID, npCommunicationPassphrase, npCommunicationSignature);
        }

        public static ErrorCode RegisterServiceLabel(NpServiceType serviceType, int serviceLabel)
        {
            return Sony.NP.Main.RegisterServiceLabel(serviceType, serviceLabel);
        }

        /// <summary>
        /// imageFilePath is not used: the toolkit always gets sessionImage.jpg from
        /// Application.streamingAssetsPath, joined with '/'.
        /// </summary>
        public static void SetSessionImage(string imageFilePath)
        {
            string fileName = "sessionImage.jpg";
            Sony.NP.Main.SetSessionImage(Application.streamingAssetsPath + "/" + fileName);
        }

        public static void ShutDown()
        {
            Sony.NP.Main.ShutDown();
        }

        public static void Update()
        {
            Sony.NP.Main.Update();
        }

        #endregion

        #region Properties

        public static bool enableInternalLogging { get; set; }

        #endregion

        #region Events
        /// <summary>
        /// Adds and removes handlers directly on the toolkit's OnNPInitialized event.
        /// </summary>
        public static event EventHandler OnNPInitialized
        {
            add
            {
                Sony.NP.Main.OnNPInitialized += value;
            }
            remove
            {
                Sony.NP.Main.OnNPInitialized -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Direct toolkit versions of the messaging calls, each returning the toolkit's own result.
    /// </summary>
    public class Messaging
    {
        #region Methods

        public static int GetErrorFromMessage(PluginMessage msg)
        {
            return Sony.NP.Messaging.GetErrorFromMessage(msg);
        }

        public static byte[] GetGameInviteAttachment()
        {
            return Sony.NP.Messaging.GetGameInviteAttachment();
        }

        public static InGameDataMessage GetInGameDataMessage()
        {
            return Sony.NP.Messaging.GetInGameDataMessage();
        }

        public static byte[] GetMessageAttachment()
        {
            return Sony.NP.Messaging.GetMessageAttachment();
        }

        public static bool InGameDataMessagesRecieved()
        {
            return Sony.NP.Messaging.InGameDataMessagesRecieved();
        }

        public static bool IsBusy()
        {
            return Sony.NP.Messaging.IsBusy();
        }

        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.Messaging.ProcessMessage(msg);
        }

        public static bool SendGameInvite(MsgRequest request)
        {
            return Sony.NP.Messaging.SendGameInvite(request);
        }

        public static bool SendInGameDataMessage(byte[] npID, byte[] data)
        {
            return Sony.NP.Messaging.SendInGameDataMessage(npID, data);
        }

        public static bool SendMessage(MsgRequest request)
        {
            return Sony.NP.Messaging.SendMessage(request);
        }

        public static bool ShowRecievedDataMessageDialog()
        {
            return Sony.NP.Messaging.ShowRecievedDataMessageDialog();
        }

        public static bool ShowRecievedInviteDialog()
        {
            return Sony.NP.Messaging.ShowRecievedInviteDialog();
        }
        #endregion

        #region Events
        public static event EventHandler OnMessageCanceled
        {
            add
            {
                Sony.NP.Messaging.OnMessageCanceled += value;
            }
            remove
            {
                Sony.NP.Messaging.OnMessageCanceled -= value;
            }
        }

        public static event EventHandler OnMessageError
        {
            add
            {
                Sony.NP.Messaging.OnMessageError += value;
            }
            remove
            {
                Sony.NP.Messaging.OnMessageError -= value;
            }
        }

        public static event EventHandler OnMessageSent
        {
            add
            {
                Sony.NP.Messaging.OnMessageSent += value;
            }
            remove
            {
                Sony.NP.Messaging.OnMessageSent -= value;
            }
        }

        public static event EventHandler OnSessionInviteMessageRetrieved
        {
            add
            {
                Sony.NP.Messaging.OnSessionInviteMessageRetrieved += value;
            }
            remove
            {
                Sony.NP.Messaging.OnSessionInviteMessageRetrieved -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Direct toolkit versions of the ranking calls, including the IsBusy checks that the Handlers
    /// versions ask the proxy for.
    /// </summary>
    public class Ranking
    {
        #region Methods

        public static Rank[] GetFriendRanks()
        {
            return Sony.NP.Ranking.GetFriendRanks();
        }

        public static bool GetLastError(out ResultCode result)
        {
            return Sony.NP.Ranking.GetLastError(out result);
        }

        public static Rank GetOwnRank()
        {
            return Sony.NP.Ranking.GetOwnRank();
        }

        public static Rank[] GetRankList()
        {
            return Sony.NP.Ranking.GetRankList();
        }

        public static int GetRanksCountOnServer()
        {
            return Sony.NP.Ranking.GetRanksCountOnServer();
        }

        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.Ranking.ProcessMessage(msg);
        }

        public static ErrorCode RefreshFriendRank(int boardID)
        {
            return Sony.NP.Ranking.RefreshFriendRank(boardID);
        }

        public static bool RefreshFriendRankIsBusy()
        {
            return Sony.NP.Ranking.RefreshFriendRankIsBusy();
        }

        public static ErrorCode RefreshOwnRank(int boardID)
        {
            return Sony.NP.Ranking.RefreshOwnRank(boardID);
        }

        public static bool RefreshOwnRankIsBusy()
        {
            return Sony.NP.Ranking.RefreshOwnRankIsBusy();
        }

        public static ErrorCode RefreshRankList(int boardID, int firstIndex, int count)
        {
            return Sony.NP.Ranking.RefreshRankList(boardID, firstIndex, count);
        }

        public static bool RefreshRankListIsBusy()
        {
            return Sony.NP.Ranking.RefreshRankListIsBusy();
        }

        public static ErrorCode RegisterCache(int boardLineCount, int writeLineCount, bool friendCache, int rangeLineCount)
        {
            return Sony.NP.Ranking.RegisterCache(boardLineCount, writeLineCount, friendCache, rangeLineCount);
        }

        public static ErrorCode RegisterScore(int boardID, ulong score, string comment)
        {
            return Sony.NP.Ranking.RegisterScore(boardID, score, comment);
        }

        public static bool RegisterScoreIsBusy()
        {
            return Sony.NP.Ranking.RegisterScoreIsBusy();
        }

        public static ErrorCode RegisterScoreWithData(int boardID, ulong score, string comment, byte[] data)
        {
            return Sony.NP.Ranking.RegisterScoreWithData(boardID, score, comment, data);
        }
        #endregion

        #region Events
        public static event EventHandler OnRankingError
        {
            add
            {
                Sony.NP.Ranking.OnRankingError += value;
            }
            remove
            {
                Sony.NP.Ranking.OnRankingError -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Direct toolkit versions of the account and Plus requests, taking the PluginMessage results
    /// in-process.
    /// </summary>
    public class Requests
    {
        #region Methods

        public static ErrorCode CheckNpAvailability(string onlineId)
        {
            return Sony.NP.Requests.CheckNpAvailability(onlineId);
        }

        public static ErrorCode CheckPlus(PlusFeature features)
        {
            return Sony.NP.Requests.CheckPlus(features);
        }

        public static ErrorCode CheckPlus2(int userid, PlusFeature features)
        {
            return Sony.NP.Requests.CheckPlus(features);
        }

        public static ErrorCode GetAccountLanguage(string onlineId)
        {
            return Sony.NP.Requests.GetAccountLanguage(onlineId);
        }

        public static string GetAccountLanguageResult(PluginMessage msg)
        {
            return Sony.NP.Requests.GetAccountLanguageResult(msg);
        }

        public static void GetCheckPlusResult(PluginMessage msg, out bool CheckPlusResult, out int userId)
        {
            Sony.NP.Requests.GetCheckPlusResult(msg, out CheckPlusResult, out userId);
        }

        public static ErrorCode GetParentalControlInfo(string onlineId)
        {
            return Sony.NP.Requests.GetParentalControlInfo(onlineId);
        }

        public static void GetParentalControlInfoResult(PluginMessage msg, out int Age, out bool chatRestriction, out bool ugcRestriction)
        {
            Sony.NP.Requests.GetParentalControlInfoResult(msg, out Age, out chatRestriction, out ugcRestriction);
        }

        public static string GetRequestOnlineId(PluginMessage msg)
        {
            return Sony.NP.Requests.GetRequestOnlineId(msg);
        }

        public static byte[] GetRequestResultData(PluginMessage msg)
        {
            return Sony.NP.Requests.GetRequestResultData(msg);
        }

        public static ErrorCode NotifyPlusFeature(PlusFeature features)
        {
            return Sony.NP.Requests.NotifyPlusFeature(features);
        }

        public static ErrorCode NotifyPlusFeature(int userid, PlusFeature features)
        {
            return Sony.NP.Requests.NotifyPlusFeature(userid, features);
        }

        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.Requests.ProcessMessage(msg);
        }

        public static ErrorCode SetGamePresenceOnline(string onlineId)
        {
            return Sony.NP.Requests.SetGamePresenceOnline(onlineId);
        }
        #endregion

        #region Events
        public static event EventHandler OnCheckPlusResult
        {
            add
            {
                Sony.NP.Requests.OnCheckPlusResult += value;
            }
            remove
            {
                Sony.NP.Requests.OnCheckPlusResult -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Within NPWrapper a bare System prefix resolves to this nested class, so framework types are
    /// reached through the using directives and toolkit types through Sony.NP.System.
    /// </summary>
    public class System
    {
        #region Properties
        public static bool connectionUp
        {
            get
            {
                return Sony.NP.System.connectionUp;
            }
        }

        public static bool IsConnected
        {
            get
            {
                return Sony.NP.System.IsConnected;
            }
        }
        #endregion

        #region Methods
        public static Bandwidth GetBandwidthInfo()
        {
            return Sony.NP.System.GetBandwidthInfo();
        }

        public static bool GetLastConnectionError(out ResultCode result)
        {
            return Sony.NP.System.GetLastConnectionError(out result);
        }

        public static bool GetLastError(out ResultCode result)
        {
            return Sony.NP.System.GetLastError(out result);
        }

        public static NetInfoBasic GetNetInfo()
        {
            return Sony.NP.System.GetNetInfo();
        }

        public static NetDeviceType GetNetworkDeviceType()
        {
            return Sony.NP.System.GetNetworkDeviceType();
        }

        public static Int64 GetNetworkTime()
        {
            return Sony.NP.System.GetNetworkTime();
        }

        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.System.ProcessMessage(msg);
        }

        public static ErrorCode RequestBandwidthInfo()
        {
            return Sony.NP.System.RequestBandwidthInfo();
        }

        public static bool RequestBandwidthInfoIsBusy()
        {
            return Sony.NP.System.RequestBandwidthInfoIsBusy();
        }

        public static ErrorCode RequestNetInfo()
        {
            return Sony.NP.System.RequestNetInfo();
        }
        #endregion

        #region Events
        public static event EventHandler OnConnectionDown
        {
            add
            {
                Sony.NP.System.OnConnectionDown += value;
            }
            remove
            {
                Sony.NP.System.OnConnectionDown -= value;
            }
        }

        public static event EventHandler OnConnectionUp
        {
            add
            {
                Sony.NP.System.OnConnectionUp += value;
            }
            remove
            {
                Sony.NP.System.OnConnectionUp -= value;
            }
        }

        public static event EventHandler OnGotNetInfo
        {
            add
            {
                Sony.NP.System.OnGotNetInfo += value;
            }
            remove
            {
                Sony.NP.System.OnGotNetInfo -= value;
            }
        }

        public static event EventHandler OnSysResume
        {
            add
            {
                Sony.NP.System.OnSysResume += value;
            }
            remove
            {
                Sony.NP.System.OnSysResume -= value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Direct toolkit versions of the user calls, where GetLast...Error methods and
    /// GetUserSigninStatus return real results.
    /// </summary>
    public class User
    {
        #region Methods

        public static byte[] GetCachedRemoteUserNpID()
        {
            return Sony.NP.User.GetCachedRemoteUserNpID();
        }

        public static RemoteUserProfile GetCachedRemoteUserProfile()
        {
            return Sony.NP.User.GetCachedRemoteUserProfile();
        }

        public static UserProfile GetCachedUserProfile()
        {
            return Sony.NP.User.GetCachedUserProfile();
        }

        public static int GetCurrentUserId()
        {
            return Sony.NP.User.GetCurrentUserId();
        }

        public static bool GetLastPresenceError(out ResultCode result)
        {
            return Sony.NP.User.GetLastPresenceError(out result);
        }

        public static bool GetLastSignInError(out ResultCode result)
        {
            return Sony.NP.User.GetLastSignInError(out result);
        }

        public static bool GetLastUserProfileError(out ResultCode result)
        {
            return Sony.NP.User.GetLastUserProfileError(out result);
        }

        public static int GetUserSigninStatus(int userID, out byte[] npID)
        {
            return Sony.NP.User.GetUserSigninStatus(userID, out npID);
        }

        public static int LogOutUser(int UserId)
        {
            return Sony.NP.User.LogOutUser(UserId);
        }

        public static bool OnlinePresenceIsBusy()
        {
            return Sony.NP.User.OnlinePresenceIsBusy();
        }
        
        public static bool ProcessMessage(PluginMessage msg)
        {
            return Sony.NP.User.ProcessMessage(msg);
        }

        public static ErrorCode RequestRemoteUserNpID(string onlineID)
        {
            return Sony.NP.User.RequestRemoteUserNpID(onlineID);
        }

        public static ErrorCode RequestRemoteUserProfileForNpID(byte[] npID)
        {
            return Sony.NP.User.RequestRemoteUserProfileForNpID(npID);
        }

        public static ErrorCode RequestRemoteUserProfileForOnlineID(string onlineID)
        {
            return Sony.NP.User.RequestRemoteUserProfileForOnlineID(onlineID);
        }

        public static ErrorCode RequestUserProfile()
        {
            return Sony.NP.User.RequestUserProfile();
        }

        public static int SetCurrentUserId(int UserId)
        {
            return Sony.NP.User.SetCurrentUserId(UserId);
        }

        public static ErrorCode SetOnlinePresence(string text)
        {
            return Sony.NP.User.SetOnlinePresence(text);
        }

        public static ErrorCode SignIn()
        {
            return Sony.NP.User.SignIn();
        }

        public static bool UserProfileIsBusy()
        {
            return Sony.NP.User.UserProfileIsBusy();
        }
        #endregion

        #region Properties

        public static bool signedIn
        {
            get
            {
                return Sony.NP.User.signedIn;
            }
            set
            {
                Sony.NP.User.signedIn = value;
            }
        }

        public static bool IsSignedIn
        {
            get
            {
                return Sony.NP.User.IsSignedIn;
            }
        }

        public static bool IsSignedInPSN
        {
            get
            {
                return Sony.NP.User.IsSignedInPSN;
            }
        }

        public static bool IsSigninBusy
        {
            get
            {
                return Sony.NP.User.IsSigninBusy;
            }
        }

        public static bool IsUserProfileBusy
        {
            get
            {
                return Sony.NP.User.IsUserProfileBusy;
            }
        }
        #endregion

        #region Events
        public static event EventHandler OnSignedIn
        {
            add
            {
                Sony.NP.User.OnSignedIn += value;
            }
            remove
            {
                Sony.NP.User.OnSignedIn -= value;
            }
        }

        public static event EventHandler OnSignedOut
        {
            add
            {
                Sony.NP.User.OnSignedOut += value;
            }
            remove
            {
                Sony.NP.User.OnSignedOut -= value;
            }
        }

        public static event EventHandler OnSignInError
        {
            add
            {
                Sony.NP.User.OnSignInError += value;
            }
            remove
            {
                Sony.NP.User.OnSignInError -= value;
            }
        }


        #endregion
    }

    /// <summary>
    /// Session-attribute helpers built on Matching, which here resolves to the in-process
    /// NPWrapper.Matching above, not to Handlers.Matching.
    /// </summary>
    public class CustomWrapped
    {
        public static ErrorCode AddSessionLockedAttribute()
        {
            // Adds LOCKED = 1 with the eEquals operator to the session attribute list and returns
            // the add's result code unchanged.
            SessionAttribute s = new SessionAttribute();
            s.name = "LOCKED";
            s.intValue = 1;
            s.searchOperator = EnumSearchOperators.eEquals;
            return Matching.AddSessionAttribute(s);
        }
        public static ErrorCode AddModifySessionLockedAttribute()
        {
            // Queues LOCKED = 1 in the modify list, the counterpart of the LOCKED = 0 that
            // SetSessionAttributes sets at creation.
            ModifySessionAttribute s = new ModifySessionAttribute();
            s.name = "LOCKED";
            s.intValue = 1;
            return Matching.AddModifySessionAttribute(s);
        }
        public static void SetSessionAttributes(bool sessionCreation = false, bool needPassword = false)
        {
            // Starts from an empty attribute list, so each call builds the list from scratch. The
            // result code of the clear is not checked.
            Matching.ClearSessionAttributes();

            SessionAttribute rankAttr = new SessionAttribute();
            rankAttr.name = "RANKING";
            // RANKING carries the player's own rank from RankManager.OwnRanking, whether or not
            // sessionCreation is set.
            rankAttr.intValue = RankManager.OwnRanking;
            // Each add's result code goes to SonyHelper.MatchingErrorHandler rather than back to
            // the caller.
            SonyHelper.MatchingErrorHandler(Matching.AddSessionAttribute(rankAttr));
            if (sessionCreation == true)
            {
                //Set configured password
                SessionAttribute pw = new SessionAttribute();
                pw.name = "PASSWORD";
                // PASSWORD is a binary attribute holding the text YES or NO.
                // InvitedSessionAttributeBinHasValue can test that text on an invited session.
                pw.binValue = needPassword ? "YES" : "NO";
                SonyHelper.MatchingErrorHandler(Matching.AddSessionAttribute(pw));

                //Set Session as unlocked
                SessionAttribute locked = new SessionAttribute();
                locked.name = "LOCKED";
                // A newly created session starts with LOCKED 0.
                locked.intValue = 0;
                SonyHelper.MatchingErrorHandler(Matching.AddSessionAttribute(locked));
            }
        }
        public static bool InvitedSessionAttributeExists(string attributeName)
        {
            SessionAttributeInfo s;
            // Only the error code is used: eOK means the invited session has the attribute, and
            // the returned info is discarded.
            ErrorCode returnVal = Matching.GetSessionInviteSessionAttribute(attributeName, out s);
            return (returnVal == ErrorCode.eOK);
        }
        public static bool InvitedSessionAttributeBinHasValue(string attributeName, string value)
        {
            SessionAttributeInfo s;
            ErrorCode returnVal = Matching.GetSessionInviteSessionAttribute(attributeName, out s);
            // Both conditions must hold, and the value is compared with ordinal string equality.
            // PASSWORD with value "YES" is true only when the invite's binary value is exactly
            // "YES".
            return (returnVal == ErrorCode.eOK) && (s.attributeBinValue == value);
        }
    }
    #endregion
}
