/*
 * Direction of a scene transition fade: in or out.
 */
namespace Garvetra.Unity.SceneTransition
{
    public enum FadeType
    {
        IN,
        OUT,
    }
}
