/*
 * Parameterless void delegate type for animation proxy callbacks.
 */
namespace JALMEFEN.Animation
{
    public delegate void AnimationProxyDelegate();
}
