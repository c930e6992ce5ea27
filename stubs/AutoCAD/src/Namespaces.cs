// Stand-in for AutoCAD, AEC and Civil 3D: namespaces that the plug-in imports but takes no member from.
// Each holds one empty class so that the namespace exists.
namespace Autodesk.Aec.DatabaseServices
{
    /// <summary>
    /// 辞書の基底(プロパティセット定義の辞書がこれを継ぐ)
    /// </summary>
    public class Dictionary : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
    }
}

namespace Autodesk.Aec.Geometry { internal static class NamespaceHolder { } }
namespace Autodesk.AutoCAD.BoundaryRepresentation { internal static class NamespaceHolder { } }
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespaceHolder { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class NamespaceHolder { } }
namespace Autodesk.AutoCAD.Internal { internal static class NamespaceHolder { } }
namespace Autodesk.AutoCAD.Interop { internal static class NamespaceHolder { } }
