/*
 * Controls the renderer of a child named "Mesh": shadows are turned off on Awake, and the child is
 * shown or hidden as materials are set.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MeshHandler : MonoBehaviour
{
    private MeshRenderer mesh;

    private void Awake()
    {
        // Requires a child transform named Mesh that has a MeshRenderer.
        this.mesh = this.transform.Find("Mesh").GetComponent<MeshRenderer>();
        this.mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        this.mesh.receiveShadows = false;
    }

    public void SetMaterial(Material material)
    {
        if (material == null)
        {
            // A null material hides the whole child object instead of being assigned; a later
            // non-null material shows it again.
            Utils.AttemptEnableDisableGameObject(this.mesh.gameObject, false);
            return;
        }

        Utils.AttemptEnableDisableGameObject(this.mesh.gameObject, true);
        this.mesh.material = material;
    }

    public void ToggleMesh(bool value)
    {
        // Switches only the renderer and leaves the child object active.
        this.mesh.enabled = value;
    }

}
