// Stand-ins for the platform services (not rebuilt): the ad service shows no ad and the platform
// has no exit dialog of its own. Each prints what it was asked.
using System;

namespace Gravity.Platform
{
    public class ServiceProviderManager
    {
        private static readonly ServiceProviderManager instance = new ServiceProviderManager();
        public static ServiceProviderManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Raised by a platform dialog with the player's answer; this platform has none.
        /// </summary>
        public event Action<bool> OnGameExitComplete;

        /// <summary>
        /// Raised when the game must show its own exit dialog.
        /// </summary>
        public event Action OnShowGameExitComplete;

        public void ExitGame()
        {
            Console.WriteLine("[platform] exit asked: no platform dialog, the game shows its own");
            if (OnShowGameExitComplete != null)
            {
                OnShowGameExitComplete();
            }
        }
    }
}

namespace Gravity.Platform.Android
{
    public class WBServiceProvider
    {
        private static readonly WBServiceProvider instance = new WBServiceProvider();
        public static WBServiceProvider Instance
        {
            get { return instance; }
        }

        public void OpenAds(string adSceneId)
        {
            Console.WriteLine("[ads] open " + adSceneId + " (no ad shown)");
        }

        public void CloseAds(string adSceneId)
        {
            Console.WriteLine("[ads] close " + adSceneId);
        }
    }
}
