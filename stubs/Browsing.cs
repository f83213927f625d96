// Stand-in for the engineering system's framework (browsing, filters, generic browser), not the real product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml;
using Siemens.Automation.Basics;
using Siemens.Automation.Basics.Browsing;
using Siemens.Automation.Basics.DataBinding;

namespace Siemens.Automation.Basics.Browsing
{
    public enum BrowsableCollectionBehavior
    {
        None,
    }

    public interface IBrowsable
    {
        IBrowsableTypeInfo GetBrowsableType();
        IBrowsableCollection GetRelatedObjects(string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, string[] preloadAttributes, BrowsableCollectionBehavior collectionBehavior);
        bool IsDeleted { get; }
        bool IsLink { get; }
        bool SupportsMultiRelationQuery { get; }
    }

    public interface IBrowsableTypeInfo
    {
        string TypeName { get; }
        IBrowsableTypeInfo[] GetBaseTypes();
        ImageResource GetIcon();
        MultiLanguageString GetLocalizedAttributeName(string attributeName);
        MultiLanguageString GetLocalizedTypeName(bool plural);
        string GetNameOfNameAttribute();
    }

    public interface IBrowsingSorter : IComparer<IBrowsable> { }

    public interface IBrowsableCollection : ICollection
    {
        IBrowsable this[int index] { get; }
        void ApplySorter(IBrowsingSorter sorter);
    }

    public class BrowsableCollection : IBrowsableCollection
    {
        private readonly List<IBrowsable> m_Items = new List<IBrowsable>();

        public IBrowsable this[int index] { get { return m_Items[index]; } }

        public int Count { get { return m_Items.Count; } }

        public bool IsSynchronized { get { return false; } }

        public object SyncRoot { get { return m_Items; } }

        public void Add(IBrowsable item) { m_Items.Add(item); }

        /// <summary>
        /// Adds all items of the collection; with checkDuplicates those already held are left out.
        /// </summary>
        public void Add(ICollection items, bool checkDuplicates)
        {
            foreach (IBrowsable item in items)
            {
                if (!checkDuplicates || !m_Items.Contains(item)) m_Items.Add(item);
            }
        }

        public void RemoveAt(int index) { m_Items.RemoveAt(index); }

        public void ApplySorter(IBrowsingSorter sorter) { m_Items.Sort(sorter); }

        public void CopyTo(Array array, int index) { ((ICollection)m_Items).CopyTo(array, index); }

        public IEnumerator GetEnumerator() { return m_Items.GetEnumerator(); }
    }

    public interface IExpressionTreeGenerator
    {
        object AndOperation(object leftOperand, object rightOperand);
        object ConstantOperation(object value);
        object ContainsOperation(string attributeName, object value, bool ignoreCase);
        object EqualsOperation(string attributeName, object value, bool ignoreCase);
        object NotOperation(object operand);
    }

    public interface IBrowsingFilter
    {
        bool MatchesFilter(IBrowsable browsable);
        object GetExpressionTree(IExpressionTreeGenerator generator);
    }

    public abstract class BrowsingFilter : IBrowsingFilter
    {
        bool IBrowsingFilter.MatchesFilter(IBrowsable browsable) { return MatchesFilter(browsable); }

        protected abstract bool MatchesFilter(IBrowsable browsable);

        public abstract object GetExpressionTree(IExpressionTreeGenerator generator);

        /// <summary>
        /// The attribute value of a browsable that offers its properties.
        /// </summary>
        protected static string AttributeOf(IBrowsable browsable, string attributeName)
        {
            IPropertyContainer container = (browsable as IServiceProvider)?.GetService(typeof(IPropertyContainer)) as IPropertyContainer;
            return container?[attributeName]?.PropertyValue?.ToString();
        }
    }

    public class EqualsFilter : BrowsingFilter
    {
        public EqualsFilter(string attributeName, object value, bool ignoreCase)
        {
            AttributeName = attributeName;
            Value = value;
            IgnoreCase = ignoreCase;
        }

        public string AttributeName { get; }
        public object Value { get; }
        public bool IgnoreCase { get; }

