/*
 * When this scene starts, checks whether the online service facade asks for a save reset or a
 * cloud save fetch. If so, it clears the SVG atlases, unloads unused assets and waits for the
 * unload to finish. A reset then wipes the saved data and quits, while a cloud fetch flushes the
 * fetched data and quits from its completion callback. When neither flag is set, the component
 * does nothing.
 */
using UnityEngine;

public class ResetToLoadingScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        if (HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.resetSaves || HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.fetchGameSaveDataFromCloud)
        {
            SVGImporter.SVGAtlas.ClearAll();
            AsyncOperation unloadResourcesOp = Resources.UnloadUnusedAssets();

            StartCoroutine(OnResourcesUnloadComplete(unloadResourcesOp));
        }
	}

    System.Collections.IEnumerator OnResourcesUnloadComplete(AsyncOperation op)
    {
        while (!op.isDone)
        {
            yield return null;
        }

        // Both flags are checked in turn after the unload, reset first.
        if (HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.resetSaves)
        {
            HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.NukeSavedData();

            Application.Quit();
        }

        if (HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.fetchGameSaveDataFromCloud)
        {
            HfxCore.BehaviourSingleton<Assets.Scripts.OnlineServiceFacade>.instance.FetchAndFlushGameSaveDataFromCloud(
                () =>
                {
                    OnFetchAndFlushGameSaveDataFromCloudComplete();
                });
        }
    }

    void OnFetchAndFlushGameSaveDataFromCloudComplete()
    {
        Application.Quit();
    }
}
