// Stand-in for the TUNE MobileAppTracking (MAT) attribution SDK's MATBinding: records its calls.
using System.Collections.Generic;
using System.Globalization;

namespace MATSDK
{
    /// <summary>
    /// The attribution SDK's calls; each is recorded as "Name(arg, …)" in <see cref="calls"/>.
    /// </summary>
    public static class MATBinding
    {
        /// <summary>Every call made, in order.</summary>
        public static readonly List<string> calls = new List<string>();

        public static void Init(string advertiserId, string conversionKey) { Record("Init", advertiserId, conversionKey); }

        public static void SetPackageName(string packageName) { Record("SetPackageName", packageName); }

        public static void AutomateIapEventMeasurement(bool automate) { Record("AutomateIapEventMeasurement", automate); }

        public static void MeasureSession() { Record("MeasureSession"); }

        public static void SetDebugMode(bool debug) { Record("SetDebugMode", debug); }

        public static void SetAllowDuplicates(bool allow) { Record("SetAllowDuplicates", allow); }

        public static void SetDelegate(bool enable) { Record("SetDelegate", enable); }

        public static void MeasureIAP(string eventName, string currency, float revenue, int quantity) { Record("MeasureIAP", eventName, currency, revenue, quantity); }

        /// <summary>
        /// Each call here only appends its name and arguments, formatted with the invariant
        /// culture, to calls; unlike the real SDK, nothing is passed to native tracking code.
        /// </summary>
        static void Record(string name, params object[] args)
        {
            string[] texts = new string[args.Length];
            for (int i = 0; i < args.Length; ++i)
            {
                texts[i] = System.Convert.ToString(args[i], CultureInfo.InvariantCulture);
            }
            calls.Add(name + "(" + string.Join(", ", texts) + ")");
        }
    }
}
