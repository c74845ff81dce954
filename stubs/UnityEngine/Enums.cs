// Stand-in for the Unity engine: the enums the scripts use (values as Unity numbers them).
using System;

namespace UnityEngine
{
    /// <summary>Object persistence flags.</summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontSave = 52
    }

    /// <summary>Load state of an audio clip's data.</summary>
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2 }

    /// <summary>Text wrapping mode.</summary>
    public enum HorizontalWrapMode { Wrap = 0 }

    /// <summary>Keyboard keys.</summary>
    public enum KeyCode { Return = 13, Escape = 27 }

    /// <summary>Network state.</summary>
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    /// <summary>The platform the game runs on.</summary>
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    /// <summary>The device's language.</summary>
    public enum SystemLanguage { English = 10 }

    /// <summary>Background loading thread priority.</summary>
    public enum ThreadPriority { BelowNormal = 1, Normal = 2 }

    /// <summary>Phase of a touch.</summary>
    public enum TouchPhase { Began = 0, Ended = 3, Canceled = 4 }

    /// <summary>Kind of device.</summary>
    public enum DeviceType { Desktop = 3 }
}
