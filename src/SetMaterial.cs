/*
 * Swaps child renderers between their recorded materials and one shared special material, the same
 * way SetLockedItemMaterial does. It defers to that component when restoring, so that an item
 * still flagged by it keeps its locked look. Init is an editor context-menu action that fills the
 * configs and the special array before SetSpecialMaterial is used.
 */
using UnityEngine;

public class SetMaterial : MonoBehaviour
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

    /// <summary>
    /// True applies the special array to every renderer. False restores the originals only when
    /// there is no SetLockedItemMaterial or its isUnlock is false, and otherwise reapplies the
    /// locked materials.
    /// </summary>
    public void SetSpecialMaterial(bool flag)
    {
        if (flag)
        {
            for (var i = 0; i < configs.Length; ++i)
            {
                configs[i].meshRenderer.sharedMaterials = specialMaterials;
            }
        }
        else
        {
            var _lockedMaterial = gameObject.GetComponent<SetLockedItemMaterial>();
            if (_lockedMaterial == null || !_lockedMaterial.isUnlock)
            {
                for (var i = 0; i < configs.Length; ++i)
                {
                    configs[i].meshRenderer.sharedMaterials = configs[i].originalMaterial;
                }
            }
            else if (_lockedMaterial.isUnlock)
            {
                _lockedMaterial.SetLockedMaterial(true);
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

            // Rebuilt for each renderer, so the array that remains has the last renderer's
            // material count, and every renderer receives that same array.
            specialMaterials = new Material[configs[i].originalMaterial.Length];
            for (int j = 0; j < specialMaterials.Length; j++)
            {
                specialMaterials[j] = specialMaterial;
            }
        }
    }
}
