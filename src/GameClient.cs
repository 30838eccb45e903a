/*
 * Client side of the online menu handshake, driven from outside. Initialize starts listening for
 * discovery broadcasts and creates the network client, the first broadcast heard triggers a
 * connection on port 4567, and Deinitialize undoes both. Connection changes and the host's ready
 * message are raised as events, and the host's fighter and stage identifiers are exposed once
 * parsed. SendReadyMessage sends the local fighter identifier as message 100 and must follow
 * Initialize, because it uses the client created there.
 */
using System;
using Extensions.System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class GameClient : MonoBehaviour
{
  public event Action OnHostConnect = () => {};
  public event Action OnHostDisconnect = () => {};
  public event Action OnHostReady = () => {};

  private CustomNetworkDiscovery networkDiscovery;
  private NetworkClient networkClient;

  private int localCharacterId;
  private int remoteCharacterId;
  private int stageId;
  private string remoteIPAddress;

  [SerializeField]
  private bool connectedToHost;
  [SerializeField]
  private bool hostIsReady;
  [SerializeField]
  private bool hostCharacterIsLoaded;

  public int LocalCharacterId { get { return localCharacterId; } set { localCharacterId = value; } }
  public int RemoteCharacterId { get { return remoteCharacterId; } }
  public int StageId { get { return stageId; } }
  public string RemoteIPAddress { get { return remoteIPAddress; } }
  public bool ConnectedToHost { get { return connectedToHost; } }
  public bool HostIsReady { get { return hostIsReady; } }
  public bool HostCharacterIsLoaded { get { return hostCharacterIsLoaded; } }

  private void Awake()
  {
    networkDiscovery = GetComponent<CustomNetworkDiscovery>();
    // Subscribing here rather than in Initialize keeps a second Initialize call from adding a
    // second handler.
    networkDiscovery.OnReceivedHostData += OnReceivedHostBroadcast;
  }

  private void OnDestroy()
  {
    if (networkDiscovery != null)
    {
      networkDiscovery.OnReceivedHostData -= OnReceivedHostBroadcast;
    }

    // Deinitialize checks both discovery and client state, so destroying an object that was never
    // initialized stops nothing.
    Deinitialize();
  }

  public void Initialize()
  {
    networkDiscovery.enabled = true;
    networkDiscovery.Initialize();
    networkDiscovery.StartAsClient();

    networkClient = new NetworkClient();
    networkClient.RegisterHandler(MsgType.Connect, OnConnectedToHost);
    networkClient.RegisterHandler(MsgType.Disconnect, OnDisconnectedFromHost);
    networkClient.RegisterHandler(100, OnReceivedHostReady);
  }

  public void Deinitialize()
  {
    // The first received broadcast may already have stopped discovery, so StopBroadcast is called
    // only while it runs.
    if (networkDiscovery != null && networkDiscovery.running)
    {
      networkDiscovery.StopBroadcast();
    }

    // networkClient stays null until Initialize runs.
    if (networkClient != null)
    {
      networkClient.UnregisterHandler(MsgType.Connect);
      networkClient.UnregisterHandler(MsgType.Disconnect);
      networkClient.UnregisterHandler(100);

      networkClient.Shutdown();
    }
  }

  #region Network messages
  public void SendReadyMessage()
  {
    networkClient.Send(100, new IntegerMessage(localCharacterId));
  }

  /// <summary>
  /// The first broadcast received stops listening, so only that sender is connected to.
  /// </summary>
  private void OnReceivedHostBroadcast(string ipAddress, string data)
  {
    networkDiscovery.StopBroadcast();
    remoteIPAddress = ipAddress;
    networkClient.Connect(ipAddress, 4567);
  }

  private void OnConnectedToHost(NetworkMessage message)
  {
    connectedToHost = true;
    OnHostConnect();
  }

  private void OnDisconnectedFromHost(NetworkMessage message)
  {
    connectedToHost = false;
    OnHostDisconnect();
  }

  private void OnReceivedHostReady(NetworkMessage message)
  {
    var host = message.ReadMessage<StringMessage>();
    // A null or empty payload is ignored, and hostIsReady stays false.
    if (!string.IsNullOrEmpty(host.value))
    {
      var data = host.value.ToIntArray(";");
      // The payload is the host's "character;stage" pair: "3;7" sets remoteCharacterId to 3 and
      // stageId to 7. Any other count of parts is ignored, and OnHostReady is not raised.
      if (data.Length == 2)
      {
        hostIsReady = true;
        remoteCharacterId = data[0];
        stageId = data[1];

        OnHostReady();
      }
    }
  }
  #endregion
}
