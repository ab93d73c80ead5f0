/*
 * Lists four screen directions plus FacingPerson; Up is 0, so it is the default.
 */
namespace GraphSpace
{
    public enum FacingDirection
    {
        Up,
        Down,
        Left,
        Right,
        FacingPerson
    }
}
