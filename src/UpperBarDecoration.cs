/*
 * Draws the top bar: the energy bar with count and recharge countdown, the gem count, and the heal
 * and revive counts. Each property setter stores its value, gems, heals, revives and the maximum
 * through ClampToPositive, and redraws its own text. UpdateUI copies the four current values from
 * the persistent data, and a coroutine started in Awake calls it once a second, so the bar follows
 * saved state without outside calls. The bar is hidden on screen index 0, and settings and shop
 * presses go out as events.
 */
using Extensions.System;
using Extensions.UnityEngine;
using System;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Visual representation of the applications presente on the top of the screen.
/// </summary>
public class UpperBarDecoration : BaseDecoration
{
    #region Fields
    [SerializeField] private RectTransform energyBarFill;
    [SerializeField] private TextMeshProUGUI energyBarText;
    [SerializeField] private TextMeshProUGUI energyBarTime;
    [SerializeField] private TextMeshProUGUI gemDisplayText;
    [SerializeField] private TextMeshProUGUI reviveAmountText;
    [SerializeField] private TextMeshProUGUI healAmountText;
    /// <summary>
    /// Starting maximum; UpdateUI never changes it, only the MaximumEnergy setter does.
    /// </summary>
    private int maximumEnergy = 10;

    private int currentEnergy;
    private int currentGems;
    private int currentRevives;
    private int currentHeals;
    #endregion
    #region Properties
    /// <summary>
    /// Current amount of energy.
    /// </summary>
    public int CurrentEnergy
    {
        get
        {
            return currentEnergy;
        }
        set
        {
            // Stored without clamping; the bar's fill ratio is clamped in CurrentEnergyRatio
            // instead.
            currentEnergy = value;
            UpdateEnergyBar();
        }
    }
    /// <summary>
    /// Current amount of gems.
    /// </summary>
    public int CurrentGems
    {
        get
        {
            return currentGems;
        }
        set
        {
            currentGems = value.ClampToPositive();
            gemDisplayText.text = currentGems.ToString();
        }
    }
    /// <summary>
    /// Current amount of heals.
    /// </summary>
    public int CurrentHeals
    {
        get
        {
            return currentHeals;
        }
        set
        {
            currentHeals = value.ClampToPositive();
            UpdateConsumableItemDisplays();
        }
    }
    /// <summary>
    /// Current amoutn of revives.
    /// </summary>
    public int CurrentRevives
    {
        get
        {
            return currentRevives;
        }
        set
        {
            currentRevives = value.ClampToPositive();
            UpdateConsumableItemDisplays();
        }
    }
    /// <summary>
    /// Ratio of energy to maximum energy.
    /// </summary>
    public float CurrentEnergyRatio
    {
        get
        {
            // With 7 of 10 the ratio is 0.7; a maximum of zero returns 1, so no division by zero
            // happens and the bar shows full.
            return maximumEnergy > 0 ? currentEnergy.DivideAsFloat(maximumEnergy).ClampToUnit() : 1;
        }
    }
    /// <summary>
    /// Maximum amount of energy.
    /// </summary>
    public int MaximumEnergy
    {
        get
        {
            return maximumEnergy;
        }
        set
        {
            maximumEnergy = value.ClampToPositive();
            UpdateEnergyBar();
        }
    }
    #endregion
    #region Events
    public event Action OnSettingsButtonPressed = () => { };
    public event Action OnShopButtonPressed = () => { };
    #endregion

    protected override void Awake()
    {
        base.Awake();
        UpdateEnergyBar();
        UpdateConsumableItemDisplays();
        // Draws the starting values, since the first UpdateUI runs only after one second.
        gemDisplayText.text = currentGems.ToString();
        StartCoroutine(StartUpdatingRegularly());
    }

    public override bool VisibleInScreen(int screenIndex)
    {
        // Index 0 is the only screen where the bar is hidden.
        return screenIndex != 0;
    }
    #region UI direct updates
    private void UpdateEnergyBar()
    {
        energyBarFill.SetAnchorX(0, CurrentEnergyRatio);
        energyBarText.text = string.Format("{0}/{1}", currentEnergy, maximumEnergy);

        // Minutes and zero-padded seconds: 125 seconds gives 2:05, and the text refreshes each
        // second through UpdateUI; at 10 or more energy the time text is empty.
        int remaining = GameManager.Instance.PersistentData.secondsToRechargeEnergy;
        energyBarTime.text = currentEnergy >= 10 ? string.Empty : string.Format("{0}:{1:00}", remaining / 60, remaining % 60);
    }

    private void UpdateConsumableItemDisplays()
    {
        // TextMesh Pro rich text draws the x at 75% size: 3 heals show as a small x followed by 3.
        healAmountText.text = string.Format("<size=75%>x</size>{0}", currentHeals);
        reviveAmountText.text = string.Format("<size=75%>x</size>{0}", currentRevives);
    }
    #endregion
    #region Callbacks for UI events
    public void SettingsButtonAction()
    {
        OnSettingsButtonPressed();
    }

    public void ShopButtonAction()
    {
        OnShopButtonPressed();
    }
    #endregion
    #region Utilities
    public void UpdateUI()
    {
        CurrentEnergy = GameManager.Instance.PersistentData.currentEnergy;
        CurrentGems = GameManager.Instance.PersistentData.gems;
        CurrentHeals = GameManager.Instance.PersistentData.lifeCapsules;
        CurrentRevives = GameManager.Instance.PersistentData.plutoniumCapsules;
    }

    private IEnumerator StartUpdatingRegularly()
    {
        while (true)
        {
            // Waiting first puts the first refresh one second after Awake; the loop ends only when
            // Unity stops the coroutine.
            yield return new WaitForSeconds(1);
            UpdateUI();
        }
    }
    #endregion
}