        protected override bool MatchesFilter(IBrowsable browsable)
        {
            return string.Equals(AttributeOf(browsable, AttributeName), Value?.ToString(),
                IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public override object GetExpressionTree(IExpressionTreeGenerator generator)
        {
            return generator.EqualsOperation(AttributeName, Value, IgnoreCase);
        }
    }

    public class ContainsFilter : BrowsingFilter
    {
        private readonly string m_AttributeName;
        private readonly string m_Text;
        private readonly bool m_IgnoreCase;

        public ContainsFilter(string attributeName, string text, bool ignoreCase)
        {
            m_AttributeName = attributeName;
            m_Text = text;
            m_IgnoreCase = ignoreCase;
        }

        protected override bool MatchesFilter(IBrowsable browsable)
        {
            string value = AttributeOf(browsable, m_AttributeName) ?? string.Empty;
            return value.IndexOf(m_Text, m_IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        public override object GetExpressionTree(IExpressionTreeGenerator generator)
        {
            return generator.ContainsOperation(m_AttributeName, m_Text, m_IgnoreCase);
        }
    }

    public class AndFilter : BrowsingFilter
    {
        private readonly IBrowsingFilter m_Left;
        private readonly IBrowsingFilter m_Right;

        public AndFilter(IBrowsingFilter left, IBrowsingFilter right)
        {
            m_Left = left;
            m_Right = right;
        }

        protected override bool MatchesFilter(IBrowsable browsable)
        {
            return m_Left.MatchesFilter(browsable) && m_Right.MatchesFilter(browsable);
        }

        public override object GetExpressionTree(IExpressionTreeGenerator generator)
        {
            return generator.AndOperation(m_Left.GetExpressionTree(generator), m_Right.GetExpressionTree(generator));
        }
    }

    public class NotFilter : BrowsingFilter
    {
        private readonly IBrowsingFilter m_Operand;

        public NotFilter(IBrowsingFilter operand)
        {
            m_Operand = operand;
        }

        protected override bool MatchesFilter(IBrowsable browsable)
        {
            return !m_Operand.MatchesFilter(browsable);
        }

        public override object GetExpressionTree(IExpressionTreeGenerator generator)
        {
            return generator.NotOperation(m_Operand.GetExpressionTree(generator));
        }
    }
}

namespace Siemens.Automation.CommonServices
{
    public interface ICommandProcessor { }

    public interface IGenericBrowser
    {
        void InitBrowser(string browserId);
        void ResetViewScope();
        void DefineViewScope(params string[] viewScopes);
        IBrowsableCollection GetChildren(IBrowsable parent, BrowsableCollectionBehavior collectionBehavior);
        IBrowsableCollection GetChildren(IBrowsable parent, StringDictionary namedFilterValues, BrowsableCollectionBehavior collectionBehavior);
    }

    public interface IGenericBrowserBrowsingExtension
    {
        IBrowsableCollection GetAdditionalChildren(IBrowsable parent, string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, IBrowsableCollection targetCollection);
        IBrowsableCollection GetChildren(IBrowsable parent, string[] relationNames, IBrowsingFilter filter, IBrowsingSorter sorter, BrowsableCollectionBehavior collectionBehavior);
        bool SupportsMultiRelationQuery { get; }
    }

    /// <summary>
    /// Follows the relations that a browse configuration (an XML text that a plug-in embeds as "browserId.xml")
    /// names for a node's browsable type under the defined view scopes, asking the node itself first and the
    /// configuration's extension DLC otherwise; a relation's filter is made from the named filter values.
    /// </summary>
    public class GenericBrowser : DlcBase, IGenericBrowser
    {
        private readonly List<string> m_ViewScopes = new List<string>();
        private XmlDocument m_Configuration;

        public void InitBrowser(string browserId)
        {
            string resource = browserId + ".xml";
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assembly.IsDynamic && assembly.GetManifestResourceNames().Contains(resource))
                {
                    m_Configuration = new XmlDocument();
                    using (Stream stream = assembly.GetManifestResourceStream(resource))
                    {
                        m_Configuration.Load(stream);
                    }
                    return;
                }
            }
            throw new InvalidOperationException("No browse configuration " + resource);
        }

        public void ResetViewScope() { m_ViewScopes.Clear(); }

        public void DefineViewScope(params string[] viewScopes) { m_ViewScopes.AddRange(viewScopes); }

        public IBrowsableCollection GetChildren(IBrowsable parent, BrowsableCollectionBehavior collectionBehavior)
        {
            return GetChildren(parent, null, collectionBehavior);
        }

        public IBrowsableCollection GetChildren(IBrowsable parent, StringDictionary namedFilterValues, BrowsableCollectionBehavior collectionBehavior)
        {
            BrowsableCollection children = new BrowsableCollection();
            XmlElement browsing = m_Configuration.DocumentElement;
            string typeName = parent.GetBrowsableType().TypeName;
            foreach (XmlElement relation in browsing.SelectNodes("node[@type='" + typeName + "']/relation"))
            {
                if (!InScope(relation))
                {
                    continue;
                }
                string[] relationNames = { relation.GetAttribute("name") };
                IBrowsingFilter filter = null;
                string filterName = relation.GetAttribute("filter");
                if (filterName.Length > 0 && namedFilterValues != null && namedFilterValues.ContainsKey(filterName))
                {
                    XmlElement definition = (XmlElement)browsing.SelectSingleNode("filter[@name='" + filterName + "']");
                    filter = new EqualsFilter(definition.GetAttribute("attribute"), namedFilterValues[filterName], false);
                }
                IBrowsableCollection found = parent.GetRelatedObjects(relationNames, filter, null, null, collectionBehavior);
                if (found == null)
                {
                    IGenericBrowserBrowsingExtension extension = WorkingContext.DlcManager.Load(browsing.GetAttribute("extension")) as IGenericBrowserBrowsingExtension;
                    found = extension.GetChildren(parent, relationNames, filter, null, collectionBehavior);
                }
                if (found != null)
                {
                    children.Add(found, false);
                }
            }
            return children;
        }

        private bool InScope(XmlElement relation)
        {
            string[] except = relation.GetAttribute("except").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return relation.GetAttribute("scopes").Split(' ').Any(m_ViewScopes.Contains) && !except.Any(m_ViewScopes.Contains);
        }
    }
}
