/*
 * Debug actions that edit the GameManager's PersistentData directly. Most of them save the result
 * through IdentityManager, and the currency and energy actions also refresh the upper bar
 * decoration so the new values show. SwitchLanguage and CompleteCurrentTraining neither save nor
 * refresh. Hide and Show only toggle this panel's CanvasGroup.
 */
using Extensions.System;
using Extensions.System.Colections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Extensions.UnityEngine.UI;
using PriledexSystem;

public class CheatController : MonoBehaviour
{
    public void UnlockAllCharacters()
    {
        foreach (int id in Singleton<GameManager>.Instance.CharacterManager.GetAllIdentifiers())
            Singleton<GameManager>.Instance.PersistentData.UnlockCharacter(id, 0);

        // IdentityManager's singleton is reached through the PriledexSystem namespace's Singleton
        // type, not the unqualified Singleton used for GameManager.
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    public void UnlockAllStoryChapters()
    {
        // Chapters 1 through 6 inclusive are each reported with 1 as the second argument.
        for (int i = 1; i <= 6; i++)
            Singleton<GameManager>.Instance.PersistentData.ReportChapterCompletion(i, 1);

        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    public void MaximizeLevelOfACharacter()
    {
        var all = Singleton<GameManager>.Instance.CharacterManager.GetAllIdentifiers();
        // Select is given a predicate that checks whether each identifier is unlocked, and
        // RandomItem then picks one identifier from the result.
        var selectedIds = all.Select(i => Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(i));
        int randomCharacter = selectedIds.RandomItem();
        // Every unlockedCharacters entry matching the chosen identifier gets level 5. If none
        // matches, nothing changes, but the data is still saved.
        for (int i = 0; i < Singleton<GameManager>.Instance.PersistentData.unlockedCharacters.Length; i++)
        {
            if (Singleton<GameManager>.Instance.PersistentData.unlockedCharacters[i].identifier == randomCharacter)
                Singleton<GameManager>.Instance.PersistentData.unlockedCharacters[i].level = 5;
        }

        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    public void RestoreEnergy()
    {
        // Sets energy to exactly 10 whatever it was before.
        Singleton<GameManager>.Instance.PersistentData.currentEnergy = 10;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void ZeroEnergy()
    {
        Singleton<GameManager>.Instance.PersistentData.currentEnergy = 0;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void ObtainGems()
    {
        // Adds 1000 to the current gems, while RemoveGems sets them to 0.
        Singleton<GameManager>.Instance.PersistentData.gems += 1000;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void RemoveGems()
    {
        Singleton<GameManager>.Instance.PersistentData.gems = 0;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void ObtainCapsules()
    {
        Singleton<GameManager>.Instance.PersistentData.lifeCapsules += 5;
        Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules += 5;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void RemoveCapsules()
    {
        Singleton<GameManager>.Instance.PersistentData.lifeCapsules = 0;
        Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules = 0;
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
    }

    public void SwitchLanguage()
    {
        // Toggles the language: "en" in any letter case becomes "es", and any other value, such as
        // "fr", becomes "en".
        if (Localization.CurrentLanguage.EqualsIgnoreCase("en"))
            Localization.CurrentLanguage = "es";
        else
            Localization.CurrentLanguage = "en";
    }

    public void CompleteCurrentTraining()
    {
        Singleton<GameManager>.Instance.PersistentData.DecreaseTrainingTime(240);
    }

    public void DeleteAllData()
    {
        // The fresh PersistentData is saved before the Preloader scene loads, so the restart
        // begins from the emptied data.
        Singleton<GameManager>.Instance.PersistentData = new PersistentData();
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        SceneManager.LoadScene("Preloader");
    }

    public void Hide()
    {
        GetComponent<CanvasGroup>().HideAndDeactivate();
    }

    public void Show()
    {
        GetComponent<CanvasGroup>().ShowAndActivate();
    }
}
