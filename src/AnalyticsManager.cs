/*
 * Sends Unity Analytics custom events for level milestones, tutorial steps and menu clicks. The
 * three level events share one dictionary: each overwrites the mode, level and ads keys before
 * sending, and the dictionary is never cleared. They also read gc, which Start caches, so they
 * depend on Start having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    private GameController gc;
    private SummaryManager sm;

    public string level;
    public string mode;
    public int stars;
    public bool ads;
    public int totalScore;

    /// <summary>
    /// Reused by every level event, so each send carries the latest mode, level and ads values.
    /// </summary>
    private Dictionary<string, object> dict = new Dictionary<string, object>();
    
    // Use this for initialization
    void Start ()
    {
        // Level events dereference gc, so calling them before Start assigns it throws a
        // NullReferenceException.
        gc = GameController.instance;
        sm = SummaryManager.instance;
	}

    public void OnLevelComplete()
    {
        // Mode and Level are static on GameController and are sent as strings, while ads is sent
        // as the raw bool.
        dict["mode"] = GameController.Mode.ToString();
        dict["level"] = GameController.Level.ToString();
        dict["ads"] = gc.adsEnabled;        

        Analytics.CustomEvent("LevelCompleted", dict);
    }

    public void OnLevelProgression()
    {
        dict["mode"] = GameController.Mode.ToString();
        dict["level"] = GameController.Level.ToString();
        dict["ads"] = gc.adsEnabled;
        Analytics.CustomEvent("LevelProgression", dict);
        Debug.Log("Level: " + GameController.Level.ToString());
    }

    public void OnLevelRetry()
    {
        dict["mode"] = GameController.Mode.ToString();
        dict["level"] = GameController.Level.ToString();
        dict["ads"] = gc.adsEnabled;

        Analytics.CustomEvent("LevelRetry", dict);
    }

    /// <summary>
    /// This event and every one after it send only a name, with no parameters.
    /// </summary>
    public void OnTutorialComplete()
    {
        Analytics.CustomEvent("TutorialCompleted");
    }

    public void OnTutorialRestarted()
    {
        Analytics.CustomEvent("TutorialRestarted");
    }

    public void OnPackUnlocked()
    {
        Analytics.CustomEvent("PackUnlocked");
    }

    public void OnGameDataReset()
    {
        Analytics.CustomEvent("GameDataReset");
    }

    public void OnStoreClicked()
    {
        Analytics.CustomEvent("StoreClicked");
    }

    public void OnBuyNowClicked()
    {
        Analytics.CustomEvent("BuyNowClicked");
    }

    public void OnRestoreClicked()
    {
        Analytics.CustomEvent("RestoreClicked");
    }

    public void OnLevelEditorClicked()
    {
        Analytics.CustomEvent("LevelEditorClicked");
    }

    public void OnRatingsClicked()
    {
        Analytics.CustomEvent("RatingsClicked");
    }
}
