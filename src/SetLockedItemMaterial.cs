/*
 * Swaps every listed renderer between its own materials and one shared special material, to mark
 * an item as locked. Init is an editor context-menu action that records each child renderer's
 * current materials and builds the special array. SetLockedMaterial then applies one set or the
 * other, and isUnlock records the last flag passed in.
 */
using UnityEngine;

public class SetLockedItemMaterial : MonoBehaviour
{
    [System.Serializable]
    public class MaterialConfig
    {
        public Renderer meshRenderer;
        public Material[] originalMaterial;
    }
    public Material specialMaterial;
    public MaterialConfig[] configs;
    [HideInInspector]
    public Material[] specialMaterials;
    public bool isUnlock;
    /// <summary>
    /// True gives every renderer the same specialMaterials array, and false restores each
    /// renderer's recorded originals.
    /// </summary>
    public void SetLockedMaterial(bool flag)
    {
        isUnlock = flag;
        if (flag)
        {
            for (int i = 0; i < configs.Length; i++)
            {
                configs[i].meshRenderer.sharedMaterials = specialMaterials;
            }
        }
        else
        {
            for (int i = 0; i < configs.Length; i++)
            {
                configs[i].meshRenderer.sharedMaterials = configs[i].originalMaterial;
            }
        }
    }

    [ContextMenu("Init")]
    public void Init()
    {
        var _renderers = GetComponentsInChildren<Renderer>();

        configs = new MaterialConfig[_renderers.Length];

        for (var i = 0; i < _renderers.Length; i++)
        {
            configs[i] = new MaterialConfig();
            configs[i].meshRenderer = _renderers[i];
            configs[i].originalMaterial = _renderers[i].sharedMaterials;

            // The array is rebuilt on each pass, so the one that remains is sized by the last
            // renderer's material count.
            specialMaterials = new Material[configs[i].originalMaterial.Length];
            for (int j = 0; j < specialMaterials.Length; j++)
            {
                specialMaterials[j] = specialMaterial;
            }
        }
    }
}
