using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// アセンブリに関する一般情報は、以下の属性セットをとおして制御されます。
// アセンブリに関連付けられている情報を変更するには、
// これらの属性値を変更してください。
[assembly: AssemblyTitle("AttributeInfoManagement")]
[assembly: AssemblyDescription("属性管理業務効率化ツール for AutoCAD")]

[assembly: ComVisible(false)]

// バージョン情報は以下の 4 つの値で構成されています:
//
//      メジャー バージョン
//      マイナー バージョン
//      ビルド番号
//      Revision
//

[assembly: AssemblyVersion("26.6.0.0")]
[assembly: AssemblyFileVersion("25.12.27.0")]
