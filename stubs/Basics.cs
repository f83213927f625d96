// Stand-in for the engineering system's framework (working context, DLC manager, texts), not the real product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;

namespace Siemens.Automation.Basics
{
    public interface IWorkingContext
    {
        IDlcManager DlcManager { get; }
    }

    public interface IWorkingContextProvider
    {
        IWorkingContext WorkingContext { get; }
    }

    public enum PreDetachResults
    {
        Success,
        CanDetach,
        CannotDetach,
    }

    public interface IDlc
    {
        bool Attach(IWorkingContext workingContext);
        PreDetachResults CanUnload { get; }
        string ClassName { get; }
        IDlc Clone(IWorkingContext workingContext);
        void Detach();
        void PostAttach();
        void PreDetach();
        IWorkingContext WorkingContext { get; }
    }

    public interface IDlcManager
    {
        IDlc Load(string className);
        IDlc Load(string className, bool shared);
        IEnumerable<IDlc> Load(DlcLoadFilter filter);
        void Unload(IDlc dlc);
    }

    public class DlcLoadFilter
    {
        public string[] InterfaceIds { get; set; }
    }

    public class DlcManagerException : Exception
    {
        public DlcManagerException(string message) : base(message) { }
    }

    public class WorkingContext : IWorkingContext
    {
        public WorkingContext()
        {
            DlcManager = new DlcManager(this);
        }

        public IDlcManager DlcManager { get; }
    }

    /// <summary>
    /// Creates the DLCs by their class names, from the loaded assemblies or the plug-in assembly named like the class.
    /// </summary>
    public class DlcManager : IDlcManager
    {
        private readonly IWorkingContext m_WorkingContext;
        private readonly Dictionary<string, IDlc> m_Loaded = new Dictionary<string, IDlc>();

        internal DlcManager(IWorkingContext workingContext)
        {
            m_WorkingContext = workingContext;
        }

        public IDlc Load(string className)
        {
            return Load(className, true);
        }

        public IDlc Load(string className, bool shared)
        {
            IDlc dlc;
            if (shared && m_Loaded.TryGetValue(className, out dlc))
            {
                return dlc;
            }
            Type type = FindType(className);
            if (type == null)
            {
                throw new DlcManagerException("DLC not found: " + className);
            }
            dlc = (IDlc)Activator.CreateInstance(type, true);
            if (!dlc.Attach(m_WorkingContext))
            {
                throw new DlcManagerException("Attach failed: " + className);
            }
            dlc.PostAttach();
            if (shared)
            {
                m_Loaded[className] = dlc;
            }
            return dlc;
        }

        public IEnumerable<IDlc> Load(DlcLoadFilter filter)
        {
            return DlcTypes()
                .Where(t => t.GetInterfaces().Any(i => filter.InterfaceIds.Contains(i.FullName)))
                .Select(t => Load(t.FullName))
                .ToList();
        }

        public void Unload(IDlc dlc)
        {
            dlc.PreDetach();
            dlc.Detach();
            foreach (string key in m_Loaded.Where(x => x.Value == dlc).Select(x => x.Key).ToList())
            {
                m_Loaded.Remove(key);
            }
        }

        private static Type FindType(string className)
        {
            Type type = DlcTypes().FirstOrDefault(t => t.FullName == className);
            if (type != null)
            {
                return type;
            }
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                if (className.StartsWith(Path.GetFileNameWithoutExtension(file) + "."))
                {
                    Assembly.LoadFrom(file);
                }
            }
            return DlcTypes().FirstOrDefault(t => t.FullName == className);
        }

        private static IEnumerable<Type> DlcTypes()
        {
            Assembly framework = typeof(IDlc).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == framework || a.GetReferencedAssemblies().Any(n => n.Name == framework.GetName().Name))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IDlc).IsAssignableFrom(t));
        }
    }

    /// <summary>
    /// The stand-in's common part of its own DLCs.
    /// </summary>
    public abstract class DlcBase : IDlc
    {
        public IWorkingContext WorkingContext { get; private set; }

        public virtual bool Attach(IWorkingContext workingContext)
        {
            WorkingContext = workingContext;
            return true;
        }

        public virtual PreDetachResults CanUnload { get { return PreDetachResults.CanDetach; } }

        public string ClassName { get { return GetType().FullName; } }

        public IDlc Clone(IWorkingContext workingContext) { return null; }

        public void Detach() { }

        public void PostAttach() { }

        public void PreDetach() { }
    }

    /// <summary>
    /// A text, looked up in the string table of the given resource type when one is given.
    /// </summary>
    public class MultiLanguageString
    {
        private readonly string m_Text;

        public MultiLanguageString(string text)
        {
            m_Text = text;
        }

        public MultiLanguageString(string key, Type resourceType)
        {
            m_Text = new ResourceManager(resourceType).GetString(key) ?? key;
        }

        public override string ToString() { return m_Text; }
    }

    public class ImageResource
    {
        public ImageResource(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Siemens.Automation.Basics.Extensions
{
    public static class BasicsExtensions
    {
        public static T FoundOrNull<T>(IEnumerable items, Predicate<T> predicate) where T : class
        {
            return items.OfType<T>().FirstOrDefault(x => predicate(x));
        }
    }
}

namespace Siemens.Automation.Basics.Synchronizer
{
    /// <summary>
    /// Runs the calls handed to it one after another, in the order they came, away from the caller's thread.
    /// </summary>
    public class ThreadSynchronizer : DlcBase, ISynchronizeInvoke
    {
        private readonly object m_Lock = new object();
        private Task m_Last = Task.FromResult<object>(null);

        public bool InvokeRequired { get { return true; } }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            lock (m_Lock)
            {
                Task<object> next = m_Last.ContinueWith(_ => method.DynamicInvoke(args));
                m_Last = next;
                return next;
            }
        }

        public object EndInvoke(IAsyncResult result)
        {
            return ((Task<object>)result).Result;
        }

        public object Invoke(Delegate method, object[] args)
        {
            return EndInvoke(BeginInvoke(method, args));
        }
    }
}
