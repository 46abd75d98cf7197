/*
 * Base creature behaviour: Spawn registers the animal with FloorManager and places it at z 0. Move
 * pushes it along its local right axis at speed units per second and kills it once it passes the
 * world edge. Kill unregisters it, removes it from EnvironmentController and destroys the object.
 * Subclasses extend Spawn and Move and call the base versions.
 */
using UnityEngine;

public class Animal : MonoBehaviour, IPosition, IMultipleFloorToggler, IIndexable
{
    protected float targetDirection;
    public IndexWrapper floorManagerIndex;

    protected float speed = 2;

    public float Direction => transform.eulerAngles.z;
    public virtual Vector3 Position
    {
        get => transform.position;
        set => transform.position = value;
    }

    public int Index { get; private set; }

    public virtual void Spawn(Vector3 startPos, Vector3 eulerDirection, int index)
    {
        // Kill and SwapIndex later use the returned index, so Spawn has to run first.
        floorManagerIndex = FloorManager.Subscribe(this, true);
        transform.position = startPos.SetZ(0);
        transform.eulerAngles = eulerDirection;
        targetDirection = Direction;
        Index = index;
    }
    public virtual void Move()
    {
        
        // With worldSizeX 100, x must stay within -1 to 99; at 99.5 the animal is killed instead
        // of moved.
        if (Position.x < -1 || Position.x > GridManager.worldSizeX-1 || Position.y < -1 || Position.y > GridManager.worldSizeY-1)
        {
            Kill();
            return;
        }
        transform.position += transform.right * Time.deltaTime * speed;
    }
    public virtual void Kill()
    {
        FloorManager.UnSubscribe(floorManagerIndex);
        Singleton<EnvironmentController>.Instance.RemoveAnimal(this);
        Destroy(gameObject);
    }
    public void ShowHide(int floor)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, floor >= 0);

    }
    public void SwapIndex(System.Guid arrayHashCode, int newIndex)
    {
        // The stored index is only updated when the Guid matches the array this animal was
        // registered in.
        if (floorManagerIndex.ArrayID.Equals(arrayHashCode))
        {
            floorManagerIndex.Index = newIndex;
        }
    }
}
