/*
 * Runs the game screen's menus and death flow: the pause-and-quit dialog on Escape, the settings
 * panel, credits, restart and the rewarded-ad revive. Flags record which overlay is open so the
 * quit dialog can hide it and later restore it. On each death it adds to a saved death counter
 * toward an interstitial ad and offers one revive ad per scene load.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UIManager : MonoBehaviour
{
    public Transform player;
    public GameObject playerModel;
    public GameObject canvas;
    public GameObject backGrundUI;
    public GameObject backGrundUI_Ads;

    public GameObject SettingUI;
    public GameObject SettingButton;

    public GameObject quit;
    public GameObject credit;
    bool quitBackGrund;

    public int maxPlayerDeathCount;
    /// <summary>
    /// Counts revive offers in this scene. It only rises from 0 to 1, so later deaths lead to the
    /// plain restart screen.
    /// </summary>
    private int showAdsCount;

    public ScoreManager scoreManager;
    public MoveManager moveManager;

    bool SettingBackGrund;
    bool reStartBackGrund; 
    bool reStartBackGrund_Ads;

    /// <summary>
    /// Weighted death tally saved in PlayerPrefs across sessions. Reaching maxPlayerDeathCount
    /// triggers an interstitial and resets it.
    /// </summary>
    int playerDeathCount;

    void Start()
    {
        Application.targetFrameRate = 60;
        SettingButton.SetActive(true);
        // timeScale is global and survives scene loads, so it is reset to normal speed here.
        Time.timeScale = 1;
        scoreManager.bestScore = PlayerPrefs.GetInt("bestScore", 0);
        playerDeathCount = PlayerPrefs.GetInt("playerDeathCount", 0);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !quitBackGrund)
        {
            if (SettingBackGrund)
                SettingUI.SetActive(false);
            if (reStartBackGrund)
                backGrundUI.SetActive(false);
            if (reStartBackGrund_Ads)
                backGrundUI_Ads.SetActive(false);

            // A zero timeScale makes Time.deltaTime zero, which halts MoveManager's movement while
            // the dialog is up.
            Time.timeScale = 0;
            quit.SetActive(true);
            SettingButton.SetActive(false);
            quitBackGrund = true;
        }
        else if (Input.GetKeyDown(KeyCode.Escape) && quitBackGrund)
        {
            quit.SetActive(false);
            // If settings were open, the game stays paused and the panel returns; otherwise time
            // resumes.
            if (SettingBackGrund)
            {
                SettingUI.SetActive(true);
                SettingButton.SetActive(false);
            }
            else
            {
                Time.timeScale = 1;
                SettingButton.SetActive(true);
            }
            if (reStartBackGrund)
            {
                backGrundUI.SetActive(true);
                SettingButton.SetActive(false);
            }
            if (reStartBackGrund_Ads)
            {
                backGrundUI_Ads.SetActive(true);
                SettingButton.SetActive(false);
            }
            quitBackGrund = false;
        }

    }
    public void Quit()
    {
        // Skipped when no ScoreManager is assigned, since saving reads its score fields.
        if (scoreManager != null)
        {
            SaveBestScore();
        }
        Application.Quit();
    }
    public void NoQuit()
    {
        quit.SetActive(false);
        if (SettingBackGrund)
        {
            SettingUI.SetActive(true);
            SettingButton.SetActive(false);
        }
        else
        {
            Time.timeScale = 1;
            SettingButton.SetActive(true);
        }
        if (reStartBackGrund)
        {
            backGrundUI.SetActive(true);
            SettingButton.SetActive(false);
        }
        if (reStartBackGrund_Ads)
        {
            backGrundUI_Ads.SetActive(true);
            SettingButton.SetActive(false);
        }
        quitBackGrund = false;
    }
    public void ShowRewardedAds()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }
    public void ShowVideoAds()
    {
        if (Advertisement.IsReady("video"))
        {
            // The interstitial revives no one, so its result is not handled.
            Advertisement.Show("video", new ShowOptions());
        }
    }
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (playerDeathCount < maxPlayerDeathCount)
                {
                    backGrundUI_Ads.SetActive(false);
                    SettingButton.SetActive(true);
                    // For example, a player at z 500 moves back to z 460 with the model re-enabled
                    // and movement resumed, so the run continues from behind the fatal spot.
                    player.position = new Vector3(0, 0, player.position.z - 40);
                    playerModel.SetActive(true);
                    reStartBackGrund_Ads = false;
                    moveManager.stop = false;
                }
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
    public void PlayerDie()
    {
        moveManager.stop = true;
        // The tally grows only while below the limit, and by score band: under 230 adds 1, 230–399
        // adds 2, and 400 or above adds 3. With a limit of 5 and a tally of 3, a death at score
        // 250 makes it 5.
        if (playerDeathCount < maxPlayerDeathCount)
        {
            if (scoreManager.score < 230)
            {
                playerDeathCount++;
            }
            else if (scoreManager.score >= 230 && scoreManager.score < 400)
            {
                playerDeathCount += 2;
            }
            else
            {
                playerDeathCount += 3;
            }
            PlayerPrefs.SetInt("playerDeathCount", playerDeathCount);
        }
        // At the limit the tally resets to 0, and an interstitial plays when any network is
        // reachable; offline, none is shown.
        if (playerDeathCount >= maxPlayerDeathCount)
        {
            playerDeathCount = 0;

            if(Application.internetReachability == NetworkReachability.NotReachable)
            {

            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                ShowVideoAds();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ShowVideoAds();
            }

            PlayerPrefs.SetInt("playerDeathCount", playerDeathCount);
        }
        // While no revive has been offered in this scene, an online death offers the ad panel and
        // an offline one shows restart. Once a revive is offered, showAdsCount is 1 and deaths
        // show restart.
        if(showAdsCount == 0)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowRestartUI();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                ShowAdsUI();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ShowAdsUI();
            }
        }
        else if(showAdsCount == 1)
        {
            ShowRestartUI();
        }
    }
    private void ShowRestartUI()
    {
        reStartBackGrund = true;
        SettingButton.SetActive(false);
        backGrundUI.SetActive(true);
    }
    private void ShowAdsUI()
    {
        SettingButton.SetActive(false);
        backGrundUI_Ads.SetActive(true);
        reStartBackGrund_Ads = true;
        showAdsCount++;
    }
    public void HideCredit()
    {
        credit.SetActive(false);
    }
    public void ShowCredit()
    {
        credit.SetActive(true);
    }
    public void ReStart()
    {
        // The best score is saved before the scene at build index 1 reloads, because the reload
        // recreates ScoreManager.
        SaveBestScore();
        reStartBackGrund_Ads = false;
        reStartBackGrund = false;
        Application.LoadLevel(1);
    }
    
    public void Setting()
    {
        SettingUI.SetActive(true);
        SettingButton.SetActive(false);
        SettingBackGrund = true;
        // Settings pause through the stop flag rather than timeScale, so only MoveManager's motion
        // and steering freeze.
        moveManager.stop = true;
    }
    public void QuitSetting()
    {
        SettingBackGrund = false;
        SettingUI.SetActive(false);
        SettingButton.SetActive(true);
        moveManager.stop = false;
        // When the quit dialog was opened and dismissed over settings, time stays at 0 until this
        // resets it.
        Time.timeScale = 1;
    }
    void SaveBestScore()
    {
        // A stored best of 0 counts as none, so any score is written; otherwise only a higher
        // score replaces it.
        if(scoreManager.bestScore == 0)
        {
            PlayerPrefs.SetInt("bestScore", scoreManager.score);
        }
        else if(scoreManager.bestScore < scoreManager.score)
        {
            PlayerPrefs.SetInt("bestScore", scoreManager.score);
        }
    }
}
