using UnityEngine;

/// <summary>
/// Marks a field as holding tag names.
/// </summary>
public class Tag : PropertyAttribute
{
    /// <summary>
    /// True when the collider's tag is one of the tags.
    /// </summary>
    public static bool CheckTag(Collider collider, string[] tags)
    {
        foreach (var tag in tags)
        {
            if (collider.CompareTag(tag))
            {
                return true;
            }
        }
        return false;
    }
}
