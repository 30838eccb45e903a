/*
 * Plays a capsule opening. On Awake it spawns the capsule prefab in world space and starts a
 * coroutine that, after two seconds, walks the items of RewardCapsule one at a time. For each item
 * it shows a RewardCapsuleItemPopup and waits until that popup's object is destroyed before
 * showing the next. After the last item it removes the capsule object and closes itself.
 * RewardCapsule has to be set before those two seconds end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardCapsulePopup : Popup
{
    #region Fields

    [SerializeField] private GameObject capsulePrefab;

    private GameObject capsuleInstance;

    private RewardCapsule rewardCapsule;

    #endregion

    #region Properties

    public RewardCapsule RewardCapsule
    {
        get { return this.rewardCapsule; }
        set { this.rewardCapsule = value; }
    }

    #endregion


    #region Methods

    protected override void Awake()
    {
        base.Awake();

        // The capsule is created at the scene root rather than under the popup, so it is destroyed
        // explicitly at the end.
        this.capsuleInstance = GameObject.Instantiate(this.capsulePrefab);
        this.capsuleInstance.transform.position = new Vector3(0, -0.25f, 0.75f);
        this.capsuleInstance.transform.localScale = Vector3.one * 0.2f;

        StartCoroutine(StartPlayingAnimation());
    }

    private IEnumerator StartPlayingAnimation()
    {
        yield return new WaitForSeconds(2);

        foreach (var rewardCapsuleItem in this.rewardCapsule)
        {
            var popup = Singleton<PopupManager>.Instance.ShowPopup<RewardCapsuleItemPopup>();
            popup.ObtainRewardItem(rewardCapsuleItem);

            // The squad achievement is checked only after a character reward, while
            // achievements[2] is false. The unlocked count is read before this item is granted,
            // because granting waits for accept.
            if (rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter && !Singleton<GameManager>.Instance.PersistentData.achievements[2] && 
                Singleton<GameManager>.Instance.PersistentData.unlockedCharacters.Length == Singleton<GameManager>.Instance.CharacterManager.CharacterCount)
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_complete_the_squad");
                Singleton<GameManager>.Instance.PersistentData.achievements[2] = true;
                PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            }

            // Unity's overloaded null comparison becomes true once the item popup is destroyed,
            // 0.5 seconds after its Close.
            while (popup != null)
            {
                yield return null;
            }
        }

        Destroy(this.capsuleInstance);

        this.Close();
    }

    #endregion
}
