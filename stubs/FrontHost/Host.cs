// Stand-in for the host program, which is not on these machines: it holds delivery orders in
// memory, does the host's part of the plug-in API for them and creates the plug-in.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Resto.Front.Api;

namespace FrontHost
{
    public class Host : IPluginIntegrationService
    {
        private readonly string configsDirectory;
        private readonly string storageDirectory;

        /// <summary>Makes the host folder's configs and storage folders.</summary>
        public Host(string hostFolder, Operations operations, TextWriter logWriter)
        {
            configsDirectory = Directory.CreateDirectory(Path.Combine(hostFolder, "configs")).FullName;
            storageDirectory = Directory.CreateDirectory(Path.Combine(hostFolder, "storage")).FullName;
            Operations = operations;
            Log = new HostLog(logWriter);
        }

        public Operations Operations { get; }

        public HostLog Log { get; }

        public string GetConfigsDirectoryPath() => configsDirectory;

        public string GetDataStorageDirectoryPath() => storageDirectory;

        /// <summary>Hands the host's services to the plug-ins, then creates the plug-in class of the assembly.</summary>
        public IFrontPlugin Start(Assembly pluginAssembly)
        {
            PluginContext.Log = Log;
            PluginContext.Operations = Operations;
            PluginContext.Notifications = Operations.Notifications;
            PluginContext.Integration = this;
            PluginContext.Licensing = new Licensing();
            var pluginType = pluginAssembly.GetTypes().Single(type => typeof(IFrontPlugin).IsAssignableFrom(type) && !type.IsAbstract);
            return (IFrontPlugin)Activator.CreateInstance(pluginType);
        }

        /// <summary>Grants no licence; the plug-in asks for none.</summary>
        private sealed class Licensing : ILicensingService
        {
        }
    }

    /// <summary>Writes each message with its level, and the exception, to the writer.</summary>
    public class HostLog : ILog
    {
        private readonly TextWriter writer;

        public HostLog(TextWriter writer) => this.writer = TextWriter.Synchronized(writer);

        public void Info(string message) => writer.WriteLine($"[INFO] {message}");

        public void Warn(string message) => writer.WriteLine($"[WARN] {message}");

        public void Error(string message) => writer.WriteLine($"[ERROR] {message}");

        public void Error(string message, Exception exception) => writer.WriteLine($"[ERROR] {message}{Environment.NewLine}{exception}");
    }
}
