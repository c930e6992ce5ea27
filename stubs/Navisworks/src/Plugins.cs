// Stand-in for Navisworks: the plug-in base classes and attributes (Autodesk.Navisworks.Api.Plugins). The host
// (stubs/Navisworks/Host) reads the command ids from CommandAttribute and calls the plug-ins.
using System;

namespace Autodesk.Navisworks.Api.Plugins
{
    /// <summary>
    /// プラグインの基底クラス
    /// </summary>
    public abstract class Plugin
    {
    }

    /// <summary>
    /// リボンのボタンのコマンドを実行するプラグイン
    /// </summary>
    public abstract class CommandHandlerPlugin : Plugin
    {
        public abstract int ExecuteCommand(string commandId, params string[] parameters);
    }

    /// <summary>
    /// 起動時・終了時に呼ばれるプラグイン
    /// </summary>
    public abstract class EventWatcherPlugin : Plugin
    {
        public abstract void OnLoaded();

        public abstract void OnUnloading();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId)
        {
            Name = name;
            DeveloperId = developerId;
        }

        public string Name { get; }

        public string DeveloperId { get; }

        public string DisplayName { get; set; }
    }

    /// <summary>
    /// 文字列リソースのファイル名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StringsAttribute : Attribute
    {
        public StringsAttribute(string file) { File = file; }

        public string File { get; }
    }

    /// <summary>
    /// リボンのレイアウト（XAML）のファイル名
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RibbonLayoutAttribute : Attribute
    {
        public RibbonLayoutAttribute(string xaml) { Xaml = xaml; }

        public string Xaml { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RibbonTabAttribute : Attribute
    {
        public RibbonTabAttribute(string id) { Id = id; }

        public string Id { get; }
    }

    /// <summary>
    /// リボンのボタン（コマンドID）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CommandAttribute : Attribute
    {
        public CommandAttribute(string id) { Id = id; }

        public string Id { get; }

        public string Icon { get; set; }

        public string LargeIcon { get; set; }

        public bool CanToggle { get; set; }

        public string DisplayName { get; set; }
    }
}
