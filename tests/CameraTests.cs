/*
 * Tests of the camera system that build their scenes in code and check camera transforms after
 * running frames through EngineLoop. Each object is made inactive, given components and serialized
 * fields through TestEngine.Set, then activated, so the components start up with those fields
 * already set. The cases cover the level intro's animated shot, framing of camera targets, the
 * fixed-camera task's blend on the card camera, and camera fades that run while the game is
 * paused. Frame counts are checked against clip and blend lengths in seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Fentera.Cameras;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

public class CameraTests
{
    /// <summary>Notes, frame by frame, where the player camera stood while it showed an animated shot.</summary>
    private class ShotLog : MonoBehaviour
    {
        /// <summary>
        /// Filled once per frame, only while an AnimatedCamera is active, so its count measures the
        /// shot's length in frames.
        /// </summary>
        public readonly List<Vector3> Positions = new List<Vector3>();

        private void Update()
        {
            PlayerCamera playerCamera = PlayerCamera.Instance;
            // Frames before a player camera exists, or while a non-animated camera is active, are
            // not logged.
            if (playerCamera != null && playerCamera.ActiveCamera is AnimatedCamera)
            {
                Positions.Add(playerCamera.transform.position);
            }
        }
    }

    /// <summary>
    /// The object stays inactive while Camera and CameraFade are added, so PlayerCamera starts up
    /// on activation with both already present.
    /// </summary>
    internal static PlayerCamera MakePlayerCamera(Vector3 a_position)
    {
        GameObject go = new GameObject("player camera");
        go.SetActive(false);
        go.transform.position = a_position;
        go.AddComponent<Camera>();
        go.AddComponent<CameraFade>();
        PlayerCamera playerCamera = go.AddComponent<PlayerCamera>();
        go.SetActive(true);
        return playerCamera;
    }

    [Fact]
    public void TheLevelIntroCutsToItsShotAtThePlayerSpawnForTheClipThenGivesTheGameplayViewBack()
    {
        using (CombatScene scene = new CombatScene())
        {
            scene.BuildTable();
            scene.PlayerSpawnPosition = new Vector3(10f, 0f, 0f);
            scene.BuildSavedRun(100f);
            ShotLog log = new GameObject("shot log").AddComponent<ShotLog>();
            // Keeps the log through any scene loads that entering the room triggers, so it records
            // every frame of the shot.
            Object.DontDestroyOnLoad(log.gameObject);

            scene.EnterRoom();

            // The intro's one-second clip, seen from the spawn from its first frame: a cut, no blend.
            Assert.InRange(log.Positions.Count, 55, 65);
            // Every logged frame sits at the spawn, the first one included, which shows there was
            // no blend from the earlier view.
            Assert.All(log.Positions, a_position => Assert.Equal(scene.PlayerSpawnPosition, a_position));
            PlayerCamera playerCamera = PlayerCamera.Instance;
            // Once the clip ends, the gameplay view is active at once, with no blend, and the
            // camera stands away from the spawn.
            Assert.False(playerCamera.ActiveCamera is AnimatedCamera);
            Assert.False(playerCamera.IsActiveCameraBlending);
            Assert.Equal(playerCamera.CurrentCameraPosition, playerCamera.transform.position);
            Assert.NotEqual(scene.PlayerSpawnPosition, playerCamera.transform.position);
            CombatScene.AssertNoErrors();
        }
    }

    [Fact]
    public void FramesTheCameraTargetsFromTheLevelsDefaultCameraPrimaryOnesFirst()
    {
        TestEngine.Fresh();
        GameObject cameraPrefab = EngineLoop.CreatePrefab("CombatCamera");
        cameraPrefab.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        cameraPrefab.AddComponent<Camera>();
        CameraDefinition definition = cameraPrefab.AddComponent<CameraDefinition>();
        // The least and greatest distance the framing may use, as the test's own comments read it.
        TestEngine.Set(definition, "m_distance", new Vector2(4f, 10f));

        GameObject levelObject = new GameObject("level");
        levelObject.SetActive(false);
        Level level = levelObject.AddComponent<Level>();
        TestEngine.Set(level, "m_defaultCameraPrefab", definition);
        levelObject.SetActive(true);

        GameObject player = new GameObject("player");
        player.transform.position = new Vector3(-2f, 0f, 0f);
        CameraTarget playerTarget = player.AddComponent<CameraTarget>();
        GameObject boss = new GameObject("boss");
        boss.transform.position = new Vector3(2f, 0f, 0f);
        CameraTarget bossTarget = boss.AddComponent<CameraTarget>();

        PlayerCamera playerCamera = MakePlayerCamera(new Vector3(0f, 50f, 0f));
        EngineLoop.RunFrame();

        // Both unit spheres in a 60 degree view: far enough that they fill it, within 4..10.
        Vector3 forward = Quaternion.Euler(30f, 0f, 0f) * Vector3.forward;
        // Unit spheres at x = -2 and x = 2 span -3..3 across and -1..1 in y and z, giving a
        // half-extent of (3, 1, 1). Its magnitude √11 ≈ 3.317 divided by tan 30° ≈ 0.577 is about
        // 5.745, which lies within 4..10.
        float both = Mathf.Sqrt(11f) / Mathf.Tan(30f * Mathf.Deg2Rad);
        AssertNear(Vector3.zero - forward * both, playerCamera.transform.position);
        AssertNear(forward, playerCamera.transform.forward);

        // Only the boss, and no nearer than the least distance.
        bossTarget.IsPrimaryTarget = true;
        EngineLoop.RunFrame();
        // The boss alone needs √3 / tan 30° = 3, which is under the least distance, so the camera
        // stays 4 back from the boss.
        AssertNear(boss.transform.position - forward * 4f, playerCamera.transform.position);

        // Widening the player's sphere moves nothing while the boss is primary; after, it does.
        playerTarget.Radius = 3f;
        EngineLoop.RunFrame();
        // The non-primary player's wider sphere is left out while any target is primary.
        AssertNear(boss.transform.position - forward * 4f, playerCamera.transform.position);
        bossTarget.IsPrimaryTarget = false;
        EngineLoop.RunFrame();
        // The spheres now span -5..3 across and would need more than the greatest distance.
        Assert.True(new Vector3(4f, 3f, 3f).magnitude / Mathf.Tan(30f * Mathf.Deg2Rad) > 10f);
        // The spheres now span -5..3 in x, so the centre is (-1, 0, 0). The half-extent (4, 3, 3)
        // needs about 10.1, which is clamped to 10.
        AssertNear(new Vector3(-1f, 0f, 0f) - forward * 10f, playerCamera.transform.position);
    }

    private static void AssertNear(Vector3 a_expected, Vector3 a_actual)
    {
        // Compares within 0.001 to absorb floating-point error in the trigonometry.
        Assert.True((a_expected - a_actual).magnitude < 0.001f, "expected " + a_expected + " got " + a_actual);
    }

    /// <summary>
    /// The 3D interface as its scene holds it: the NGUI camera under the rig that the card camera
    /// moves, and the black fade.
    /// </summary>
    private static UI3D MakeUI3D(out Transform a_rig)
    {
        // The camera is a child of the rig, so tests read the rig's transform, which the card
        // camera moves.
        GameObject rig = new GameObject("camera rig");
        GameObject cameraObject = new GameObject("ui camera");
        cameraObject.transform.SetParent(rig.transform, false);
        cameraObject.AddComponent<Camera>();
        UICamera uiCamera = cameraObject.AddComponent<UICamera>();

        GameObject fadeObject = new GameObject("black fade");
        TransitionCounter blackFade = fadeObject.AddComponent<TransitionCounter>();
        TestEngine.Set(blackFade, "m_transition", fadeObject.AddComponent<Transition>());

        GameObject uiObject = new GameObject("ui3d");
        // Inactive so that UI3D finds its camera and fade set when it starts up.
        uiObject.SetActive(false);
        UI3D ui = uiObject.AddComponent<UI3D>();
        TestEngine.Set(ui, "m_uiCamera", uiCamera);
        TestEngine.Set(ui, "m_blackFade", blackFade);
        uiObject.SetActive(true);
        a_rig = rig.transform;
        return ui;
    }

    /// <summary>
    /// Inactive while m_fov is set, so the FixedCamera starts up with the given field of view.
    /// </summary>
    private static FixedCamera MakeFixedCamera(string a_name, Vector3 a_position, Quaternion a_rotation, float a_fov)
    {
        GameObject go = new GameObject(a_name);
        go.SetActive(false);
        go.transform.position = a_position;
        go.transform.rotation = a_rotation;
        FixedCamera fixedCamera = go.AddComponent<FixedCamera>();
        TestEngine.Set(fixedCamera, "m_fov", a_fov);
        go.SetActive(true);
        return fixedCamera;
    }

    [Fact]
    public void AddFixedCameraTaskRunsUntilTheCardCameraHasBlendedToTheFixedView()
    {
        TestEngine.Fresh();
        Transform rig;
        MakeUI3D(out rig);
        FixedCamera start = MakeFixedCamera("start", new Vector3(0f, 2f, -5f), Quaternion.identity, 60f);
        Quaternion down = Quaternion.Euler(90f, 0f, 0f);
        FixedCamera map = MakeFixedCamera("map", new Vector3(0f, 10f, 0f), down, 40f);

        GameObject cardCameraObject = new GameObject("card camera");
        cardCameraObject.SetActive(false);
        CardCamera cardCamera = cardCameraObject.AddComponent<CardCamera>();
        TestEngine.Set(cardCamera, "m_startCamera", start);
        cardCameraObject.SetActive(true);
        EngineLoop.RunFrame();
        // One frame is enough for the card camera to place the rig on its start view.
        Assert.Equal(start.Position, rig.position);

        Blackboard blackboard = new GameObject("board").AddComponent<Blackboard>();
        AddFixedCameraTask task = new AddFixedCameraTask();
        bool? outcome = null;
        // The callback is the only writer of outcome, so null means the task is still running.
        task.ExecuteAction(Agent.Make(map), blackboard, null, a_success => outcome = a_success);

        // Half the card camera's half second in, the view is on its way and the task waits.
        EngineLoop.RunFrames(15);
        Assert.Null(outcome);
        Assert.True(cardCamera.IsActiveCameraBlending);
        // The rig's height goes from 2 toward 10, so a value strictly between shows a blend in
        // progress rather than a cut.
        Assert.True(rig.position.y > 2.5f && rig.position.y < 9.5f, "rig at " + rig.position);

        // With 35 frames in all the blend has finished, and the task reports success.
        EngineLoop.RunFrames(20);
        Assert.True(outcome == true);
        Assert.Same(map, cardCamera.TopCamera);
        Assert.Equal(map.Position, rig.position);
        Assert.True(Quaternion.Angle(down, rig.rotation) < 0.01f);
        // The rig's child camera takes its field of view from the fixed camera's m_fov.
        Assert.Equal(40f, rig.GetComponentInChildren<Camera>().fieldOfView);
    }

    [Fact]
    public void CameraFadesRunInRealTimeForTheirDurationAndAtOnceWithNone()
    {
        TestEngine.Fresh();
        Transform rig;
        UI3D ui = MakeUI3D(out rig);
        CameraFade fade = new GameObject("fade").AddComponent<CameraFade>();

        // With no duration the fade completes on the call itself.
        fade.FadeToColor(Color.black);
        Assert.False(fade.IsFading);

        // Paused, as the pause menu leaves the game: the fade still runs its second.
        Time.timeScale = 0f;
        bool done = false;
        ui.StartCoroutine(Then(ui.ResetCameraFade(fade, 1f), () => done = true));
        // Time.timeScale is 0, yet the fade still advances, so it must run on real time. At 50
        // frames it is not done; by 65 frames it is.
        EngineLoop.RunFrames(50);
        Assert.True(fade.IsFading);
        Assert.False(done);
        EngineLoop.RunFrames(15);
        Assert.False(fade.IsFading);
        Assert.True(done);

        // ClearFade stops a two-second fade that is only partway through at once.
        fade.FadeToColor(Color.white, 2f);
        EngineLoop.RunFrames(10);
        fade.ClearFade();
        Assert.False(fade.IsFading);
    }

    /// <summary>
    /// Forwards each value the inner routine yields, so the outer coroutine waits exactly as the
    /// inner one would. a_then runs only once MoveNext returns false.
    /// </summary>
    private static IEnumerator Then(IEnumerator a_routine, System.Action a_then)
    {
        while (a_routine.MoveNext())
        {
            yield return a_routine.Current;
        }
        a_then();
    }
}
