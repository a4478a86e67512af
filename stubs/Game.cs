// Stand-in for the host game: its menu, its two scenes and a start that runs it with the mod.
using System;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public GameObject menu;

    public void ShowLevelSelect() => menu.SetActive(false);

    public void HideSettings() => menu.SetActive(true);
}

public class PoseControl : MonoBehaviour
{
    public static Vector3[] controlPoints;
}

public static class Program
{
    public static void Main(string[] args)
    {
        Console.Write(Start(args.Length > 0 ? args[0] : "."));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Command(line));
        }
    }

    public static string Start(string dataPath)
    {
        Engine.Reset();
        Application.dataPath = Path.GetFullPath(dataPath);
        SceneManager.builders["Loader"] = BuildMainMenu;
        SceneManager.builders["Mian"] = () => new GameObject("Player").AddComponent<PoseControl>();
        new GameObject("Level Loader").AddComponent<LevelLoader>();
        SceneManager.LoadScene("Loader");
        return Command("");
    }

    static void BuildMainMenu()
    {
        var canvas = new GameObject("Canvas");
        var menu = Child("Main Menu", canvas);
        var quit = Child("Quit", Child("Quit Pivot", menu)).AddComponent<TextMeshProUGUI>();
        quit.transform.parent.gameObject.AddComponent<Button>();
        quit.text = "Quit";
        quit.font = new TMP_FontAsset();
        canvas.AddComponent<Loader>().menu = menu;
        canvas.AddComponent<LevelLoaderSetup>();
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // Plays 20 frames and returns the screen: the overlay, then each visible text.
    public static string Command(string line)
    {
        var words = line.Split(' ', 2);
        var screen = new StringBuilder();
        switch (words[0])
        {
            case "click":
                screen.Append(Click(words[1]));
                break;
            case "scene":
                SceneManager.LoadScene(words[1]);
                break;
            case "move":
                var xyz = words[1].Split(' ').Select(float.Parse).ToArray();
                GameObject.Find("Player").transform.position = new Vector3(xyz[0], xyz[1], xyz[2]);
                break;
            case "where":
                screen.AppendLine(words[1] + " " + GameObject.Find(words[1])?.transform.position);
                break;
        }
        Engine.Frame(20);
        GUI.labels.ForEach(label => screen.AppendLine(label));
        foreach (var root in Resources.FindObjectsOfTypeAll<Transform>().Where(t => t.parent == null))
        {
            foreach (var text in root.GetComponentsInChildren<TextMeshProUGUI>())
            {
                if (text.gameObject.activeInHierarchy)
                {
                    screen.AppendLine(text.text + (text.color.Equals(Color.green) ? " [green]" : ""));
                }
            }
        }
        return screen.AppendLine().ToString();
    }

    public static string Click(string text)
    {
        var label = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>().FirstOrDefault(t => t.text == text && t.gameObject.activeInHierarchy);
        if (label == null) return "No visible text: " + text + Environment.NewLine;
        (label.GetComponent<Button>() ?? label.transform.parent.GetComponent<Button>()).onClick.Invoke();
        return "";
    }
}
