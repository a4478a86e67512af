/*
 * Moves the first active object named Player to a world position.
 */
using UnityEngine;

public static class Teleporter
{
    public static void Teleport(Vector3 position)
    {
        GameObject.Find("Player").transform.position = position;
    }
}
