/*
 * Joins a fight hosted on the local network. Discovery reports the first host heard, the client
 * connects to it on port 4567, and it downloads the host's fighter named in the broadcast. A
 * coroutine then waits until the connection is up and that fighter is loaded. It sends the local
 * fighter's identifier as message 100 and waits for the host's "Ready" reply before calling
 * UFE.JoinGame. The three serialized flags are the state shared between the network handlers, the
 * download callbacks and that coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Extensions.System;

public class CustomClient : MonoBehaviour
{
  private CustomNetworkDiscovery networkDiscovery;
  private NetworkClient networkClient;

  private int hostCharacterId;
  private string hostIpAddress;

  private CharacterManager characterManager;

  [SerializeField]
  private bool connectedToHost;
  [SerializeField]
  private bool hostIsReady;
  [SerializeField]
  private bool hostCharacterIsLoaded;

  private void Awake()
  {
    characterManager = GameManager.Instance.CharacterManager;
    // Both handlers stay attached for this object's lifetime; OnDestroy reads the manager back
    // through GameManager.Instance to remove them.
    characterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    characterManager.OnCharacterDefinitionDownloadFail += OnFullCharacterRetrievedFailed;

    networkDiscovery = GetComponent<CustomNetworkDiscovery>();
    networkDiscovery.enabled = true;
    networkDiscovery.Initialize();
    networkDiscovery.OnReceivedHostData += OnReceivedHostBroadcast;
    networkDiscovery.StartAsClient();

    // The handlers are registered here, before any Connect call, which happens only in
    // OnReceivedHostBroadcast, so the Connect and Disconnect callbacks are in place when the
    // connection resolves.
    networkClient = new NetworkClient();
    networkClient.RegisterHandler(MsgType.Connect, OnConnectedToHost);
    networkClient.RegisterHandler(MsgType.Disconnect, OnDisconnectedFromHost);
    // In this direction message type 100 carries the host's string reply, while the client sends
    // an integer under the same type.
    networkClient.RegisterHandler(100, OnReceivedHostReady);
  }

  private void OnDestroy()
  {
    if (GameManager.Instance != null)
    {
      GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
      GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadFail -= OnFullCharacterRetrievedFailed;
    }

    // Shutdown runs even when GameManager is already gone, because the client is created and held
    // by this component.
    networkClient.Shutdown();
  }

  /// <summary>
  /// Copies prefab, avatar and portrait into a UFE character entry; the one portrait texture serves
  /// as both the small and the big profile picture.
  /// </summary>
  private void SetCharacter(CharacterInfo baseCharacter, GameCharacter gameCharacter)
  {
    baseCharacter.characterPrefab = gameCharacter.CharacterDefinition.characterPrefab;
    baseCharacter.avatar = gameCharacter.CharacterDefinition.avatar;
    baseCharacter.profilePictureSmall = gameCharacter.Portrait.texture;
    baseCharacter.profilePictureBig = gameCharacter.Portrait.texture;
  }

  #region Host communication
  private void OnReceivedHostBroadcast(string ipAddress, string data)
  {
    // Only the first host heard is joined.
    networkDiscovery.StopBroadcast();
    hostIpAddress = ipAddress;
    // Connect starts before the fighter check below, so a connection can come up even when the
    // fighter is refused and OnFullCharacterRetrievedFailed then shuts the client down.
    networkClient.Connect(ipAddress, 4567);

    // A broadcast payload that does not parse gives -1, which is then checked against character
    // availability before any download starts; a fighter that is not available fails as a
    // download does.
    hostCharacterId = data.ToInt(-1);
    if (characterManager.IsCharacterAvailable(hostCharacterId))
    {
      characterManager.RetrieveFullCharacter(hostCharacterId);
      // The coroutine starts only on this branch; OnFullCharacterRetrieved later sets
      // hostCharacterIsLoaded, which the coroutine polls.
      StartCoroutine(StartWaitingToJoin());
    }
    else
    {
      OnFullCharacterRetrievedFailed(null);
    }
  }

  #region Network messages
  private void OnConnectedToHost(NetworkMessage message)
  {
    connectedToHost = true;
  }

  private void OnDisconnectedFromHost(NetworkMessage message)
  {
    // A lost host or a failed connection ends the wait to join.
    connectedToHost = false;
    StopAllCoroutines();
  }

  private void OnReceivedHostReady(NetworkMessage message)
  {
    var host = message.ReadMessage<StringMessage>();
    // The comparison ignores case, so "ready" or "READY" also count; any other text leaves the
    // flag unset and the coroutine keeps waiting.
    if (host.value.EqualsIgnoreCase("Ready"))
    {
      hostIsReady = true;
    }
  }
  #endregion
  #endregion

  private void OnFullCharacterRetrieved(int characterId)
  {
    // The manager raises this event for every finished download, so completions for other fighters
    // are ignored.
    if (characterId != hostCharacterId) return;
    // The host's fighter is written into index 1 of UFE.config.characters, taken from
    // FightManager.FoeGameCharacter rather than from the received identifier.
    SetCharacter(UFE.config.characters[1], GameManager.Instance.FightManager.FoeGameCharacter);
    hostCharacterIsLoaded = true;
  }

  private void OnFullCharacterRetrievedFailed(string message)
  {
    Debug.LogError("[Client error] Failed to load host character.");
    // Joining is given up and the host let go, so it advertises again.
    StopAllCoroutines();
    networkClient.Shutdown();
  }

  private IEnumerator StartWaitingToJoin()
  {
    // Polls once per frame; the connection and the download may finish in either order, but both
    // flags must be true.
    while (!connectedToHost || !hostCharacterIsLoaded)
    {
      yield return null;
    }

    // The local fighter's identifier goes out only once both conditions hold; the host answers
    // "Ready" after it has loaded this fighter.
    networkClient.Send(100, new IntegerMessage(GameManager.Instance.FightManager.PlayerGameCharacter.Identifier));

    while (!hostIsReady)
    {
      yield return null;
    }

    // One more frame passes after the flag is seen, then JoinGame uses the address stored from the
    // broadcast.
    yield return null;
    UFE.JoinGame(hostIpAddress);
  }
}
