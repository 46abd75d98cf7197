/// <summary>
/// Adds the structure type to the object fields saved by the base serializer.
/// </summary>
[System.Serializable]
public class PlaceableStructureSerializable : PlaceableObjectSerializable
{
	public Enums.StructureType structureType;

	public void SetObjectForSerializer(PlaceableStructure pls)
	{
		SetObjectForSerializer((PlaceableObject)pls);

		structureType = pls.structureType;
	}
}
