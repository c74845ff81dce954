/*
 * Offers empty public handlers named after tracker and ad events, each taking one string, plus a
 * static helper that turns Base64 text into a UTF-8 string.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class MATRespDelegate : MonoBehaviour
    {
        /// <summary>
        /// Every handler ignores its argument, so receiving any of these events changes nothing.
        /// </summary>
        public void trackerDidSucceed(string data)
        {
        }

        public void trackerDidFail(string error)
        {
        }

        public void trackerDidEnqueueRequest(string refId)
        {
        }

        public void trackerDidReceiveDeeplink(string url)
        {
        }

        public void trackerDidFailDeeplink(string error)
        {
        }

        public void onAdLoad(string placement)
        {
        }

        public void onAdLoadFailed(string error)
        {
        }

        public void onAdClick(string empty)
        {
        }

        public void onAdShown(string empty)
        {
        }

        public void onAdActionStart(string willLeaveApplication)
        {
        }

        public void onAdActionEnd(string empty)
        {
        }

        public void onAdRequestFired(string request)
        {
        }

        public void onAdClosed(string empty)
        {
        }

        /// <summary>
        /// Decodes the Base64 text to bytes, then reads them as UTF-8. As with System.Convert, null
        /// input throws ArgumentNullException and malformed Base64 throws FormatException.
        /// </summary>
        public static string DecodeFrom64(string encodedString)
        {
            string s = null;
            byte[] data = System.Convert.FromBase64String(encodedString);
            s = System.Text.Encoding.UTF8.GetString(data);
            return s;
        }
    }
}
