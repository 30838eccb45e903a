using System;
using System.Collections;
using UnityEngine;

namespace PriledexSystem
{
    /// <summary>
    /// Keeps the player's save: as JSON on the device, and in the game service's cloud save while
    /// the player is signed in. A guest plays with the device save only until switching to an
    /// authenticated account.
    /// </summary>
    [Prefab("IdentityManager", true)]
    public class IdentityManager : Singleton<IdentityManager>
    {
        #region Events

        /// <summary>
        /// Raised after a save was written.
        /// </summary>
        public event Action OnGameSaveSuccess = delegate { };

        /// <summary>
        /// Raised with the reason when a save could not be written.
        /// </summary>
        public event Action<string> OnGameSaveFail = delegate { };

        /// <summary>
        /// Raised when the switch to an authenticated account ends. It carries the cloud save when
        /// that one is worth more than the device's and must replace the data in use, else null.
        /// </summary>
        public event Action<object> OnSwitchComplete = delegate { };

        /// <summary>
        /// Raised with the reason when the switch to an authenticated account fails.
        /// </summary>
        public event Action<string> OnSwitchFail = delegate { };

        #endregion

        #region Fields

        /// <summary>
        /// Gives the worth of a save, to choose between the device and the cloud save when
        /// switching. Without it the device save is kept.
        /// </summary>
        public Func<object, float> calculateGameValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether the player is not signed in to the game service.
        /// </summary>
        public bool IsGuest
        {
            get { return !UM_GameServiceManager.Instance.IsConnected; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the data under its type's name, on the device and, when signed in, in the cloud.
        /// </summary>
        public void Save<T>(T data)
        {
            try
            {
                string key = typeof(T).Name;
                string json = JsonUtility.ToJson(data);

                PlayerPrefs.SetString(key, json);
                PlayerPrefs.Save();

                if (UM_GameServiceManager.Instance.IsConnected)
                {
                    UM_GameServiceManager.Instance.SaveCloudData(key, json);
                }
            }
            catch (Exception exception)
            {
                OnGameSaveFail(exception.Message);
                return;
            }

            OnGameSaveSuccess();
        }

        /// <summary>
        /// Loads the data saved under its type's name: the cloud save when signed in and present,
        /// else the device save, else the default (null for a class).
        /// </summary>
        public T Load<T>()
        {
            string key = typeof(T).Name;
            string json = UM_GameServiceManager.Instance.IsConnected ? UM_GameServiceManager.Instance.LoadCloudData(key) : null;

            if (string.IsNullOrEmpty(json))
            {
                json = PlayerPrefs.GetString(key, string.Empty);
            }

            return string.IsNullOrEmpty(json) ? default(T) : JsonUtility.FromJson<T>(json);
        }

        /// <summary>
        /// Signs the player in and settles which save of the given type to keep; the outcome
        /// arrives through <see cref="OnSwitchComplete"/> or <see cref="OnSwitchFail"/>.
        /// </summary>
        public void SwitchToAuthenticated(Type dataType)
        {
            StartCoroutine(Switch(dataType));
        }

        private IEnumerator Switch(Type dataType)
        {
            // Waits a frame so the caller can set calculateGameValue and show its waiting popup.
            yield return null;

            UM_GameServiceManager.Instance.Connect();

            if (!UM_GameServiceManager.Instance.IsConnected)
            {
                OnSwitchFail("Could not sign in to the game service.");
                yield break;
            }

            string key = dataType.Name;
            string cloudJson = UM_GameServiceManager.Instance.LoadCloudData(key);
            string localJson = PlayerPrefs.GetString(key, string.Empty);
            object cloudData;
            object localData;

            try
            {
                cloudData = string.IsNullOrEmpty(cloudJson) ? null : JsonUtility.FromJson(cloudJson, dataType);
                localData = string.IsNullOrEmpty(localJson) ? null : JsonUtility.FromJson(localJson, dataType);
            }
            catch (Exception exception)
            {
                // The player stays a guest, so the next save does not overwrite the account's.
                UM_GameServiceManager.Instance.Disconnect();
                OnSwitchFail(exception.Message);
                yield break;
            }

            if (cloudData != null && (localData == null || Worth(cloudData) > Worth(localData)))
            {
                // The account's progress wins: it becomes the device save too.
                PlayerPrefs.SetString(key, cloudJson);
                PlayerPrefs.Save();
                OnSwitchComplete(cloudData);
            }
            else
            {
                // The device's progress wins: it goes up to the account.
                if (!string.IsNullOrEmpty(localJson))
                {
                    UM_GameServiceManager.Instance.SaveCloudData(key, localJson);
                }

                OnSwitchComplete(null);
            }
        }

        private float Worth(object data)
        {
            return calculateGameValue != null ? calculateGameValue(data) : 0f;
        }

        #endregion
    }
}
