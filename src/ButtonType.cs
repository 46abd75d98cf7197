namespace InputCategory
{
    /// <summary>
    /// Values are the mouse button numbers Input.GetMouseButton takes, so (int) casts pass them
    /// straight on: LeftClick = 0, RightClick = 1.
    /// </summary>
    public enum ButtonType
    {
        LeftClick = 0,
        RightClick = 1
    }
}
