/*
 * Builds the hidden level-select menu beside the main-menu panel: five level buttons for the
 * sorted level files, then Default, Previous, Next and Back, each one row lower and bound to its
 * handler.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class LevelLoaderSetup
{
    void GenerateLevelButtons()
    {
        // A missing folder gives an empty list, and sorting the full paths orders the pages by
        // file name.
        levelNames = Directory.Exists(LevelLoader.LevelPath) ? Directory.GetFiles(LevelLoader.LevelPath) : new string[0];
        System.Array.Sort(levelNames);

        // The level menu sits beside the main-menu panel, so hiding that panel leaves it shown.
        LevelMenu = new GameObject("Level Menu", typeof(RectTransform));
        LevelMenu.transform.SetParent(style.transform.parent.parent.parent, true);

        levelButtons = new GameObject[5];
        for (var i = 0; i < levelButtons.Length; i++)
        {
            // Copied on each pass so every lambda reads its own slot, not the loop's final i.
            var slot = i;
            levelButtons[i] = AddLevelMenuItem("Level", i, () => OnLevelClick(levelButtons[slot].GetComponent<LevelButton>().level));
        }

        NoLevel = AddLevelMenuItem("Default", 5, OnDefaultClick);
        AddLevelMenuItem("Previous", 6, () => ChangePage(-1));
        AddLevelMenuItem("Next", 7, () =>
        {
            // With 7 levels, page 0 moves on because 5 < 7, but page 1 stops because 10 < 7 fails.
            if ((curPage + 1) * levelButtons.Length < levelNames.Length) ChangePage(1);
        });
        AddLevelMenuItem("Back", 8, OnLevelBackClick);

        LevelMenu.SetActive(false);
    }

    GameObject AddLevelMenuItem(string name, int row, UnityAction onClick)
    {
        var item = CreateMenuItemWithPivot(name, LevelMenu.transform);
        // Each entry sits one pivot height (65) below the previous one.
        item.transform.parent.position -= new Vector3(0, 65 * row, 0);
        item.transform.parent.GetComponent<Button>().onClick.AddListener(onClick);
        return item;
    }
}
