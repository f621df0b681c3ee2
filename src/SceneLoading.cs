/*
 * Switches between the login, lobby and play scenes behind a full-screen loading overlay. Each
 * static Move method does nothing until the singleton instance exists, sets up static state the
 * next scene uses, then starts the load through OpenPopup. The sceneLoaded handler logs load time
 * and device details to Answers, resets the popup bookkeeping and fades the overlay out.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
	
using UnityPooler;

using DG.Tweening;

using TMPro;


public class SceneLoading : Singleton<SceneLoading> {
    public DefaultScreenFader defaultFader;
    public SquaredScreenFader squaredFader;
    public GameObject goPopup;
    public Image loading;
    public TextMeshProUGUI loadingText;

    private float _startLoadingTime = 0.0f;

    public static void MoveLogin() {
        if (_instance != null) {
            _instance.OpenPopup("1.Login");
        }
    }

    public static void MoveLobby(int screen = (int)SCROLL_TYPE.MAIN) {
        if (_instance != null) {
            PoolableGameObject.ReleaseSceneAll();

            InitBackground.Instance.Init();
            // Stored in a static before the load, since the lobby scene cannot read this object's
            // parameters; it defaults to the MAIN scroll page.
            PageScrollSnap.StartPage = screen;
            _instance.OpenPopup("2.Lobby");
        }
    }

    public static void MovePlay() {
        if (_instance != null) {
            InitBackground.Instance.Init();
			ZenbeVik.SetMode(PLAY_TYPE.PVP, false);
            _instance.OpenPopup("3.Play");
        }
    }
	
    public static void MovePlayPVE(bool bTestMode) {
        if (_instance != null) {
            InitBackground.Instance.Init();
		    ZenbeVik.SetMode(PLAY_TYPE.PVE, bTestMode);
            _instance.OpenPopup("3.Play");
        }
    }

	public static void MovePlayPVPQualify() {
        if (_instance != null) {
            InitBackground.Instance.Init();
	        ZenbeVik.SetMode(PLAY_TYPE.PVP_QUALIFY, false);
            _instance.OpenPopup("3.Play");
        }        
    }

    /// <summary>
    /// Both faders and the overlay start off; the handler added here is removed in OnClose so the
    /// subscription does not outlive the singleton.
    /// </summary>
    protected override void OnInit() {
        goPopup.SetActive(false);
        squaredFader.enabled = false;        
        defaultFader.enabled = false;        
        SceneManager.sceneLoaded += OnSceneWasLoaded;
    }

    protected override void OnClose() {
        SceneManager.sceneLoaded -= OnSceneWasLoaded;
    }

    /// <summary>
    /// The graphics are reset to opaque white because ClosePopup left them faded out after the
    /// previous load.
    /// </summary>
    private void OpenPopup(string sceneName) {
        goPopup.SetActive(true);
        SceneManager.LoadScene(sceneName);

        loading.color = Color.white;
        loadingText.color = Color.white;

        // Real time ignores timeScale, so the elapsed figure in OnSceneWasLoaded is wall-clock
        // load time.
        _startLoadingTime = Time.realtimeSinceStartup;
    }

    private void OpenFader(string sceneName) {
        defaultFader.enabled = true;
        defaultFader.FadeIn(0.2f).LoadLevel(sceneName).FadeOut(0.5f);
    }

    private void CloseFader() {
        squaredFader.enabled = false;
    }

    private void ClosePopup() {
        loadingText.DOFade(0f, 0.5f);
        loading.DOFade(0f, 0.5f).OnComplete(() => {
            goPopup.SetActive(false);
        });
    }
	
	/// <summary>
	/// Runs for every scene load, so a load not started by OpenPopup measures elapsed time from the
	/// last OpenPopup call.
	/// </summary>
	private void OnSceneWasLoaded(Scene scene, LoadSceneMode mode) {
        float elapsed = Time.realtimeSinceStartup - _startLoadingTime;
        float fps = FpsCounter.CurrentFPS;
        Debug.LogFormat("Elapsed {0}s for loading {1}, FPS {2}", elapsed, scene.name, fps);

        string eventName = "scene_loading";
        // The ram_mb entry divides the managed heap byte count by 1048576, so 52428800 bytes is
        // reported as 50.
        Dictionary<string, object> eventNameAttributes = new Dictionary<string, object>() {
            {"SceneLoadTime", elapsed},
            {"TargetScene", scene.name},
            {"os", SystemInfo.operatingSystem},
			{"cpu_speed_mhz", SystemInfo.processorFrequency},
			{"cpu_type", SystemInfo.processorType},
			{"device_model", SystemInfo.deviceModel},
			{"graphic_name", SystemInfo.graphicsDeviceName},
			{"graphic_type", SystemInfo.graphicsDeviceType.ToString()},
			{"graphic_vendor", SystemInfo.graphicsDeviceVendor},
			{"graphic_version", SystemInfo.graphicsDeviceVersion},
			{"graphic_memory", SystemInfo.graphicsMemorySize},
            {"ram_mb", (System.GC.GetTotalMemory(false) / 1048576.0f)}
        };
        Fabric.Answers.Answers.LogCustom(eventName, eventNameAttributes);

        // Popups from the replaced scene no longer exist, so the static open count and list are
        // emptied.
        BasePopup.HASPOPUP = 0;
        BasePopup.OPENPOPUP.Clear();

		// Invoke by name waits 0.2 s of scaled time; ClosePopup then fades both graphics over 0.5
		// s and only hides the overlay when the image fade completes.
		Invoke("ClosePopup", 0.2f);
	}		
}
