using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fentera.Cameras;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class SceneGraphicsStatsProxy : MonoBehaviour
{
    public class Screenshot
    {
        public string Title;
        public string Filename;
        public Vector3 CameraPosition;
        public Quaternion CameraRotation;
    }

    [SerializeField] private PlayerProxy            m_playerProxyPrefab;
    [SerializeField] private PlayerCamera           m_playerCameraPrefab;
    [SerializeField] private float                  m_clearDelay                = 0.1f;
    [SerializeField] private float                  m_preProcessDelay           = 0.1f;
    [SerializeField] private float                  m_postProcessDelay          = 0.1f;
    [SerializeField] private bool                   m_teleportOut               = true;
                     private PlayerProxy            m_playerProxy;
    [SerializeField, HideInInspector] private bool  m_takeScreenshots           = false;

    private static SceneGraphicsStatsProxy      m_instance;
    private static ProcessEventDelegate         m_onBeginProcess;
    private static ProcessEventDelegate         m_onEndProcess;
    private static ProcessDelegate              m_onProcess;
    private static ScreenshotEventDelegate      m_onScreenshots;

    public delegate void ProcessEventDelegate(SceneGraphicsStatsProxy a_proxy);
    public delegate void ProcessDelegate(SceneGraphicsStatsProxy a_proxy, Vector3 a_cameraPosition, Quaternion a_cameraRotation);
    public delegate void ScreenshotEventDelegate(SceneGraphicsStatsProxy a_proxy);

    public static SceneGraphicsStatsProxy       Instance            { get { return m_instance; } }
    public static ProcessEventDelegate          OnBeginProcess      { get { return m_onBeginProcess; } set { m_onBeginProcess = value; } }
    public static ProcessEventDelegate          OnEndProcess        { get { return m_onEndProcess; } set { m_onEndProcess = value; } }
    public static ProcessDelegate               OnProcess           { get { return m_onProcess; } set { m_onProcess = value; } }
    public static ScreenshotEventDelegate       OnScreenshots       { get { return m_onScreenshots; } set { m_onScreenshots = value; } }
    public bool                                 TakeScreenshots     { get { return m_takeScreenshots; } set { m_takeScreenshots = value; } }
    public PlayerCamera                         PlayerCamera        { get { return m_playerCameraPrefab; } }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    public void InstantiatePlayerProxy()
    {
        Transform playerSpawn = Level.Instance.PlayerSpawn;
        m_playerProxy = Object.Instantiate(m_playerProxyPrefab, playerSpawn.position, playerSpawn.rotation) as PlayerProxy;
    }

    public void Process()
    {
        StartCoroutine(DoProcess());
    }

    public void ProcessScreenshots(List<Screenshot> a_screenshots)
    {
        StartCoroutine(DoProcessScreenshots(a_screenshots));
    }

    private IEnumerator DoProcess()
    {
        while (m_onBeginProcess == null)
            yield return null;

        m_onBeginProcess(this);

        Transform playerCameraTransform = PlayerCamera.Instance.transform;
        Vector3[] navPoints = Level.Instance.GetAllNavPoints().ToArray();

        for (int i = 0; i < navPoints.Length; ++i)
        {
            Vector3 currentNavPoint = navPoints[i];

            if (m_teleportOut)
                m_playerProxy.transform.position = new Vector3(9999, 9999, 9999);

            if (m_clearDelay > 0.0f)
                yield return new WaitForSeconds(m_clearDelay);

            m_playerProxy.transform.position = currentNavPoint;

            if (m_preProcessDelay > 0.0f)
                yield return new WaitForSeconds(m_preProcessDelay);

            yield return new WaitForEndOfFrame();

            m_onProcess(this, playerCameraTransform.position, playerCameraTransform.rotation);

            if (m_postProcessDelay > 0.0f)
                yield return new WaitForSeconds(m_postProcessDelay);
        }

        m_onEndProcess(this);
    }

    private IEnumerator DoProcessScreenshots(List<Screenshot> a_screenshots)
    {
        PlayerCamera playerCamera = PlayerCamera.Instance;
        Transform playerCameraTransform = playerCamera.transform;
        playerCamera.enabled = false;

        for (int i = 0; i < a_screenshots.Count; ++i)
        {
            Screenshot screenshot = a_screenshots[i];
            playerCameraTransform.position = screenshot.CameraPosition;
            playerCameraTransform.rotation = screenshot.CameraRotation;

            yield return null;

            yield return new WaitForEndOfFrame();

            ScreenCapture.CaptureScreenshot(screenshot.Filename);

            yield return null;
        }

        m_onScreenshots(this);
    }
}
