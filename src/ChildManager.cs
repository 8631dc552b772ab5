/*
 * Immediately destroys every child of a transform, going from the last index down so that removals
 * never shift the indices still to visit.
 */
using UnityEngine;

public static class ChildManager
{
    public static void DeleteChildren(Transform transform)
    {
        int childNumber = transform.childCount;

        if (childNumber > 0)
        {
            for (int i = childNumber - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(transform.GetChild(i).gameObject);
            }
        }
    }
}
