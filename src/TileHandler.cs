/*
 * Gives each tile its own copy of the assigned material and sets texture tiling from the object's
 * scale, so that tiles sharing one material can each tile differently.
 */
using UnityEngine;

public class TileHandler : MonoBehaviour
{
    public Material material;
    public float roundValue;

    private Material instanceMaterial;

    private void Start()
    {
        if (material != null)
        {
            Material sharedMaterial = material;
            instanceMaterial = new Material(sharedMaterial);
            material = instanceMaterial;
            Renderer objectRenderer = GetComponent<Renderer>();
            // The renderer is switched to the copy only if it was still using the assigned
            // material, so a renderer set up with a different material keeps it.
            if (objectRenderer != null && objectRenderer.sharedMaterial == sharedMaterial)
            {
                objectRenderer.sharedMaterial = instanceMaterial;
            }

            material.mainTextureScale = new Vector2(Utils.RoundToNearestGivenNumber(transform.localScale.x, 1f) / roundValue, Utils.RoundToNearestGivenNumber(transform.localScale.y, 1f) / roundValue);
        }
    }

    private void OnDestroy()
    {
        if (instanceMaterial != null)
        {
            // Materials made with new Material are not released when the object is destroyed, so
            // the copy is destroyed here to avoid leaking it.
            Destroy(instanceMaterial);
        }
    }
}
