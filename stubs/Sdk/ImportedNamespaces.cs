// Stand-in for namespaces the scripts import but take no type from (DOTween, TextTyper, Unity UI Extensions): empty declarations.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace RedBlueGames.Tools.TextTyper { internal static class NamespaceMarker { } }
namespace UnityEngine.UI.Extensions { internal static class NamespaceMarker { } }
