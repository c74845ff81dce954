/*
 * Starts the MATBinding tracking SDK once, through the singleton's Init, choosing the package name
 * and the debug and duplicate settings from the environment field. It measures a session at start
 * and again each time the application returns from pause.
 */
using HfxCore;
using MATSDK;
using UnityEngine;

namespace Assets.Scripts
{
    public class MATExtService : BehaviourSingleton<MATExtService>
    {
        public enum EEnvironment { Production, Development };

        public EEnvironment environment = EEnvironment.Development;
        public string mATAdvertiserId = string.Empty;
        public string mATConversionKey = string.Empty;
        public string mATPackageNameDev = string.Empty;
        public string mATPackageNameProd = string.Empty;

        /// <summary>
        /// Any environment other than Development uses the production package name. The binding
        /// gets its keys first, then its configuration, package name and automatic in-app purchase
        /// measurement, and only then measures the first session.
        /// </summary>
        protected override void Init()
        {
            string packageName = mATPackageNameProd;

            if (environment == EEnvironment.Development)
            {
                packageName = mATPackageNameDev;
            }

            MATBinding.Init(mATAdvertiserId, mATConversionKey);
            SetConfig();
            MATBinding.SetPackageName(packageName);
            MATBinding.AutomateIapEventMeasurement(true);
            MATBinding.MeasureSession();
        }

        private void SetConfig()
        {
            if (environment == EEnvironment.Production)
            {
                MATBinding.SetDebugMode(false);
                MATBinding.SetAllowDuplicates(false);
            }
            else
            {
                MATBinding.SetDebugMode(true);
                MATBinding.SetAllowDuplicates(true);
            }

            MATBinding.SetDelegate(true);
        }

        /// <summary>
        /// pauseStatus is false when the app comes back to the foreground, so each resume is
        /// counted as a new session.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                MATBinding.MeasureSession();
            }
        }
    }
}
