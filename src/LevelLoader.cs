/*
 * Drives custom level loading from a Unity component that persists across scene changes. Each
 * frame in the "Mian" scene, it starts LoadLevel while neither IsLoading nor LevelLoaded is set,
 * or just marks the level loaded when LevelLoaderSetup is disabled. The sceneLoaded handler resets
 * state on "Loader", clears LevelLoaded on "Mian", and records additively loaded scenes.
 * TeleportSetup places the player, turns on recentering in FixedUpdate when a mapOrigin object
 * exists, and fills PoseControl.controlPoints. Static fields hold state shared with other code,
 * and Lines is drawn on screen as a text overlay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class LevelLoader : MonoBehaviour
{
    public static string SelectedLevel;
    public static string LevelPath;

    private static GameObject Self;

    private static AssetBundle sceneBundle;

    public static bool LevelLoaded = false;

    public static List<string> Lines;

    public static bool FixedPlayer;

    private Transform mapPivot;

    private Transform player;

    public static float zPlane = -20f;


    private void Awake()
    {
        // Replaces the empty list made by the static constructor with a title line and a blank
        // line.
        Lines = new List<string>()
        {
            "Velradex's Level Mod"
            + " (" + version + ")",
            ""
        };
        DontDestroyOnLoad(gameObject);
        Self = gameObject;
        LevelPath = System.IO.Path.Combine(Application.dataPath, "Levels");
        SceneManager.sceneLoaded += sceneLoaded;
        ResetVars();
    }

    private void Update()
    {
        // Runs every frame until LevelLoaded becomes true; the disabled branch sets it so this
        // check stops firing.
        if (SceneManager.GetActiveScene().name == "Mian" && !IsLoading && !LevelLoaded)
        {
            if (LevelLoaderSetup.Enabled)
            {
                StartCoroutine(LoadLevel());
            }
            else
            {
                LevelLoaded = true;
            }
        }
    }    

    private void sceneLoaded(Scene s, LoadSceneMode m)
    {
        if (s.name == "Loader")
        {
            ResetVars();
            return;
        }
        else if (s.name == "Mian")
        {
            LevelLoaded = false;
            return;
        }
        else if (m == LoadSceneMode.Additive)
        {
            // Additive loads record their scene, then fall through with other non-Loader, non-Mian
            // scenes to clear FixedPlayer, which stops recentering until TeleportSetup sets it
            // again.
            currentScene = s;
        }

        FixedPlayer = false;
    }

    public static int cam;    

    public static string version = "2.9";

    public static string targetScene;

    public static Scene currentScene;

    public static bool shouldSkipScene;
    
    private void OnGUI()
    {
        for (int i = 0; i < Lines.Count; i++)
        {
            // Each entry sits 15 pixels lower, so entry 2 is drawn at y = 40.
            GUI.Label(new Rect(10, 10 + (15 * i), 1000, 100), Lines[i]);
        }
    }

    private void FixedUpdate()
    {
        // With the player at (30, 0, 0), the distance of 30 exceeds 20, so the pivot moves 30
        // units along negative x and Teleporter.Teleport is called with the origin.
        if (LevelLoaded && FixedPlayer && Vector3.Distance(Vector3.zero, player.position) > 20)
        {
            mapPivot.position -= player.position;
            Teleporter.Teleport(Vector3.zero);
        }
    }

    static LevelLoader()
    {
        Lines = new List<string>();
    }

    public IEnumerator TeleportSetup()
    {
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        GameObject startPos = GameObject.Find("startPos");

        // Without a save, the stored targetScene key is deleted, so the next ResetVars reads an
        // empty string.
        if (!FromSave)
        {
            Debug.Log("No save");

            if (startPos != null)
                Teleporter.Teleport(startPos.transform.position);

            PlayerPrefs.DeleteKey("targetScene");
            PlayerPrefs.Save();
        }

        yield return new WaitForEndOfFrame();

        GameObject g = GameObject.Find("mapOrigin");
        if (g != null)
        {
            mapPivot = g.transform;
            // Needs an object named "Player" whenever mapOrigin exists.
            player = GameObject.Find("Player").transform;

            FixedPlayer = true;
        }

        GameObject spline = GameObject.Find("LevelSpline");
        Transform t = null;
        if (spline != null)
            t = spline.transform;

        if (t != null && t.childCount > 0)
        {
            // This array includes the spline's own transform first, followed by its descendants.
            var children = t.GetComponentsInChildren<Transform>();
            PoseControl.controlPoints = new Vector3[children.Length];

            for (var i = 0; i < children.Length; i++)
            {
                PoseControl.controlPoints[i] = children[i].position;
            }
        }
        else
        {
            // The fallback path has two points: the origin and one unit to the left.
            PoseControl.controlPoints = new Vector3[2];
            PoseControl.controlPoints[0] = Vector3.zero;
            PoseControl.controlPoints[1] = Vector3.left;
        }

        Debug.Log($"Numpoints: {PoseControl.controlPoints.Length}");
    }

    public IEnumerator Teleport()
    {
        yield break;
    }

    private static Dictionary<string, string> dictionary;

    public static Color fog;
    public static float fogDensity;
    public static bool useFog;

    bool FromSave;
    bool IsLoading;

    void ResetVars()
    {
        cam = 0;

        zPlane = -20f;

        targetScene = PlayerPrefs.GetString("targetScene", string.Empty);
    }
}
