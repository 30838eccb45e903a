/*
 * Hosts a fight on the local network from the character selection screen. At startup it advertises
 * through discovery, listens on port 4567 and calls UFE.HostGame. When a client connects,
 * advertising stops, and it restarts when the client leaves. The client's message 100 carries its
 * fighter identifier, which is checked and downloaded. On success that fighter fills index 1 of
 * UFE.config.characters and "Ready" goes to every connection; on failure all clients are dropped.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class CustomHost : CharacterSelectionScreen
{
  private CustomNetworkDiscovery networkDiscovery;
  private CharacterManager characterManager;
  private int clientCharacterId;

  #region Initialization
  private void Awake()
  {
    characterManager = GameManager.Instance.CharacterManager;
    characterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    characterManager.OnCharacterDefinitionDownloadFail += OnFullCharacterRetrievedFailed;

    networkDiscovery = GetComponent<CustomNetworkDiscovery>();
    networkDiscovery.enabled = true;
    networkDiscovery.Initialize();
    networkDiscovery.StartAsServer();

    NetworkServer.Listen(4567);
    NetworkServer.RegisterHandler(MsgType.Connect, OnClientConnected);
    NetworkServer.RegisterHandler(MsgType.Disconnect, OnClientDisconnected);
    NetworkServer.RegisterHandler(100, OnReceivedClientJoin);

    UFE.HostGame();
  }

  private void OnDestroy()
  {
    if (GameManager.Instance != null)
    {
      GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
      GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadFail -= OnFullCharacterRetrievedFailed;
    }

    NetworkServer.UnregisterHandler(100);
    NetworkServer.Shutdown();
  }
  #endregion

  private void SetCharacter(CharacterInfo baseCharacter, GameCharacter gameCharacter)
  {
    baseCharacter.characterPrefab = gameCharacter.CharacterDefinition.characterPrefab;
    baseCharacter.avatar = gameCharacter.CharacterDefinition.avatar;
    baseCharacter.profilePictureSmall = gameCharacter.Portrait.texture;
    baseCharacter.profilePictureBig = gameCharacter.Portrait.texture;
  }

  #region Client communication
  #region Network message
  private void OnClientConnected(NetworkMessage message)
  {
    networkDiscovery.StopBroadcast();
  }

  private void OnClientDisconnected(NetworkMessage message)
  {
    // Calling StartAsServer again resumes advertising, so a new client can find this host after
    // the previous one left.
    networkDiscovery.StartAsServer();
  }

  private void OnReceivedClientJoin(NetworkMessage message)
  {
    var client = message.ReadMessage<IntegerMessage>();
    // The identifier is stored before the availability check so OnFullCharacterRetrieved can match
    // the completion event against it.
    clientCharacterId = client.value;

    if (characterManager.IsCharacterAvailable(clientCharacterId))
    {
      characterManager.RetrieveFullCharacter(clientCharacterId);
    }
    else
    {
      // An unavailable fighter takes the same path as a failed download, disconnecting every
      // client.
      OnFullCharacterRetrievedFailed(null);
    }
  }
  #endregion

  private void OnFullCharacterRetrieved(int characterId)
  {
    // The shared manager raises this for every download, so completions for other fighters are
    // ignored.
    if (characterId != clientCharacterId) return;
    SetCharacter(UFE.config.characters[1], GameManager.Instance.FightManager.FoeGameCharacter);
    // SendToAll reaches every connection; the client waits for exactly this text, compared without
    // case, before joining.
    NetworkServer.SendToAll(100, new StringMessage("Ready"));
  }

  private void OnFullCharacterRetrievedFailed(string message)
  {
    Debug.LogError("[Host error] Failed to load client character.");
    // The client is let go instead of waiting for a "Ready" that never comes.
    NetworkServer.DisconnectAll();
  }
  #endregion
}
