namespace Rewired.Integration.UnityUI
{

    /// <summary>
    /// The type of pointer event.
    /// </summary>
    public enum PointerEventType
    {
        /// <summary>
        /// Mouse is 0, so a default-initialized field of this type reads as Mouse.
        /// </summary>
        Mouse,
        Touch
    }
}
