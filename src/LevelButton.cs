/*
 * Data holder for one level-menu entry: a level string and an index.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public string level;
    public int index;
}
