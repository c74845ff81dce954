/*
 * Defines a Unity ScriptableObject asset for one song: its name, numeric id, audio clip and a list
 * of timed pitch changes.
 */
using UnityEngine;

namespace Data
{
//  -------------------------------------------------------------------------
    public class SongData : ScriptableObject
    {
    #region Public Fields

        [Tooltip("Name of song")]
        public string songName;
        [Tooltip("Song identification number")]
        public int songId;
        [Tooltip("Song .wav")]
        public AudioClip song;
        [System.Serializable]
        public struct Tag
        {
            [Tooltip("Amount of time into song that pitch changse, in seconds")]
            public int seconds;
            [Tooltip("Number of key changes from the lowest key")]
            public int pitchChange;
        }
        /// <summary>
        /// Each tag pairs a whole number of seconds with a key count; nothing here sorts the array
        /// or bounds either value.
        /// </summary>
        public Tag[] tags;

        #endregion Public Fields

//  -------------------------------------------------------------------------
    }

}
