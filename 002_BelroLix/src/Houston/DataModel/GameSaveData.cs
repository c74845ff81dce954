using System;
using System.Collections.Generic;
using BelroLix.Domain;
using JsonFx.Json;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// A whole game save as the profile server stores it: the private and public saved objects by
    /// key.
    /// </summary>
    public class GameSaveData
    {
        public Dictionary<string, PersistentData> privateSavedObjects = new Dictionary<string, PersistentData>();
        public Dictionary<string, PersistentData> publicSavedObjects = new Dictionary<string, PersistentData>();

        /// <summary>
        /// The save as JSON, the body of an upload.
        /// </summary>
        public override string ToString()
        {
            return JsonWriter.Serialize(this);
        }
    }
}
