/*
 * Drives the startup loading scene. Awake loads native libraries, and StartLoading initializes the
 * online services. Their callback either shows a new-version popup or loads the main scene
 * asynchronously while a slider shows progress. The enabled instance is published through the
 * static current property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UI.Views;
using Assets.Scripts.Online.Controllers;
using Assets.Scripts;
using HfxCore;
using UnityEngine.EventSystems;

public class LoadingScreen : MonoBehaviour
{
    public static LoadingScreen current { get; private set; }

    public string levelToLoad = "Main";
    public ThreadPriority loadingPriority = ThreadPriority.Normal;
    public UnityEngine.UI.Slider progressSlider;
    public UI.Views.NewVersionPopupView versionPopup;
    public GameObject popupRoot;
    IOnlineController onlineServices;

    void Awake()
    {
        // Loads three native libraries through java.lang.Runtime.loadLibrary in Awake, before
        // Start or any loading call.
        AndroidJavaClass jc = new AndroidJavaClass("java.lang.Runtime");
        AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getRuntime");
        jo.Call("loadLibrary", "simpleEAL");
        jo.Call("loadLibrary", "ubiservices");
        jo.Call("loadLibrary", "mobilesdk");
    }

    // Use this for initialization
    void Start()
    {
        progressSlider.value = 0.0f;
        Application.backgroundLoadingPriority = loadingPriority;
    }

    void OnEnable()
    {
        current = this;
    }

    void OnDisable()
    {
        if (current == this)
        {
            current = null;
        }
    }

    public void StartLoading()
    {
        onlineServices = BehaviourSingleton<OnlineServiceFacade>.instance;

        onlineServices.Init(OnOnlineServiceInited);
    }

    void OnOnlineServiceInited()
    {
        // The key's value decides the path: 1 or 2 shows popup variant 0 or 1 and stops there,
        // while null, unparsable text or any other number goes on to loading.
        var versionValue = onlineServices.GetHoustonKey("newversionavailable");

        bool bNeedLoading = true;
        int type = 0;
        if (null != versionValue)
        {
            if (int.TryParse(versionValue, out type))
            {
                if (type == 1 || type == 2)
                    bNeedLoading = false;
            }
        }

        if (bNeedLoading)
        {
            // The current EventSystem's game object is destroyed before the next scene starts
            // loading.
            GameObject.Destroy (EventSystem.current.gameObject);
            StartCoroutine(LoadingProcedure ());
            return;
        }
        else
        {
            // Example: the value "2" gives ShowPopup(1).
            versionPopup.ShowPopup(type - 1);
        }
    }

    public IEnumerator LoadingProcedure()
    {
        // Waits one frame before the scene load starts.
        yield return null;
        var op = SceneManager.LoadSceneAsync(levelToLoad, LoadSceneMode.Single);
        //do some progress reporting
        while (!op.isDone)
        {
            progressSlider.value = op.progress;
            yield return null;
        }
        // The loop exits before showing the final progress, so the slider is filled here.
        progressSlider.value = 1;
    }

    public void RemoveLoadingScreen()
    {
        GameObject.Destroy(gameObject);
    }

    void OnDestroy()
    {

    }
}
