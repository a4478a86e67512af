/*
 * Adds a "Select Level" entry to an existing menu, copying the font and button colours of the text
 * that reads "Quit", and drives a paged list of level buttons whose choice is saved in PlayerPrefs
 * under "CurLevel". Awake restores the saved level into LevelLoader.SelectedLevel and sets
 * Enabled, and Start then builds the select entry, the level buttons and the LevelLoader GUI in
 * that order. Clicking the entry fills the current page, shows level select through the first
 * Loader found, and opens LevelMenu 0.35 seconds later. Picking a level or the default saves the
 * choice, sets Enabled and recolours the selection green.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

public partial class LevelLoaderSetup : MonoBehaviour
{
    public GameObject LevelSelect;

    public TMP_FontAsset StandardFont;
    public TextMeshProUGUI style;

    public GameObject LevelMenu;

    public string[] levelNames;
    GameObject[] levelButtons;

    public static bool Enabled;
    GameObject NoLevel;

    public int curPage;
    public void GenerateButton()
    {
        // FindObjectsOfTypeAll also returns inactive objects, and the last exact "Quit" match
        // wins. If nothing matches, style stays unset and every later read of style.transform
        // fails.
        var targets = Resources.FindObjectsOfTypeAll<TextMeshProUGUI>();
        foreach (var target in targets)
        {
            if (target.text == "Quit")
            {
                style = target;//Don't copy the quit button directly in case people think it's a nice idea to use that quit button as a template.
                StandardFont = target.font;
            }
        }

        var g = AddMenuItem("Select Level");
        LevelSelect = g;
        var c = Color.black;
        // Alpha 0 makes the "Select Level" label fully transparent while keeping it clickable
        // through the Button added below.
        c.a = 0;
        LevelSelect.GetComponent<TextMeshProUGUI>().color = c;

        var p = new GameObject("Level Select Pivot", typeof(RectTransform));
        // The pivot goes under the Quit label's grandparent, and sibling index 0 places it before
        // the other entries.
        p.transform.SetParent(style.transform.parent.parent, true);
        p.transform.SetSiblingIndex(0);
        g.transform.SetParent(p.transform, true);
        copyFrom(p, style.gameObject);

        p.GetComponent<RectTransform>().sizeDelta = style.transform.parent.GetComponent<RectTransform>().sizeDelta;

        // The label is shifted right by half its width plus 12. With the 710.5 width from
        // AddMenuItem, x = 355.25 + 12 = 367.25.
        g.transform.localPosition = new Vector3(g.GetComponent<RectTransform>().sizeDelta.x / 2 + 12, -31.3f, 0);
        var b = g.AddComponent<Button>();
        b.onClick.AddListener(OnLevelSelectClick);

        b.colors = style.transform.parent.GetComponent<Button>().colors;
    }
    private void Start()
    {
        GenerateButton();
        GenerateLevelButtons();
        LevelLoader.UpdateGUI();
    }


    void copyFrom(Transform t, Transform source)
    {
        t.position = source.position;
        t.rotation = source.rotation;
        t.localScale = source.localScale;
    }

    void copyFrom(GameObject g, GameObject source)
    {
        g.transform.position = source.transform.position;
        g.transform.rotation = source.transform.rotation;
        g.transform.localScale = source.transform.localScale;
    }

    GameObject AddMenuItem(string text)
    {
        var g = new GameObject(text);
        var t = g.AddComponent<TextMeshProUGUI>();
        g.GetComponent<RectTransform>().sizeDelta = new Vector2(710.5f, 64.0f);
        t.text = text;

        t.font = StandardFont;
        t.fontSize = 64;
        t.color = Color.black;

        return g;
    }

    void OnLevelSelectClick()
    {
        UpdateLevelButtons(curPage);
        Resources.FindObjectsOfTypeAll<Loader>()[0].ShowLevelSelect();

        StartCoroutine(nameof(OnLevelSelectClickRoutine));
    }

    public GameObject CreateMenuItemWithPivot(string name, Transform parent)
    {
        var item = AddMenuItem(name);
        var pivot = new GameObject(name + " Pivot", typeof(RectTransform));
        pivot.transform.SetParent(parent, true);
        item.transform.SetParent(pivot.transform, true);

        copyFrom(pivot, style.transform.parent.gameObject);

        // Level pivots get a fixed 150 by 65 size, while the select pivot copies the Quit button's
        // size.
        pivot.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 65);

        item.transform.localPosition = new Vector3(item.GetComponent<RectTransform>().sizeDelta.x / 2 + 12, -31.3f, 0);

        pivot.AddComponent<Button>().colors = style.transform.parent.GetComponent<Button>().colors;

        item.AddComponent<LevelButton>();

        return item;
    }

    void OnLevelBackClick()
    {
        LevelMenu.SetActive(false);
        Resources.FindObjectsOfTypeAll<Loader>()[0].HideSettings();
    }
    IEnumerator OnLevelSelectClickRoutine()
    {
        yield return new WaitForSeconds(0.35f);
        LevelMenu.SetActive(true);
    }

    private void Awake()
    {
        // The empty default means nothing was saved, so Enabled keeps its current value.
        LevelLoader.SelectedLevel = PlayerPrefs.GetString("CurLevel", "");
        if (!string.IsNullOrEmpty(LevelLoader.SelectedLevel)) Enabled = true;
    }
    void UpdateLevelButtons(int page)
    {
        for (int i = 0; i < levelButtons.Length; i++)
        {
            // The slot maps to a list index of page size times page plus slot. With 6 buttons,
            // page 2 and slot 1 this is 13, shown only if levelNames has at least 14 entries.
            if (levelButtons.Length * page + i < levelNames.Length)
            {
                levelButtons[i].SetActive(true);
                var level = levelNames[levelButtons.Length * page + i];
                // The button keeps the full name for matching in HighlightSelectedLevel, while
                // only the shortened file name is displayed.
                levelButtons[i].GetComponent<LevelButton>().level = level;
                levelButtons[i].GetComponent<LevelButton>().index = levelButtons.Length * page + i;
                const int MaxCharacters = 24;
                level = Path.GetFileName(level);
                // A 30-character file name becomes its first 21 characters plus "...", giving
                // exactly 24.
                if (level.Length > MaxCharacters)
                {
                    level = level.Substring(0, MaxCharacters - 3) + "...";
                }
                levelButtons[i].GetComponent<TextMeshProUGUI>().text = level;
            }
            else
            {
                levelButtons[i].SetActive(false);
            }
            HighlightSelectedLevel();
        }
    }

    void OnLevelClick(string name)
    {
        LevelLoader.SelectedLevel = name;
        PlayerPrefs.SetString("CurLevel", LevelLoader.SelectedLevel);
        PlayerPrefs.Save();
        Enabled = true;
        HighlightSelectedLevel();
        LevelLoader.UpdateGUI();
    }

    void OnDefaultClick()
    {
        LevelLoader.SelectedLevel = "";
        PlayerPrefs.SetString("CurLevel", "");
        PlayerPrefs.Save();
        Enabled = false;
        LevelLoader.UpdateGUI();
        HighlightSelectedLevel();
    }

    void HighlightSelectedLevel()
    {
        foreach (var button in levelButtons)
        {
            // A button turns green only when its stored full name equals SelectedLevel exactly.
            button.GetComponent<TextMeshProUGUI>().color =
                    button.GetComponent<LevelButton>().level == LevelLoader.SelectedLevel ?
                            Color.green : Color.black;
        }

        // The default entry is green only while no level is enabled.
        NoLevel.GetComponent<TextMeshProUGUI>().color = Enabled ? Color.black : Color.green;
    }

    public void ChangePage(int inc)
    {
        // The page is held at zero or above, and a page past the last name hides every button.
        curPage = System.Math.Max(curPage + inc, 0);
        UpdateLevelButtons(curPage);
    }
}
