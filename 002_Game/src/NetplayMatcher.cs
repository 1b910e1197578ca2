/*
 * Sets up a two-player network match. A request is either stored in the static NetplayRequest
 * fields or sent straight to the singleton's process thread as a Connect message. The base process
 * waits for initialisation, pauses 0.2 s and consumes any stored request; each Connect then spawns
 * a process that hosts or joins through NetplayConnection. That process polls status, sends its
 * own 12-byte prematch packet and waits for the opponent's. It then assigns home and away teams
 * and the seed and starts the match through MatchStarter, while Factotum advances the process code
 * through FactotumUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Obbetia.Utilities;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles the setting up of a Netplay connection.
/// </summary>
public class NetplayMatcher : ProcBehaviour
{

  /// <summary>
  /// Global static instance of this class.
  /// </summary>
  public static NetplayMatcher _ { get; private set; }

  /// <summary>
  /// Static so a request survives scene loads and can be recorded before any NetplayMatcher exists;
  /// StartNetplayAsRequested consumes it once the base process is running.
  /// </summary>
  public static class NetplayRequest
  {
    public static bool host;
    public static string ip;
    public static ushort port;
    public static TeamID team;
    public static int rank;
    public static bool active = false;
    public static bool restart = false;
    public static int netplayDebugSceneIndex;
  }

  public Logger log;

  /// <summary>
  /// The host keeps the seed it sent, and the guest adopts the one it received; it is read when the
  /// match starts.
  /// </summary>
  private int matchSeed;

  /// <summary>
  /// Tears down the connection, the update hook and the persistent instance, then reloads the
  /// stored scene. Setting active afterwards makes the next instance's base process start netplay
  /// again with the same stored settings.
  /// </summary>
  public void Restart()
  {
    NetplayConnection._.CloseConnection();
    Factotum.RemoveFromUpdate(FactotumUpdate);
    if(_ != null)
    {
      Destroy(_.gameObject);
      _ = null;
    }
    SceneManager.LoadScene(NetplayRequest.netplayDebugSceneIndex);
    NetplayRequest.active = true;
  }

  public bool RestartIfRequested()
  {
    if(NetplayRequest.restart)
    {
      Restart();
      return true;
    }
    return false;
  }
  
  /// <summary>
  /// Sets the global instance and finds all the required references
  /// </summary>
  void Awake()
  {
    // One instance at a time, please.
    if (_ != null)
    {
      // A second instance, such as one in a reloaded scene, removes itself so the persistent one
      // stays the only one.
      Destroy(gameObject);
      return;
    }

    _ = this;

    // Persists across scenes
    DontDestroyOnLoad(gameObject);

    Platform.Init();
    SaveSystem.Init();
  }

  private void FactotumUpdate()
  {
    ProcExec();
  }

  /// <summary>
  /// Initialise SessionData
  /// </summary>
  void Start()
  {
    SessionData.Init(() =>
    {
      Debug.Log("SessionData loaded");
      DataManager.LoadData();
    });
    RankManager.EnsureInitialized();

    AddProc(_Base_());

    // ProcExec runs only through this callback, so process code advances only while it is
    // registered; Restart unregisters it.
    Factotum.RegisterForUpdate(FactotumUpdate);
  }

  /// <summary>
  /// Records a connection request based on a few settings set by the user.
  /// </summary>
  /// <param name="ip">The ip to connect to if the user is guest.</param>
  /// <param name="port">Local port on which connect or listen.</param>
  /// <param name="team">Preferred team for the local player.</param>
  public static void StartNetplayRequest(bool host, string ip, ushort port, TeamID team, int rank, bool restart, int index)
  {
    NetplayRequest.host = host;
    NetplayRequest.ip = ip;
    NetplayRequest.port = port;
    NetplayRequest.team = team;
    NetplayRequest.rank = rank;
    NetplayRequest.active = true;
    NetplayRequest.restart = restart;
    NetplayRequest.netplayDebugSceneIndex = index;
  }

  private static void StartNetplayAsRequested()
  {
    if(NetplayRequest.active)
    {
      StartNetplay(NetplayRequest.host, NetplayRequest.ip, NetplayRequest.port, NetplayRequest.team, NetplayRequest.rank);
      // Cleared after use so a stored request starts netplay once.
      NetplayRequest.active = false;
    }
  }
  
  /// <summary>
  /// Starts the connection based on a few settings set by the user.
  /// </summary>
  /// <param name="ip">The ip to connect to if the user is guest.</param>
  /// <param name="port">Local port on which connect or listen.</param>
  /// <param name="team">Preferred team for the local player.</param>
  public static void StartNetplay(bool host, string ip, ushort port, TeamID team, int rank)
  {
    // Without an instance the request is dropped; StartNetplayRequest stores one for later
    // instead.
    if (_ == null)
    {
      return;
    }

    _.SendMessage(_.procThread, new Messages.Connect(ip, port, host, team, rank));
  }

  private class Messages
  {
    internal class Connect : ProcMessage
    {
      public bool host { get; private set; }
      public string IPAddress { get; private set; }
      public UInt16 port { get; private set; }
      public TeamID team { get; private set; }
      public int rank { get; private set; }

      public Connect(string ip, UInt16 onPort, bool isHost, TeamID useTeam, int useRank)
      {
        host = isHost;
        IPAddress = ip;
        port = onPort;
        team = useTeam;
        rank = useRank;
      }
    }
  }

  public IEnumerable _Base_()
  {
    On(typeof(Messages.Connect), m =>
    {
      var msg = m as Messages.Connect;
      // Each Connect received here starts its own connection process with the message's settings.
      AddProc(_Connect_(msg.host, msg.IPAddress, msg.port, msg.team, msg.rank));
      return true;
    });

    yield return initialised;
    yield return _PauseUT_(0.2f);
    StartNetplayAsRequested();
    while (Loop(50))
    {
      yield return null;
    }
  }

  private IEnumerable _Connect_(bool host, string ip, UInt16 port, TeamID team, int rank)
  {
    //Kill subsequent matching requests
    On(typeof(Messages.Connect), m =>
    {
      Log("New connection request received, connection is already up, ignoring.");
      return true;
    });

    Log("Connection request received:\n" +
        (host ? "As HOST" : "To " + ip + ":" + port) + "\n" +
        "Team: " + team + "\n" +
        "Ranking: " + rank);

    yield return initialised;

    // A throw from HostConnection or ConnectAsGuest closes the connection and is only logged. The
    // polling loop below still runs and ends the process if the status reports closed or failed.
    try
    {
    if (host)
    {
        Log("Hosting, listening on " + port);
        NetplayConnection._.HostConnection(port);
    }
    else
    {
        Log("Connecting to " + ip + ":" + port);
        NetplayConnection._.ConnectAsGuest(ip, port);
    }
    }
    catch (Exception e)
    {
      NetplayConnection._.CloseConnection();
      Debug.LogError("NetplayConnection triggered an exception: \n" + e);
      Log("An exception occured while establishing connection :\n" + e.Message);
    }

    bool connected = false;
    bool prematchInfoSent = false;
    bool opponentInfoReceived = false;

    while (Loop(50))
    {
      var ntwStatus = NetplayConnection._.status;
      // Any of these four statuses ends the process without starting a match.
      if (ntwStatus == NetplayConnection.ConnectionStatus.ConnectionClosed
        || ntwStatus == NetplayConnection.ConnectionStatus.ConnectionFailed
        || ntwStatus == NetplayConnection.ConnectionStatus.InitializeError
        || ntwStatus == NetplayConnection.ConnectionStatus.PortAlreadyUsed)
      {
        Log("Connection closed : " + ntwStatus);
        NetplayConnection._.CloseConnection();
        yield break;
      }

      if (NetplayConnection._.connected)
      {
        if (!connected)
        {
          Log("Connection established");
          connected = true;
        }
        try
        {
          // Each flag latches once true, so the packet is sent once and receiving stops after the
          // first packet. SendPrematchInfo returns true on every call that does not throw.
          if (!prematchInfoSent)
          {
            prematchInfoSent = SendPrematchInfo(team, rank, host);
          }
          if (!opponentInfoReceived)
          {
            opponentInfoReceived = RetrieveOpponentInfo(host);
          }
        }
        catch (Exception e)
        {
          Log("An exception occured while exchanging match info :\n" + e.Message);
          NetplayConnection._.CloseConnection();
          // The exception leaves the process after the connection is closed, so no match starts.
          throw e;
        }

        if (prematchInfoSent && opponentInfoReceived)
        {
          Log("Match info exchanged");
          NetManager.myOnlineID = "Me";
          NetManager.opponentOnlineID = "Remote";
          break;
        }
      }

      yield return null;
    }

    Log("Starting match SEED = " + matchSeed);

    // The host passes its loopback address, while the guest passes the address it dialled.
    MatchStarter.StartNetplay(host, host ? "127.0.0.1": ip, matchSeed);
  }

  private bool SendPrematchInfo(TeamID team, int rank, bool host)
  {
    Log("Sending prematch info");
    // Packet layout, 12 bytes: rank at offset 0, team as an int at 4 and seed at 8, each in
    // BitConverter's byte order. RetrieveOpponentInfo reads the same offsets.
    byte[] prematchInfo = new byte[12];
    DataManager.netplayTeam = team;
    RankManager.OwnRanking = rank;
    BitConverter.GetBytes(rank).CopyTo(prematchInfo, 0);
    BitConverter.GetBytes((int) team).CopyTo(prematchInfo, 4);

    // The cast keeps the low 32 bits of the tick count. Both sides generate a seed, but only the
    // host's ends up used by both.
    int seed = (int) DateTime.Now.Ticks;
    Log("sent SEED = " + seed);
    BitConverter.GetBytes(seed).CopyTo(prematchInfo, 8);
    if (host)
    {
      matchSeed = seed;
    }

    NetplayConnection._.Send(NetworkMessageType.PreMatchInfo, prematchInfo, 0, prematchInfo.Length, true);
    return true;
  }

  private bool RetrieveOpponentInfo(bool host)
  {
    // Null until the opponent's packet has arrived; this then returns false and is retried on the
    // next loop pass.
    byte[] bytesReceived = NetplayConnection._.GetMessage(NetworkMessageType.PreMatchInfo);
    Log("Trying to receive prematch info " + bytesReceived);
    if (bytesReceived != null)
    {
      Log("Some prematch info received.");
      RankManager.OpponentRanking = BitConverter.ToInt32(bytesReceived, 0);
      int seed = BitConverter.ToInt32(bytesReceived, 8);
      Log("received SEED = " + seed);
      TeamID opponentTeam = (TeamID) BitConverter.ToInt32(bytesReceived, 4);
      Log("Opponent team is " + opponentTeam);
      // The host is always home and the guest away, so both sides reach the same assignment from
      // swapped inputs.
      if (host)
      {
        DataManager.homeTeam = DataManager.netplayTeam;
        DataManager.awayTeam = opponentTeam;
      }
      else
      {
        matchSeed = seed;
        DataManager.homeTeam = opponentTeam;
        DataManager.awayTeam = DataManager.netplayTeam;
      }
      Log("Prematch info has been set.");
      return true;
    }
    return false;
  }

  /// <summary>
  /// Writes to the Unity console and also to the Logger when one is assigned.
  /// </summary>
  private void Log(string msg)
  {
    Debug.Log(msg);
    if (log != null)
    {
      log.Log(msg);
    }
  }
}
