/*
 * Drives the login scene from splash screen to the first gameplay scene. OnInit shows the app
 * version and starts RunSplash. RunSplash fades out the logos and immediately starts RunStart, so
 * loading runs behind the splash. RunStart moves the progress bar and waits for InitManager to
 * finish. If the version is accepted, it requests a login, logs device metrics and hands off to
 * MoveTutorial or MoveLobby. Every step updates the loading bar and message through RunProgress,
 * which only ever moves the bar forward.
 */
using DG.Tweening;
using Fabric.Battle.Admin;
using Fabric.Battle.Protocols;
using Fabric.Protocol;
using NPA;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginStage : SceneSingleton<LoginStage>
{
    [Header("Text")]
    public TextMeshProUGUI systemMsg;

    public TextMeshProUGUI version;

    [Header("Progress")]
    public Image progressBar;

    [Header("Splash")]
    public Image imgNSS;

    public Image imgCyletix;

    public Image imgLogoBG;

    public Text copyright;

    protected override void OnInit()
    {
        version.text = string.Format("Ver {0}", Application.version);

        // RunSplash yields at its first wait, so this message is shown straight away and is later
        // replaced by RunStart.
        StartCoroutine(RunSplash());
        systemMsg.text = "Loading information...";
    }

    protected override void OnClose()
    {
    }

    private IEnumerator RunSplash()
    {
        yield return new WaitForSeconds(0.1f);

        // Both logos start fading at 2.5s and are fully transparent at 3s, when the background is
        // cleared at once and all three images are deactivated.
        imgNSS.DOFade(0, 0.5f).SetDelay(2.5f);
        imgCyletix.DOFade(0, 0.5f).SetDelay(2.5f);
        imgLogoBG.DOFade(0, 0).SetDelay(3f).OnComplete(() =>
        {
            imgNSS.gameObject.SetActive(false);
            imgCyletix.gameObject.SetActive(false);
            imgLogoBG.gameObject.SetActive(false);
        });

        // Started without waiting for the fades, so version check and login overlap the splash.
        StartCoroutine(RunStart());
    }

    private IEnumerator MoveTutorial()
    {
        NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>() { { "funnel_step", "scene_load" } });
        RunProgress(1f, 0.5f, "Painting the landscape...");
        yield return new WaitForSeconds(0.5f);

        // The tutorial is PvE stage 1; its stage and AI data are made current before the scene
        // change so the play scene can read them.
        PvEData pvEData = PvEData.GetStage(1);
        PvEData.Current = pvEData;
        AiData.Current = pvEData.aiData;

        SceneLoading.MovePlayPVE(false);
    }

    private IEnumerator MoveLobby()
    {
        NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>() { { "funnel_step", "scene_load" } });
        RunProgress(1f, 0.5f, "Painting the landscape...");
        // Set before the lobby scene loads so the greeting popup there sees a logged-in state.
        GreetingPopup.IsLoggedIn = true;
        yield return new WaitForSeconds(0.5f);

        SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
    }

    private IEnumerator RunStart()
    {
        RunProgress(0.1f, 0.5f, "Check Version...");
        // This call kills the tween just started, so the message becomes the llama text and the
        // bar heads to 0.4 over 4s from wherever it had reached.
        RunProgress(0.4f, 4f, "Searching for Llamas...");
        yield return new WaitForSeconds(0.1f);

        NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>() { { "funnel_step", "init" } });

        // Polls once per frame until initialization completes.
        while (InitManager.Initialized == false)
        {
            yield return new WaitForEndOfFrame();
        }

        if (InitManager.Instance.IsAvailableVersion())
        {
            AccountManager.Instance.RequestLogin((success) =>
            {
                // Login also counts as usable when the request failed but a user id other than 0
                // is already known.
                if (success || AccountManager.CurrentUser.UserId != 0)
                {

                    Debug.LogFormat("Elapsed {0}s for login process", Time.realtimeSinceStartup);

                // The last value is the managed heap size from GC.GetTotalMemory in MiB, for
                // example 52428800 bytes / 1024 / 1024 = 50.
                Debug.LogFormat("Fabric app_loading: {0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}\n{8}\n{9}\n{10}",
                    Time.realtimeSinceStartup,
                    SystemInfo.operatingSystem,
                    SystemInfo.processorFrequency,
                    SystemInfo.processorType,
                    SystemInfo.deviceModel,
                    SystemInfo.graphicsDeviceName,
                    SystemInfo.graphicsDeviceType,
                    SystemInfo.graphicsDeviceVendor,
                    SystemInfo.graphicsDeviceVersion,
                    SystemInfo.graphicsMemorySize,
                    GC.GetTotalMemory(false) / 1024f / 1024f);
                // set app loading time
                Fabric.Answers.Answers.LogCustom("app_loading", new Dictionary<string, object>() {
                        { "AppLoadTime", Time.realtimeSinceStartup },
                        { "os", SystemInfo.operatingSystem },
                        { "cpu_speed_mhz", SystemInfo.processorFrequency },
                        { "cpu_type", SystemInfo.processorType },
                        { "device_model", SystemInfo.deviceModel },
                        { "graphic_name", SystemInfo.graphicsDeviceName },
                        { "graphic_type", SystemInfo.graphicsDeviceType.ToString() },
                        { "graphic_vendor", SystemInfo.graphicsDeviceVendor },
                        { "graphic_version", SystemInfo.graphicsDeviceVersion },
                        { "graphic_memory", SystemInfo.graphicsMemorySize },
                        { "ram_mb", GC.GetTotalMemory(false) / 1024f / 1024f }
                });


                    // A stage number of 0 sends the player to the tutorial; any other value goes
                    // to the main lobby.
                    if (AccountManager.CurrentUser.PvEStageNo == 0)
                    {
                        StartCoroutine(MoveTutorial());
                    }
                    else
                    {
                        StartCoroutine(MoveLobby());
                    }
                }
                else
                {
                    WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CREATE_USER");
                }
            });
        }
    }

    /// <summary>
    /// A target below the current fill returns early and leaves the message unchanged, e.g. a call
    /// with 0.1 while the bar is at 0.4 does nothing. Otherwise any running fill tween is killed so
    /// the new one starts from the current fill.
    /// </summary>
    public void RunProgress(float fillTo, float duration, string msg = "Painting the landscape...")
    {
        if (fillTo < progressBar.fillAmount)
            return;

        if (DOTween.IsTweening(progressBar))
        {
            DOTween.Kill(progressBar);
        }

        systemMsg.text = msg;
        progressBar.DOFillAmount(fillTo, duration);
    }
}
