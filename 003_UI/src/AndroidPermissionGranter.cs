/*
 * Asks for an Android permission through a Java plugin class and reacts to the answer. Awake
 * stores the component as the static instance, keeps its object across scene loads and gives it
 * one fixed name. If a request view is assigned, Awake opens it, and its OK button closes it and
 * asks for the write-storage permission. GrantPermission looks up the Java class and current
 * activity on first use, then calls the static grantPermission method with the enum's integer
 * value. The answer arrives as a string in permissionRequestCallbackInternal, which passes a bool
 * to the static callback and shows the not-granted view on denial.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AndroidPermissionGranter : MonoBehaviour
{
    /// <summary>
    /// The plugin receives these members as their ordinal ints (0 and 1), so reordering or
    /// inserting members changes what is requested.
    /// </summary>
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE,
        READ_PHONE_STATE
    }

    const string WRITE_EXTERNAL_STORAGE = "WRITE_EXTERNAL_STORAGE";
    const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
    const string PERMISSION_DENIED = "PERMISSION_DENIED";
    const string ANDROID_PERMISSION_GRANTER = "AndroidPermissionGranter";

    /// <summary>
    /// Gets true only when the message equals PERMISSION_GRANTED exactly; any other string gives
    /// false.
    /// </summary>
    public static Action<bool> PermissionRequestCallback;

    public PermissionRequestView initialPermissionView;
    public PermissionNotGrantedView permissionNotGrantedView;


    static AndroidPermissionGranter instance;
    /// <summary>
    /// Per instance, while the Java handles below are static, so each new component repeats the
    /// lookup once.
    /// </summary>
    bool initialized;

    static AndroidJavaClass androidPermissionGranterClass;
    static AndroidJavaObject activity;

    public void GrantPermission(AndroidPermission permission)
    {
        if (!initialized)
            initialize();

        androidPermissionGranterClass.CallStatic("grantPermission", activity, (int)permission);
    }

    public void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        // The object is renamed whatever it was called in the scene, so it always answers to the
        // same name.
        if (name != ANDROID_PERMISSION_GRANTER)
            name = ANDROID_PERMISSION_GRANTER;

        if (null != initialPermissionView)
        {
            initialPermissionView.okButton.onClick.AddListener(() =>
            {
                initialPermissionView.ClosePopup();
                GrantPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE);
            });

            initialPermissionView.OpenPopup();
        }
    }

    void initialize()
    {
        // Creates a host object only when no instance has run Awake yet.
        if(instance == null)
        {
            var hostObject = new GameObject();
            instance = hostObject.AddComponent<AndroidPermissionGranter>();
            hostObject.name = ANDROID_PERMISSION_GRANTER;
        }

        androidPermissionGranterClass = new AndroidJavaClass("com.valdemex.hfx.unityplugins.AndroidPermissionGranter");
        var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        initialized = true;
    }

    // Called by native code when the permission request has been answered
    void permissionRequestCallbackInternal(string message)
    {
        // Convert message retrieved from native code plugin into a proper bool
        bool permissionGranted = message == PERMISSION_GRANTED;

        // Call PermissionRequestCallback delegate, if anyone is subscribed to it
        if (PermissionRequestCallback != null)
            PermissionRequestCallback(permissionGranted);
        
        // Only the exact denied message opens this view; an unknown message reports false to the
        // callback but shows nothing.
        if (message == PERMISSION_DENIED && null != permissionNotGrantedView)
        {
            permissionNotGrantedView.OpenPopup();
        }


    }

    private void QuitApplication()
    {
        Application.Quit();
    }
}
