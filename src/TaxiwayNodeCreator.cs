/*
 * Spawns taxiway nodes along a runway once it is placed. Awake subscribes to the runway's placed
 * notification. NotifyOnPlaced builds a template object whose TaxiwayNodeAttacher is tied to the
 * runway, clones it at 4-unit steps along the runway's axis as children, and then destroys the
 * template.
 */
using UnityEngine;

public class TaxiwayNodeCreator : MonoBehaviour, IObserverOnPlaced
{

    public RunwayModel runway;
    public int runwaySize;
    void Awake()
    {
        runway.SubscribeToPlaced(this);
    }

    public void NotifyOnPlaced()
    {
        GameObject taxiwayNodePrefab = new GameObject("TaxiwayNode");

        TaxiwayNodeAttacher attacher = taxiwayNodePrefab.AddComponent<TaxiwayNodeAttacher>();
        attacher.plo = runway;
        attacher.connector = taxiwayNodePrefab.transform;
        attacher.taxiwayNodeType = Enums.StructureType.Runway;
        attacher.cantGetPlaceableObject = true;

        // One node per four units, centred on this transform. E.g. runwaySize 16 at x gives 4
        // nodes, startX = x - 8 + 2, so the nodes sit at x-6, x-2, x+2 and x+6.
        int amount = runwaySize / 4;
        if (runway.direction == Enums.Direction.E || runway.direction == Enums.Direction.W) // Horizontal Runway
        {
            float startX = transform.position.x - (runwaySize / 2) + 2;
            for (int i = 0; i < amount; i++)
            {
                Instantiate(taxiwayNodePrefab, new Vector3((startX + (i * 4)), transform.position.y), Quaternion.identity, transform);
            }
        } else // Vertical runway
        {
            float startY = transform.position.y - (runwaySize / 2) + 2;
            for (int i = 0; i < amount; i++)
            {
                Instantiate(taxiwayNodePrefab, new Vector3(transform.position.x, (startY + (i * 4))), Quaternion.identity, transform);
            }
        }

        // The clones already exist, so only the template is destroyed.
        Destroy(taxiwayNodePrefab);
    }
}
