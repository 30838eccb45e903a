// Stand-in for Stan's Assets' Ultimate Mobile UM_GameServiceManager: signs in a local player at once, keeps achievements, and keeps cloud saves as files.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    private readonly HashSet<string> unlockedAchievements = new HashSet<string>();

    public bool IsConnected { get; private set; }

    /// <summary>Signs in the local player at once.</summary>
    public void Connect()
    {
        IsConnected = true;
    }

    /// <summary>Signs the player out.</summary>
    public void Disconnect()
    {
        IsConnected = false;
    }

    public void UnlockAchievement(string id)
    {
        unlockedAchievements.Add(id);
    }

    /// <summary>Shows the achievements; with no screen here, it logs the unlocked ones.</summary>
    public void ShowAchievementsUI()
    {
        Debug.Log("[UM_GameServiceManager] Achievements: " + string.Join(", ", unlockedAchievements));
    }

    /// <summary>Keeps <paramref name="data"/> as the cloud save named <paramref name="key"/> (a file under persistentDataPath/cloud).</summary>
    public void SaveCloudData(string key, string data)
    {
        string path = CloudPath(key);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, data);
    }

    /// <summary>The cloud save named <paramref name="key"/>, or null when there is none.</summary>
    public string LoadCloudData(string key)
    {
        string path = CloudPath(key);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    private static string CloudPath(string key)
    {
        return Path.Combine(Application.persistentDataPath, "cloud", key);
    }
}
