// Stand-in for the Cartoon FX effects pool (CFX_SpawnSystem, global namespace). Not the real
// package: a plain pool of Instantiate copies per template.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of effect templates: GetNextObject reuses an inactive copy of the template, or makes
/// a new one on first need.
/// </summary>
public static class CFX_SpawnSystem
{
    private static readonly Dictionary<GameObject, List<GameObject>> pools =
        new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

    static CFX_SpawnSystem()
    {
        Host.AddResetHook(pools.Clear);
    }

    /// <summary>
    /// A copy of the template that is not in use (inactive), made by Instantiate when every copy is
    /// in use, set active as asked (every caller asks for true).
    /// </summary>
    public static GameObject GetNextObject(GameObject template, bool activate)
    {
        if (template == null)
        {
            throw new System.ArgumentNullException(nameof(template));
        }

        ForgetDestroyedTemplates();
        if (!pools.TryGetValue(template, out List<GameObject> copies))
        {
            copies = new List<GameObject>();
            pools[template] = copies;
        }
        // Copies destroyed by a scene load are forgotten.
        copies.RemoveAll(copy => copy == null);

        GameObject next = copies.Find(copy => !copy.activeSelf);
        if (next == null)
        {
            next = Object.Instantiate(template);
            copies.Add(next);
        }

        next.SetActive(activate);
        return next;
    }

    private static void ForgetDestroyedTemplates()
    {
        var gone = new List<GameObject>();
        foreach (GameObject template in pools.Keys)
        {
            if (template == null)
            {
                gone.Add(template);
            }
        }
        foreach (GameObject template in gone)
        {
            pools.Remove(template);
        }
    }
}
