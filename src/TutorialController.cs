using UnityEngine;
using Five;

namespace Water
{
    /// <summary>
    /// A tutorial shown while its GameObject is active. Skip hides it and, when prefsKey is set,
    /// stores it as seen so that it is not shown again.
    /// </summary>
    public class TutorialController : MonoBehaviour
    {
        public string prefsKey;

        private bool skipped;

        public bool IsRunning
        {
            get { return gameObject.activeInHierarchy && !skipped; }
        }

        public void Skip()
        {
            skipped = true;
            gameObject.SetActive(false);

            if (!string.IsNullOrEmpty(prefsKey))
            {
                SecurePrefs.SetBool(prefsKey, true);
            }
        }
    }
}
