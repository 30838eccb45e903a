// Builds the economy popups whose prefab holds more than blank placeholders: the capsule item popup (hero tile with
// stars, item and gem groups), the daily reward popup (three capsules, the video button hidden at first), the rate-me
// popup (five stars), the training-skip, character-unlock and internet-check popups (their buttons wired to their handlers).
using System;
using System.Reflection;
using Player.Scenes.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Prefabs.PopupManagerPrefab;

namespace Player.Prefabs
{
    /// <summary>
    /// Popup prefabs are registered under paths from PopupManagerPrefab.Path. Each builder starts
    /// from Root, which hands back the popup component. It then creates child objects and stores
    /// them in the popup's serialized fields by name through B.Set, and finishes through Done.
    /// Buttons that call a popup method are made with Tap, while others come from Ui.Button.
    /// </summary>
    public static class EconomyPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(RewardCapsuleItemPopup)), RewardCapsuleItem);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(DailyRewardPopup)), DailyReward);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(RateMePopup)), RateMe);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(TrainingSkipPopup)), TrainingSkip);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(CharacterUnlockPopup)), CharacterUnlock);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(InternetCheckPopup)), InternetCheck);
        }

        private static GameObject RewardCapsuleItem()
        {
            GameObject root = Root<RewardCapsuleItemPopup>(out RewardCapsuleItemPopup popup, "Popup.RewardCapsule.Title");
            // The reward icon and amount sit under Item and the gem amount under Gem. Both group
            // objects are also stored, so anything done to a group applies to its children.
            GameObject item = B.Object("Item", root), gem = B.Object("Gem", root);
            B.Set(popup,
                ("energyIcon", Icon("Energy")), ("healIcon", Icon("Heal")), ("plutoniumIcon", Icon("Plutonium")),
                ("characterButton", MainMenuWidgets.CharacterButton("Hero", root)),
                ("rewardItemGroup", item),
                ("gemGroup", gem),
                ("generalRewardIcon", B.Child<Image>(item, "Icon")),
                ("generalRewardAmount", B.Child<TextMeshProUGUI>(item, "Amount")),
                ("gemRewardAmount", B.Child<TextMeshProUGUI>(gem, "Gems")),
                ("acceptButton", Ui.Button(root, "Accept", null, "UI.Button.OK")));
            return Done(root);
        }

        private static GameObject DailyReward()
        {
            GameObject root = Root<DailyRewardPopup>(out DailyRewardPopup popup, "Popup.DailyReward.Title");
            GameObject capsules = B.Object("Capsules", root);
            // Each capsule passes its index as the int argument while its name counts from 1, so
            // Capsule1 calls CapsuleButtonAction(0) and Capsule3 calls it with 2.
            for (int i = 0; i < 3; i++)
                Tap(capsules, "Capsule" + (i + 1), popup, nameof(DailyRewardPopup.CapsuleButtonAction), "Popup.DailyReward.Open", i);
            GameObject video = Tap(root, "Video", popup, nameof(DailyRewardPopup.VideoButtonAction), "Popup.DailyReward.Video").gameObject;
            // Deactivated right away, so the Video button is not found by a press until something
            // activates it.
            video.SetActive(false);
            // The CanvasGroup on Capsules becomes the popup's capsule group. When it is
            // non-interactable or blocks no raycasts, a press on any of the three capsules is
            // refused.
            B.Set(popup,
                ("rewardCapsuleGroup", B.Add<CanvasGroup>(capsules)),
                ("videoButton", video),
                ("closeButton", Ui.Button(root, "Close", null, "UI.Button.Back")));
            return Done(root);
        }

        private static GameObject RateMe()
        {
            GameObject root = Root<RateMePopup>(out RateMePopup popup, "Popup.RateMe.Title");
            GameObject stars = B.Object("Stars", root);
            // The two star sprites are created once and shared: every star image starts with the
            // enabled sprite, and the same two instances go into the popup's fields.
            Sprite enabled = Icon("StarOn"), disabled = Icon("StarOff");
            // Stars count from 1 and pass that number, so Star3 calls SetActiveStarCount(3).
            // m_Sprite is reached through B.Set's private-field lookup.
            for (int i = 1; i <= 5; i++)
                B.Add<Image>(Tap(stars, "Star" + i, popup, nameof(RateMePopup.SetActiveStarCount), argument: i).gameObject, ("m_Sprite", enabled));
            B.Set(popup,
                ("starHolder", stars.transform),
                ("enabledStarGraphic", enabled),
                ("disabledStarGraphic", disabled),
                ("androidGameURI", "market://details?id=game"),
                ("iosGameURI", "itms-apps://itunes.apple.com/app/game"),
                ("acceptButton", Ui.Button(root, "Accept", null, "Popup.RateMe.Accept")),
                ("closeButton", Ui.Button(root, "Close", null, "Popup.RateMe.Later")));
            return Done(root);
        }

        private static GameObject TrainingSkip()
        {
            GameObject root = Root<TrainingSkipPopup>(out TrainingSkipPopup popup, "Popup.TrainingSkip.Title");
            // SkipPartial is only wired to its handler, while SkipFull is also kept in the popup's
            // field.
            Tap(root, "SkipPartial", popup, nameof(TrainingSkipPopup.SkipPartialButtonAction), "Popup.TrainingSkip.Video");
            B.Set(popup,
                ("skipFullButton", Tap(root, "SkipFull", popup, nameof(TrainingSkipPopup.SkipFullRequestAction), "Popup.TrainingSkip.Gems")),
                ("closeButton", Ui.Button(root, "Close", null, "UI.Button.Back")));
            return Done(root);
        }

        private static GameObject CharacterUnlock()
        {
            GameObject root = Root<CharacterUnlockPopup>(out CharacterUnlockPopup popup, "Popup.CharacterUnlock.Title");
            B.Set(popup,
                ("inGameBuyButton", Tap(root, "GemBuy", popup, nameof(CharacterUnlockPopup.InGameBuyAction), "Popup.CharacterUnlock.Gems")),
                ("realBuyButton", Tap(root, "RealBuy", popup, nameof(CharacterUnlockPopup.RealBuyAction), "Popup.CharacterUnlock.Real")),
                ("closeButton", Ui.Button(root, "Close", null, "UI.Button.Back")));
            return Done(root);
        }

        private static GameObject InternetCheck()
        {
            GameObject root = Root<InternetCheckPopup>(out InternetCheckPopup popup, "Popup.InternetCheck.Title");
            // Only a Retry button is built, and no popup field is set here.
            Tap(root, "Retry", popup, nameof(InternetCheckPopup.RetryButtonAction), "Popup.InternetCheck.Retry");
            return Done(root);
        }

        private static Sprite Icon(string name)
        {
            // Each call creates a fresh 1×1 texture and a sprite covering it, with the pivot at
            // the bottom-left corner. Icons differ only by name.
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            sprite.name = name;
            return sprite;
        }
    }

    /// <summary>
    /// A Button's onClick call as a prefab stores it (target, method, int argument): kept by Instantiate with the
    /// target pointing into the copy, and added to the Button's listeners when the copy wakes. On a Toggle it is the
    /// onValueChanged call, given the new value (a method taking a bool).
    /// </summary>
    public class PrefabButtonCall : MonoBehaviour
    {
        [SerializeField] private Component target;
        /// <summary>
        /// The method is looked up by name on target's runtime type when Awake runs, so both fields
        /// must be set before the object first becomes active.
        /// </summary>
        [SerializeField] private string method;
        /// <summary>
        /// Chooses between the parameterless method and the one taking an int. The argument value
        /// is ignored when this is false.
        /// </summary>
        [SerializeField] private bool hasArgument;
        [SerializeField] private int argument;

        private void Awake()
        {
            // A Toggle takes precedence: on an object with both a Toggle and a Button, only the
            // Toggle is wired, and the int argument is not used.
            if (GetComponent<Toggle>() is Toggle toggle)
            {
                MethodInfo onChange = target.GetType().GetMethod(method, new[] { typeof(bool) });
                toggle.onValueChanged.AddListener(on => onChange.Invoke(target, new object[] { on }));
                return;
            }
            // Only a public instance method whose parameter list exactly matches the choice is
            // accepted. For example, hasArgument true with argument 2 calls method(2).
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null,
                hasArgument ? new[] { typeof(int) } : Type.EmptyTypes, null);
            // The method is resolved once and captured. The listener exists only after Awake,
            // which runs when the copy first becomes active.
            GetComponent<Button>().onClick.AddListener(() => info.Invoke(target, hasArgument ? new object[] { argument } : null));
        }
    }
}
