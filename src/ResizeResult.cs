/// <summary>
/// The shrunk heat map; empty when the request could not be resized.
/// </summary>
public struct ResizeResult
{
    public byte[] resizedArray;
}
