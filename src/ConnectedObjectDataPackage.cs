/*
 * Pairs a connectable object's type with its reference ID string so that both travel together as
 * one value.
 */
using static Enums;

public class ConnectedObjectDataPackage
{
	public ConnectableObjectType connectedObjectType;
	public string connectedObjectReferenceID;

	public ConnectedObjectDataPackage(ConnectableObjectType connectedObjectType, string connectedObjectReferenceID)
	{
		this.connectedObjectType = connectedObjectType;
		this.connectedObjectReferenceID = connectedObjectReferenceID;
	}
}
