/*
 * Shows a story chapter map and the player's team, builds combat and reward buttons from the
 * chapter's nodes, and routes taps on those buttons, team portraits and health bars into
 * selection, heal and revive flows. UpdateFromStoryModeManager rebuilds the whole UI from
 * StoryModeManager state and fills chapterStoryCombatButtons, so it has to run before
 * ResetSelectionStatus or any combat button press, which both read that list. Heal and revive
 * spend a capsule, store the team in persistent data, save, and then rebuild and reselect.
 * End-of-chapter popups finish by raising OnCurrentStoryChapterEnd.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Extensions.System;
using Extensions.System.Colections;
using Extensions.UnityEngine;

public class StoryChapterProgressScreen : BaseScreen
{
    public event System.Action OnBattleButtonPress = () => {};
    public event System.Action OnReturnButtonPress = () => {};

    /// <summary>
    /// This is raised when the lose popup closes, or at the end of OnVictoryMessagePopupClose.
    /// </summary>
    public event System.Action OnCurrentStoryChapterEnd    = () => {};

    [Header("Main UI areas")]
    [SerializeField] private   TeamPanel teamPanel     = null;
    [SerializeField] private   Transform mapArea       = null;

    [Header("Button prefabs")]
    [SerializeField] private   StoryCombatButton   storyCombatButtonPrefab = null;
    [SerializeField] private   StoryRewardButton   storyRewardButtonPrefab = null;
    
    [Header("Main button")]
    [SerializeField] private   Button battleButton = null;
    
    /// <summary>
    /// This is the chapter map instance made by CreateChapterMap. Its storyNodes drive which
    /// buttons get created.
    /// </summary>
    private   StoryChapter                 chapterMapInstance     = null;
    
    /// <summary>
    /// This holds the combat buttons from the latest UpdateFromStoryModeManager and stays null
    /// until that runs. Reward buttons are not kept here.
    /// </summary>
    private   List<StoryCombatButton>      chapterStoryCombatButtons = null;

    protected override void Awake()
    {
        base.Awake();

        // These are static events, so every button, display and health bar of these types reports
        // to this screen. OnDestroy detaches the same handlers so the static events stop holding a
        // destroyed screen.
        StoryCombatButton.OnPress          += OnStoryCombatButtonPressed;
        TeamCharacterDisplay.OnPress       += OnTeamCharacterDisplayPressed;
        TeamCharacterHealthBar.OnPress     += OnTeamCharacterHealthBarPressed;        
    }
    
    private void OnDestroy()
    {
        StoryCombatButton.OnPress          -= OnStoryCombatButtonPressed;
        TeamCharacterDisplay.OnPress       -= OnTeamCharacterDisplayPressed;
        TeamCharacterHealthBar.OnPress     -= OnTeamCharacterHealthBarPressed;
    }

    public override void OnShow()
    {
        base.OnShow();
    }

    // To be executed on every Show(), as well as on every retry...
    public void ResetSelectionStatus()
    {
        // The default selection is applied to both the panel visuals and the team model, so the
        // two agree.
        int firstAliveCharacterIdentifier = Singleton<GameManager>.Instance.StoryModeManager.FirstAliveCharacterIdentifier;

        // First alive character is by default selected.
        teamPanel.ToggleCharacterDisplay(firstAliveCharacterIdentifier);
        Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectMemberWithIdentifier(firstAliveCharacterIdentifier);

        // First available combat node is by default selected.

        int firstAvailableCombatNodeIdentifier = Singleton<GameManager>.Instance.StoryModeManager.FirstAvailableCombatNodeIdentifier;

        // This prepares the combat for that node in the manager. The loop below only sets that
        // node's button; other buttons keep their Selected value, which is false right after a
        // rebuild.
        Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryCombat(firstAvailableCombatNodeIdentifier);

        foreach (StoryCombatButton storyCombatButton in chapterStoryCombatButtons)
        {
            if ( storyCombatButton.Identifier == firstAvailableCombatNodeIdentifier )
            {
                storyCombatButton.Selected = true;
            }
        }

        // This runs after both selections, because it reads the manager's fight availability.
        UpdateBattleButton();
    }

    public void UpdateBattleButton()
    {
        battleButton.interactable = Singleton<GameManager>.Instance.StoryModeManager.IsFightAvailable;
    }

    public void UpdateFromStoryModeManager()
    {
        // Dinamically produce UI...
        teamPanel.CreateControls(true);
        teamPanel.SetControlsResponsive(true);

        StoryModeManager instance = Singleton<GameManager>.Instance.StoryModeManager;

        // This replaces the map under mapArea. The buttons are parented to nodes inside the map,
        // so they are rebuilt along with it, and the list is recreated to match.
        CreateChapterMap(instance.CurrentStoryChapterPrefab);
        
        chapterStoryCombatButtons          = new List<StoryCombatButton>();
        
        foreach (var storyNode in this.chapterMapInstance.storyNodes)
        {
            if (storyNode is StoryCombatNode)
            {
                var combatNode = (StoryCombatNode) storyNode;
                
                StoryCombatButton button = Instantiate<StoryCombatButton>(storyCombatButtonPrefab);
                button.Identifier        = combatNode.Identifier;
                    
                button.Portrait          = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(combatNode.EnemyIdentifier).Portrait;
                button.Selected          = false;
                
                // A cleared node's button is crossed out and keeps the prefab's interactable
                // state. An uncleared node's button is interactable only when the manager reports
                // that node as selectable.
                if ( instance.IsCombatNodeCleared(storyNode.Identifier) )
                {
                    button.CrossedOut    = true;
                }
                else
                {
                    button.Interactable  = instance.IsCombatNodeSelectable(storyNode.Identifier);
                }
    
                // Passing false keeps the prefab's local layout relative to the node instead of
                // keeping its world position.
                button.transform.SetParent(combatNode.transform, false);
    
                chapterStoryCombatButtons .Add(button);
            }

            // A reward node that is already collected gets no button. An uncollected one becomes
            // interactable once any of its previous nodes is cleared; a node with no previous
            // nodes never does.
            if ((storyNode is StoryRewardNode) && (!instance.IsRewardCollected(storyNode.Identifier)))
            {
                StoryRewardButton button = Instantiate<StoryRewardButton>(storyRewardButtonPrefab);
                button.RewardNodeIdentifier = storyNode.Identifier;
                button.RewardSet            = ((StoryRewardNode) storyNode).RewardSet;

                button.Interactable = storyNode.PreviousNodes.Exists(n => instance.IsCombatNodeCleared(n.Identifier));

                button.transform.SetParent(storyNode.transform, false);
            }
        }

        // The loop runs up to the smaller of the display count and the team size. For example, 4
        // displays and 3 members fill displays 0 to 2 and leave the fourth untouched. Each health
        // bar's character identifier is also set here, using the same bound.
        for ( int i = 0; i < Mathf.Min(teamPanel.TeamCharacterDisplayCount, instance.PlayerTeam.MemberCount); i++ )
        {
            GameTeamMember teamMember = instance.PlayerTeam[i];
            
            teamPanel.GetCharacterDisplay(i).CharacterSprite          = teamMember.GetCharacterPortrait();
            teamPanel.GetCharacterDisplay(i).LinkedCharacter          = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(teamMember.CharacterIdentifier);
            teamPanel.GetCharacterDisplay(i).SetObtainedStarCount     (Singleton<GameManager>.Instance.CharacterManager.GetCharacter(teamMember.CharacterIdentifier).Level);
            teamPanel.GetCharacterHealthBar(i).ReferencedCharacterIdentifier = teamMember.CharacterIdentifier;
        }

        // The fill ratios use the health bar count as their bound, separately from the display
        // loop above.
        for ( int i = 0; i < Mathf.Min(teamPanel.TeamCharacterHealthBarCount, instance.PlayerTeam.MemberCount); i++ )
        {
            GameTeamMember teamMember = instance.PlayerTeam[i];

            teamPanel.GetCharacterHealthBar(i).FillRatio            = teamMember.HealthRatio;
        }

        // This message is displayed when characters are all dead.
        if ( !(instance.PlayerTeam.IsAbleToFight) )
        {
            var messageBoxDialog        = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
            messageBoxDialog.TitleText  = Localization.GetString("Popup.ChapterLose.Title");
            messageBoxDialog.CaptionText= Localization.GetString("Popup.ChapterLose.Caption");
            messageBoxDialog.ButtonText = Localization.GetString("UI.Button.Continue");

            messageBoxDialog.OnPopupClose += () =>
            {
                OnCurrentStoryChapterEnd();
            };
        }

        // This message is displayed when the chapter has been defeated.
        if (instance.IsChapterCompleted)
        {
            var messageBoxDialog = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
            // The recompleted text is shown when persistent data already records this chapter as
            // completed; otherwise the first-completion text is shown. OnVictoryMessagePopupClose
            // branches on the same check.
            if (Singleton<GameManager>.Instance.PersistentData.IsChapterCompleted(Singleton<GameManager>.Instance.StoryModeManager.CurrentStoryChapterPrefab.Identifier))
            {
                messageBoxDialog.TitleText   = Localization.GetString("Popup.ChapterRecompleted.Title");
                messageBoxDialog.CaptionText = Localization.GetString("Popup.ChapterRecompleted.Caption");
            }
            else
            {
                messageBoxDialog.TitleText   = Localization.GetString("Popup.ChapterCompleted.Title");
                messageBoxDialog.CaptionText = Localization.GetString("Popup.ChapterCompleted.Caption");
            }
            messageBoxDialog.ButtonText  = Localization.GetString("UI.Button.Continue");

            messageBoxDialog.OnPopupClose += OnVictoryMessagePopupClose;
        }
    }

    /// <summary>
    /// Counts the chapter's combat nodes and how many of them persistent data marks as traversed.
    /// For example, 3 traversed out of 4 passes 3 and 4 to DivideAsFloat. A chapter with no combat
    /// nodes passes 0 as the divisor.
    /// </summary>
    private float GetCompletionRatio()
    {
        int completedNodeCount  = 0;
        int totalNodeCount      = 0;

        foreach (var combatNode in Singleton<GameManager>.Instance.StoryModeManager.CurrentStoryChapterPrefab.StoryCombatNodes)
        {
            totalNodeCount++;

            if (Singleton<GameManager>.Instance.PersistentData.IsStoryNodeTraversed(combatNode.Identifier))
            {
                completedNodeCount++;
            }
        }

        return completedNodeCount.DivideAsFloat(totalNodeCount);
    }

    private void OnVictoryMessagePopupClose()
    {
        // Spawn reward reveal...
        if (!Singleton<GameManager>.Instance.PersistentData.IsChapterCompleted(Singleton<GameManager>.Instance.StoryModeManager.CurrentStoryChapterPrefab.Identifier))
        {
            var rewardPopup = Singleton<PopupManager>.Instance.ShowPopup<RewardObtainedPopup>();
            rewardPopup.ShowRewardSet(Singleton<GameManager>.Instance.StoryModeManager.CurrentStoryChapterPrefab.partialFinalReward);
            rewardPopup.OnPopupClose    += () =>
            {
                // The completion is reported and persistent data is saved before the chapter-end
                // event fires, so handlers of that event run after the save.
                Singleton<GameManager>.Instance.PersistentData.ReportChapterCompletion(Singleton<GameManager>.Instance.StoryModeManager.CurrentStoryChapterPrefab.Identifier, GetCompletionRatio());
                PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(Singleton<GameManager>.Instance.PersistentData);

                OnCurrentStoryChapterEnd();
            };
        }
        else
        {
            OnCurrentStoryChapterEnd();
        }
    }

    private void CreateChapterMap(StoryChapter storyChapterPrefab)
    {
        // Anything left under mapArea, including the previous map and the buttons on its nodes, is
        // cleared before the new instance is added.
        mapArea.DestroyChildren();

        StoryChapter storyChapter = Instantiate<StoryChapter>(storyChapterPrefab);
        storyChapter.transform.SetParent(mapArea, false);
        this.chapterMapInstance = storyChapter;
    }

    private void ShowHealDialog(int characterIdentifier)
    {
        var healPopup = Singleton<PopupManager>.Instance.ShowPopup<HealPopup>();
        healPopup.CharacterData = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier);
        // Accepting adds 0.5 to the member's health ratio, so 0.3 becomes 0.8, and spends one life
        // capsule.
        healPopup.OnPopupAccept += () =>
        {
            GameTeamMember modifiableTeamMember   = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.GetMemberWithIdentifier(characterIdentifier);

            modifiableTeamMember.HealthRatio += 0.5f;
            
            Singleton<GameManager>.Instance.PersistentData.lifeCapsules --;
            // This refreshes the upper bar after the capsule count drops.
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
            
            // The modified team is copied into persistent data before saving, so the saved data
            // includes the heal.
            Singleton<GameManager>.Instance.PersistentData.currentChapterTeam = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();
            PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(Singleton<GameManager>.Instance.PersistentData);
            
            // Rebuild first and reselect second, because ResetSelectionStatus iterates the newly
            // created combat button list.
            UpdateFromStoryModeManager();
            ResetSelectionStatus();
        };
    }
    
    private void ShowReviveDialog(int characterIdentifier)
    {
        var revivePopup = Singleton<PopupManager>.Instance.ShowPopup<RevivePopup>();
        revivePopup.CharacterData = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier);
        
        revivePopup.OnPopupAccept += () =>
        {
            GameTeamMember modifiableTeamMember   = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.GetMemberWithIdentifier(characterIdentifier);

            // Revive sets the ratio to exactly 0.5, whatever it was before, and spends one
            // plutonium capsule.
            modifiableTeamMember.HealthRatio = 0.5f;
            
            Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules --;
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();

            // The same persistence steps as the heal, applied to the revived team.
            Singleton<GameManager>.Instance.PersistentData.currentChapterTeam = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();
            PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(Singleton<GameManager>.Instance.PersistentData);

            UpdateFromStoryModeManager();
            ResetSelectionStatus();
        };
    }

    public void BattleButtonAction()
    {
        OnBattleButtonPress();
    }
    
    public void ReturnButtonAction()
    {
        OnReturnButtonPress();
    }

    /// <summary>
    /// The node is looked up in the chapter prefab. Unknown identifiers and non-combat nodes are
    /// ignored.
    /// </summary>
    private void OnStoryCombatButtonPressed(int nodeIdentifier)
    {
        var storyModeManager    = Singleton<GameManager>.Instance.StoryModeManager;
        StoryNode node          = storyModeManager.CurrentStoryChapterPrefab.GetNode(nodeIdentifier);

        if ((node != null) &&  (node is StoryCombatNode))
        {
            Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryCombat((StoryCombatNode) node);

            foreach (StoryCombatButton storyCombatButton in chapterStoryCombatButtons)
            {
                // Exactly the pressed button ends up selected, and every other button is cleared.
                storyCombatButton.Selected = (node.Identifier == storyCombatButton.Identifier);
            }

            UpdateBattleButton();
        }
    }

    /// <summary>
    /// The events are static, so presses are ignored while this screen is hidden. A dead member
    /// leads to a revive popup, or a no-items popup when no plutonium capsules remain. A living
    /// member becomes the selected member. A character that is not on the team changes nothing, but
    /// the battle button still refreshes.
    /// </summary>
    private void OnTeamCharacterDisplayPressed(TeamCharacterDisplay teamCharacterDisplay)
    {
        if (!Shown)
        {
            return;
        }

        // LinkedCharacter is the character that UpdateFromStoryModeManager assigned to this
        // display.
        int chosenCharacterIdentifier    = teamCharacterDisplay.LinkedCharacter.Identifier;
        GameTeamMember teamMember        = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.GetMemberWithIdentifier(chosenCharacterIdentifier);

        if (teamMember != null)
        {
            if (teamMember.IsDead && Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules > 0)
            {
                ShowReviveDialog(chosenCharacterIdentifier);
            }
            else if (teamMember.IsDead && Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules <= 0)
            {
                var noItemsPopup = Singleton<PopupManager>.Instance.ShowPopup<NoItemsPopup>();
                noItemsPopup.CaptionText = Localization.GetString("Popup.NoPuCapsules.Caption");
                noItemsPopup.RewardId = "revive";
            }
            else
            {
                Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectMemberWithIdentifier(chosenCharacterIdentifier);
                teamPanel.ToggleCharacterDisplay(teamCharacterDisplay.LinkedCharacter.Identifier);
            }
        }

        UpdateBattleButton();
    }

    /// <summary>
    /// Ignored while the screen is hidden. A living member below full health gets the heal popup,
    /// or a no-items popup when no life capsules remain. A member at full health gets nothing. A
    /// dead member follows the same revive or no-items rule as portrait presses.
    /// </summary>
    private void OnTeamCharacterHealthBarPressed(int characterIdentifier)
    {
        if (!Shown)
        {
            return;
        }

        GameTeamMember teamMember = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.GetMemberWithIdentifier(characterIdentifier);
        if ((teamMember != null) && (!teamMember.IsDead))
        {
            if ( (!teamMember.IsAtFullHealth) && (Singleton<GameManager>.Instance.PersistentData.lifeCapsules > 0))
            {
                ShowHealDialog(teamMember.CharacterIdentifier);
            }
            else if ( (!teamMember.IsAtFullHealth) && (Singleton<GameManager>.Instance.PersistentData.lifeCapsules <= 0))
            {
                var noItemsPopup = Singleton<PopupManager>.Instance.ShowPopup<NoItemsPopup>();
                noItemsPopup.CaptionText = Localization.GetString("Popup.NoHealthCapsules.Caption");
                noItemsPopup.RewardId = "heal";
            }
        }
        else if ((teamMember != null) && (teamMember.IsDead))
        {
            if (Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules > 0)
            {
                ShowReviveDialog(teamMember.CharacterIdentifier);
            }
            else if (Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules <= 0)
            {
                var noItemsPopup = Singleton<PopupManager>.Instance.ShowPopup<NoItemsPopup>();
                noItemsPopup.CaptionText = Localization.GetString("Popup.NoPuCapsules.Caption");
                noItemsPopup.RewardId = "revive";
            }
        }

        // This runs on every shown press, including presses that opened no popup.
        UpdateBattleButton();
    }
}
