/*
 * Creates popup instances from a serialized prefab list under one child canvas and looks up live
 * ones there. Both ShowPopup overloads instantiate a prefab, parent the copy to the canvas and
 * raise OnPopupOpen before returning it. ShowPopupOnce stores a PlayerPrefs flag per identifier.
 * Only the first call for a given identifier tries to show anything; later calls return null,
 * across sessions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[PrefabAttribute("PopupManager", true)]
public class PopupManager : Singleton<PopupManager>
{
    #region Fields

    [SerializeField] private Canvas childCanvas;
    [SerializeField] private List<Popup> popupWindowPrefabs;

    #endregion

    #region Events

    public event Action<Popup> OnPopupOpen = delegate { };

    #endregion

    #region Methods

    public bool HasPopup<T>() where T : Popup
    {
        // GetComponentInChildren searches active objects only by default, so a deactivated popup
        // counts as absent here and in GetPopup.
        return childCanvas.GetComponentInChildren<T>() != null;
    }

    public T GetPopup<T>() where T : Popup
    {
        T popup = childCanvas.GetComponentInChildren<T>();

        if (popup != null)
            return popup;

        return null;
    }

    public Popup ShowPopup(int popupIndex)
    {
        Popup popup = Instantiate(popupWindowPrefabs[popupIndex]);
        // worldPositionStays is false, so the prefab keeps its local layout relative to the canvas
        // instead of its world placement.
        popup.transform.SetParent(childCanvas.transform, false);

        OnPopupOpen(popup);

        return popup;
    }


    public T ShowPopup<T>() where T : Popup
    {
        // Returns the first prefab in list order that carries a T component. Asking for the base
        // Popup type therefore matches whichever prefab comes first.
        for (int i = 0; i < popupWindowPrefabs.Count; i++)
        {
            T popup = popupWindowPrefabs[i].GetComponent<T>();

            if (popup != null)
            {
                Popup _popup = Instantiate(popupWindowPrefabs[i]);
                _popup.transform.SetParent(childCanvas.transform, false);

                OnPopupOpen(_popup);

                return _popup.GetComponent<T>();
            }
        }

        // No prefab carries T, so nothing is instantiated and OnPopupOpen is not raised.
        return null;
    }

    public T ShowPopupOnce<T>(string identifier) where T : Popup
    {
        string key = "PopupManager.OneTimePopups." + identifier;

        if (PlayerPrefs.HasKey(key) == false)
        {
            // The flag is written before showing. If no prefab matches, the identifier is still
            // marked and later calls still return null.
            PlayerPrefs.SetInt(key, 1);

            return this.ShowPopup<T>();
        }

        return null;
    }

    #endregion
}
