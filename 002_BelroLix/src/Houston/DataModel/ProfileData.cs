using System;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// The player's profile credentials, cached in profileCred.dat between starts.
    /// </summary>
    public class ProfileData
    {
        // A new profile gets its own device id, which registration sends to the server.
        public string deviceId = Guid.NewGuid().ToString("N");
        public string federatedId;
        public string vallaraAccessToken;
        public string passport;
        public bool isOnline;
    }
}
