/*
 * Host side of the online menu handshake, driven from outside. Initialize advertises through
 * discovery, listens on port 4567 and registers handlers, and Deinitialize reverses this.
 * Connection changes and the client's fighter message are raised as events. SendReadyMessage sends
 * this side's fighter and stage to every client.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class GameHost : MonoBehaviour
{
  public event Action OnClientConnected = () => {};
  public event Action OnClientDisconnected = () => {};
  public event Action OnClientReady = () => {};

  private CustomNetworkDiscovery networkDiscovery;
  private CharacterManager characterManager;

  private int localCharacterId;
  private int remoteCharacterId;
  private int stageId;

  public int LocalCharacterId { get { return localCharacterId; } set { localCharacterId = value; } }
  public int RemoteCharacterId { get { return remoteCharacterId; } }
  public int StageId { get { return stageId; } set { stageId = value; } }

  private void OnDestroy()
  {
    Deinitialize();
  }

  public void Initialize()
  {
    networkDiscovery = GetComponent<CustomNetworkDiscovery>();
    networkDiscovery.enabled = true;
    networkDiscovery.Initialize();
    networkDiscovery.StartAsServer();

    NetworkServer.Listen(4567);
    NetworkServer.RegisterHandler(MsgType.Connect, OnClientSentConnectionMessage);
    NetworkServer.RegisterHandler(MsgType.Disconnect, OnClientSentDisconnectionMessage);
    NetworkServer.RegisterHandler(100, OnReceivedClientCharacter);

    // -1 marks that no client fighter has arrived yet in this session.
    remoteCharacterId = -1;
  }

  public void Deinitialize()
  {
    // A client connecting may already have stopped discovery, so StopBroadcast is called only
    // while it runs.
    if (networkDiscovery != null && networkDiscovery.running)
    {
      networkDiscovery.StopBroadcast();
    }

    // If Initialize never ran, the server is inactive and nothing is unregistered.
    if (NetworkServer.active)
    {
      NetworkServer.UnregisterHandler(MsgType.Connect);
      NetworkServer.UnregisterHandler(MsgType.Disconnect);
      NetworkServer.UnregisterHandler(100);
      
      NetworkServer.Shutdown();
    }
  }

  #region Network messages
  public void SendReadyMessage()
  {
    // The text is "character;stage"; fighter 3 and stage 7 give "3;7", which GameClient splits
    // back into two integers.
    NetworkServer.SendToAll(100, new StringMessage(string.Format("{0};{1}", localCharacterId, stageId)));
  }

  private void OnClientSentConnectionMessage(NetworkMessage message)
  {
    // Advertising stops once a client connects, so other clients no longer discover this host;
    // this class does not restart it on disconnect.
    networkDiscovery.StopBroadcast();

    OnClientConnected();
  }

  private void OnClientSentDisconnectionMessage(NetworkMessage message)
  {
    OnClientDisconnected();
  }

  private void OnReceivedClientCharacter(NetworkMessage message)
  {
    var client = message.ReadMessage<IntegerMessage>();
    remoteCharacterId = client.value;

    OnClientReady();
  }
  #endregion
}
