/*
 * Declares a callback type that takes one bool toggle and returns nothing.
 */
namespace Projectile
{
    public delegate void OnToggleJudgeHandle(bool toggle);
}
