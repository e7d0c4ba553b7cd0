/*
 * Start and unlock checks always return false; the performed check only tests for the
 * AppturboPerformed key in PlayerPrefs.
 */
using UnityEngine;

namespace AdvertManagerNS
{
    public static class AdvertManager
    {
        public static bool StartAppturbo()
        {
            return false;
        }

        public static bool _isAppturboUnlock()
        {
            return false;
        }

        public static bool _isAppturboPerformed()
        {
            return PlayerPrefs.HasKey("AppturboPerformed");
        }
    }
}
