using System;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// Server addresses of the REST backend.
    /// </summary>
    public class GameEnvironment
    {
        public string userProfileURL;
        public string dynamicStoreURL;
    }
}
