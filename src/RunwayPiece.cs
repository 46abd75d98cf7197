/*
 * Places one piece of a runway, gives it the foundation sprite for its surface and, on end pieces,
 * the runway number sprite. It also hands the piece's taxiway nodes to the caller as configured
 * attachers. Initialize caches the child lookups that the other methods read, so it has to run
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class RunwayPiece : MonoBehaviour
{
    public Enums.RunwayPieceType runwayPieceType;

    private SpriteRenderer runwayLetter;
    private SpriteRenderer foundationSprite;

    private Transform taxiwayNodes;

    public void Initialize()
    {
        // Only the End piece looks up a RunwayLetter child, so the five-argument SetRunwayPiece
        // is meant for End pieces alone.
        if (runwayPieceType == Enums.RunwayPieceType.End)
            runwayLetter = transform.Find("RunwayLetter").GetComponent<SpriteRenderer>();

        // The null-conditional lets a piece without a Foundation child initialize, but
        // SetRunwayPiece then needs a Foundation unless the surface is Grass.
        foundationSprite = transform.Find("Foundation")?.GetComponent<SpriteRenderer>();
        taxiwayNodes = transform.Find("Nodes");
    }

    public void SetRunwayPiece(Vector2 localPosition, Vector3 rotation, Enums.FoundationType foundationType,
        bool isEnd, Enums.Direction direction)
    {
        SetRunwayPiece(localPosition, rotation, foundationType);
        SetRunwayCompassLetters(direction, isEnd);
    }

    public void SetRunwayPiece(Vector2 localPosition, Vector3 rotation, Enums.FoundationType foundationType)
    {
        transform.localPosition = localPosition;
        transform.eulerAngles = rotation;

        // Grass leaves the prefab's own foundation sprite in place.
        if (foundationType != Enums.FoundationType.Grass)
            foundationSprite.sprite = DataPlaceholderMaterials.Instance.GetRunwaySprite(foundationType);
    }

    /// <summary>
    /// Picks the number sprite from the runway direction and whether this piece is the end. With E,
    /// a non-end piece shows 09 and an end piece 27, and with S the pair is 18 and 36. Any
    /// direction other than N, E or S takes the last branch.
    /// </summary>
    private void SetRunwayCompassLetters(Enums.Direction direction, bool isEnd)
    {
        if (direction == Enums.Direction.N)
        {
            runwayLetter.sprite = isEnd ?
                DataPlaceholder.Instance.runwayLetter18 : DataPlaceholder.Instance.runwayLetter36;
        }
        else if (direction == Enums.Direction.E)
        {
            runwayLetter.sprite = isEnd ?
                DataPlaceholder.Instance.runwayLetter27 : DataPlaceholder.Instance.runwayLetter09;
        }
        else if (direction == Enums.Direction.S)
        {
            runwayLetter.sprite = isEnd ?
                DataPlaceholder.Instance.runwayLetter36 : DataPlaceholder.Instance.runwayLetter18;
        }
        else
        {
            runwayLetter.sprite = isEnd ?
                DataPlaceholder.Instance.runwayLetter09 : DataPlaceholder.Instance.runwayLetter27;
        }
    }

    /// <summary>
    /// Walks every child of the Nodes transform, so Initialize must have found Nodes, and each
    /// child needs a TaxiwayNodeAttacher. Each call builds a new list and sends the placed and
    /// build notifications again.
    /// </summary>
    public List<TaxiwayNodeAttacher> GetTaxiwayNodeAttachers(Enums.FoundationType foundationType)
    {
        List<TaxiwayNodeAttacher> attachers = new List<TaxiwayNodeAttacher>();

        TaxiwayNodeAttacher attacher;
        for (int i = 0; i < taxiwayNodes.childCount; i++)
        {
            attacher = taxiwayNodes.GetChild(i).GetComponent<TaxiwayNodeAttacher>();

            // Sets the local scale to 0.5 on each axis rather than multiplying it, so repeated
            // calls don't shrink the node further.
            attacher.transform.localScale = Vector3.one / 2;

            attacher.FoundationType = foundationType;

            attacher.connector = taxiwayNodes.GetChild(i);
            attacher.NotifyOnPlaced();
            attacher.NotifyOnBuild();

            attachers.Add(attacher);
        }
        return attachers;
    }
}
