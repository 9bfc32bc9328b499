// Stand-in for UnityEngine.Canvas (UI module, namespace UnityEngine): inert.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}
