/*
 * Acts as the design-time host of the screen designer. The constructor registers it, with a new
 * SelectionService, as IDesignerHost, IContainer, IComponentChangeService and
 * ITypeDescriptorFilterService in the given service container. Every service lookup, from the host
 * or from a component's site, is answered by that container. Add sites each component with a
 * DesignSite and creates its designer, the first component becoming the root, and Remove undoes
 * these steps. Open transactions are kept in a list whose count is the nesting depth, and
 * HostTransaction reports commit or cancel back to CloseTransaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Hosts the designed page: it sites the controls, keeps their designers, runs transactions
    /// and change notifications, and answers IMFDesignerHost through the designer window that
    /// owns the service container (the window the IUIService shows its dialogs on). A control
    /// whose designer the runtime lacks (Mono has no UserControlDocumentDesigner or
    /// ButtonBaseDesigner) gets the plain DocumentDesigner or ControlDesigner.
    /// </summary>
    public class DesignerHost : IDesignerHost, IContainer, IComponentChangeService, ITypeDescriptorFilterService, IMFDesignerHost
    {
        /// <summary>
        /// Shared with the sites: DesignSite.GetService falls back to host.GetService, which reads
        /// from here.
        /// </summary>
        private IServiceContainer serviceContainer;
        /// <summary>
        /// Kept in the order of adding. Add and Remove both check membership first, so a component
        /// is never listed twice.
        /// </summary>
        private List<IComponent> components = new List<IComponent>();
        /// <summary>
        /// Only components that received a designer have an entry here; Remove disposes the
        /// designer and drops the entry.
        /// </summary>
        private Dictionary<IComponent, IDesigner> designers = new Dictionary<IComponent, IDesigner>();
        /// <summary>
        /// Open transactions, oldest first; the last one supplies TransactionDescription.
        /// </summary>
        private List<DesignerTransaction> transactions = new List<DesignerTransaction>();
        /// <summary>
        /// The first component added. It is cleared when removed, so the next Add makes a new root.
        /// </summary>
        private IComponent rootComponent;

        public DesignerHost(IServiceContainer ServiceContainer)
        {
            serviceContainer = ServiceContainer;
            // Registered before any component is added, so designers initialized in Add can
            // already find the host and its services through their site.
            serviceContainer.AddService(typeof(IDesignerHost), this);
            serviceContainer.AddService(typeof(IContainer), this);
            serviceContainer.AddService(typeof(IComponentChangeService), this);
            serviceContainer.AddService(typeof(ITypeDescriptorFilterService), this);
            serviceContainer.AddService(typeof(ISelectionService), new SelectionService(this));
        }

        #region IDesignerHost Members

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed;
        public event DesignerTransactionCloseEventHandler TransactionClosing;
        public event EventHandler TransactionOpened;
        public event EventHandler TransactionOpening;

        /// <summary>
        /// Adds the format commands the designers did not bring, then tells the designers the
        /// surface is active.
        /// </summary>
        public void Activate()
        {
            IMenuCommandService menuService = (IMenuCommandService)GetService(typeof(IMenuCommandService));
            // Without a menu command service the layout commands are skipped, but Activated is
            // still raised.
            if (menuService != null)
            {
                LayoutCommandSet.AddTo(this, menuService);
            }
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        public IComponent CreateComponent(Type ComponentClass)
        {
            return CreateComponent(ComponentClass, null);
        }

        public IComponent CreateComponent(Type ComponentClass, string Name)
        {
            // Activator.CreateInstance needs a public parameterless constructor. The new component
            // is sited and given its designer before it is returned.
            IComponent component = (IComponent)Activator.CreateInstance(ComponentClass);
            Add(component, Name);
            return component;
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        public DesignerTransaction CreateTransaction(string Description)
        {
            // TransactionOpening fires before the transaction exists and TransactionOpened after
            // it is counted, so InTransaction is already true in Opened handlers.
            if (TransactionOpening != null)
            {
                TransactionOpening(this, EventArgs.Empty);
            }
            DesignerTransaction transaction = new HostTransaction(this, Description);
            transactions.Add(transaction);
            if (TransactionOpened != null)
            {
                TransactionOpened(this, EventArgs.Empty);
            }
            return transaction;
        }

        public void DestroyComponent(IComponent Component)
        {
            // Removal comes first, so the designer is disposed and the site cleared while the
            // component is still intact.
            Remove(Component);
            Component.Dispose();
        }

        public IDesigner GetDesigner(IComponent Component)
        {
            IDesigner designer;
            if (Component != null && designers.TryGetValue(Component, out designer))
            {
                return designer;
            }
            return null;
        }

        public Type GetType(string TypeName)
        {
            // A registered type resolution service takes precedence; otherwise Type.GetType
            // resolves the name.
            ITypeResolutionService typeResolver = (ITypeResolutionService)GetService(typeof(ITypeResolutionService));
            if (typeResolver != null)
            {
                return typeResolver.GetType(TypeName);
            }
            return Type.GetType(TypeName);
        }

        public IContainer Container
        {
            get { return this; }
        }

        public bool InTransaction
        {
            get { return transactions.Count > 0; }
        }

        public bool Loading
        {
            // Always false; LoadComplete is never raised by this class either.
            get { return false; }
        }

        public IComponent RootComponent
        {
            get { return rootComponent; }
        }

        public string RootComponentClassName
        {
            get { return rootComponent == null ? null : rootComponent.GetType().FullName; }
        }

        public string TransactionDescription
        {
            // Null with no open transaction; otherwise the description of the most recently opened
            // one, which may itself be null.
            get { return transactions.Count == 0 ? null : transactions[transactions.Count - 1].Description; }
        }

        #endregion

        /// <summary>
        /// Open transactions, nested ones included; while the outermost one closes the count is
        /// still 1.
        /// </summary>
        public int TransactionCount
        {
            get { return transactions.Count; }
        }

        /// <summary>
        /// Destroys every designed control except the page itself.
        /// </summary>
        public void DestroyAll()
        {
            // Iterates over a copy because DestroyComponent removes entries from the list being
            // walked.
            List<IComponent> all = new List<IComponent>(components);
            foreach (IComponent component in all)
            {
                if (component != rootComponent)
                {
                    DestroyComponent(component);
                }
            }
        }

        private void CloseTransaction(DesignerTransaction Transaction, bool Commit)
        {
            // The transaction is removed only after both events, so the last-transaction flag is
            // true while the count is still 1. With two nested transactions, closing the inner one
            // passes false and closing the outer one passes true.
            DesignerTransactionCloseEventArgs e = new DesignerTransactionCloseEventArgs(Commit, transactions.Count == 1);
            if (TransactionClosing != null)
            {
                TransactionClosing(this, e);
            }
            if (TransactionClosed != null)
            {
                TransactionClosed(this, e);
            }
            // Removes this exact transaction, wherever it sits in the list.
            transactions.Remove(Transaction);
        }

        /// <summary>
        /// DesignerTransaction calls OnCommit or OnCancel when the caller commits or cancels. Both
        /// hand the transaction back to the host with the matching commit flag.
        /// </summary>
        private class HostTransaction : DesignerTransaction
        {
            private DesignerHost host;

            public HostTransaction(DesignerHost Host, string Description) : base(Description)
            {
                host = Host;
            }

            protected override void OnCommit()
            {
                host.CloseTransaction(this, true);
            }

            protected override void OnCancel()
            {
                host.CloseTransaction(this, false);
            }
        }

        #region IContainer Members

        public void Add(IComponent Component)
        {
            Add(Component, null);
        }

        /// <summary>
        /// The first component added becomes the root and gets the root designer.
        /// </summary>
        public void Add(IComponent Component, string Name)
        {
            // Null and already-contained components are ignored and raise no events.
            if (Component == null || components.Contains(Component))
            {
                return;
            }
            // A component sited in another container is taken out of it first, so it belongs to
            // one container at a time.
            if (Component.Site != null && Component.Site.Container != this)
            {
                Component.Site.Container.Remove(Component);
            }
            // An explicit Name wins, then a non-empty Control.Name, then the name creation
            // service. With none of these the site name stays null.
            if (Name == null)
            {
                INameCreationService nameService = (INameCreationService)GetService(typeof(INameCreationService));
                if (Component is Control && !string.IsNullOrEmpty(((Control)Component).Name))
                {
                    Name = ((Control)Component).Name;
                }
                else if (nameService != null)
                {
                    Name = nameService.CreateName(this, Component.GetType());
                }
            }

            if (ComponentAdding != null)
            {
                ComponentAdding(this, new ComponentEventArgs(Component));
            }
            // The site is set before the designer is created, so Initialize can reach services
            // through it.
            Component.Site = new DesignSite(this, Component, Name);
            components.Add(Component);

            IDesigner designer;
            if (rootComponent == null)
            {
                rootComponent = Component;
                // The root asks for an IRootDesigner, falling back to DocumentDesigner.
                designer = TypeDescriptor.CreateDesigner(Component, typeof(IRootDesigner));
                if (designer == null)
                {
                    designer = new DocumentDesigner();
                }
            }
            else
            {
                designer = TypeDescriptor.CreateDesigner(Component, typeof(IDesigner));
                // A non-control component without a designer gets none and no entry in designers.
                if (designer == null && Component is Control)
                {
                    designer = new ControlDesigner();
                }
            }
            if (designer != null)
            {
                designers[Component] = designer;
                designer.Initialize(Component);
            }

            // Raised last, once the component is sited, listed and has its designer.
            if (ComponentAdded != null)
            {
                ComponentAdded(this, new ComponentEventArgs(Component));
            }
        }

        public void Remove(IComponent Component)
        {
            // Null or unknown components are ignored.
            if (Component == null || !components.Contains(Component))
            {
                return;
            }
            if (ComponentRemoving != null)
            {
                ComponentRemoving(this, new ComponentEventArgs(Component));
            }
            IDesigner designer;
            // The designer is disposed while the component still has its site.
            if (designers.TryGetValue(Component, out designer))
            {
                designers.Remove(Component);
                designer.Dispose();
            }
            components.Remove(Component);
            Component.Site = null;
            if (Component == rootComponent)
            {
                rootComponent = null;
            }
            if (ComponentRemoved != null)
            {
                ComponentRemoved(this, new ComponentEventArgs(Component));
            }
        }

        public ComponentCollection Components
        {
            // A snapshot, so later adds and removes do not change it.
            get { return new ComponentCollection(components.ToArray()); }
        }

        public void Dispose()
        {
            // The root goes last, after every other component, so the other designers are disposed
            // before the root designer.
            DestroyAll();
            if (rootComponent != null)
            {
                DestroyComponent(rootComponent);
            }
        }

        #endregion

        #region IServiceContainer Members

        public void AddService(Type ServiceType, object ServiceInstance)
        {
            serviceContainer.AddService(ServiceType, ServiceInstance);
        }

        public void AddService(Type ServiceType, object ServiceInstance, bool Promote)
        {
            serviceContainer.AddService(ServiceType, ServiceInstance, Promote);
        }

        public void AddService(Type ServiceType, ServiceCreatorCallback Callback)
        {
            serviceContainer.AddService(ServiceType, Callback);
        }

        public void AddService(Type ServiceType, ServiceCreatorCallback Callback, bool Promote)
        {
            serviceContainer.AddService(ServiceType, Callback, Promote);
        }

        public void RemoveService(Type ServiceType)
        {
            serviceContainer.RemoveService(ServiceType);
        }

        public void RemoveService(Type ServiceType, bool Promote)
        {
            serviceContainer.RemoveService(ServiceType, Promote);
        }

        public object GetService(Type ServiceType)
        {
            return serviceContainer.GetService(ServiceType);
        }

        #endregion

        #region IComponentChangeService Members

        public event ComponentEventHandler ComponentAdded;
        public event ComponentEventHandler ComponentAdding;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentEventHandler ComponentRemoved;
        public event ComponentEventHandler ComponentRemoving;
        public event ComponentRenameEventHandler ComponentRename;

        /// <summary>
        /// Only raises the event; changes are not tied to the open transaction.
        /// </summary>
        public void OnComponentChanged(object Component, MemberDescriptor Member, object OldValue, object NewValue)
        {
            if (ComponentChanged != null)
            {
                ComponentChanged(this, new ComponentChangedEventArgs(Component, Member, OldValue, NewValue));
            }
        }

        public void OnComponentChanging(object Component, MemberDescriptor Member)
        {
            if (ComponentChanging != null)
            {
                ComponentChanging(this, new ComponentChangingEventArgs(Component, Member));
            }
        }

        #endregion

        #region ITypeDescriptorFilterService Members

        // The designers add and shadow design-time properties (Locked, Visible...) here.
        public bool FilterAttributes(IComponent Component, IDictionary Attributes)
        {
            // The component's designer pre-filters and then post-filters. Returning true tells the
            // type descriptor the filtered result may be cached.
            IDesignerFilter filter = GetDesigner(Component) as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterAttributes(Attributes);
                filter.PostFilterAttributes(Attributes);
            }
            return true;
        }

        public bool FilterEvents(IComponent Component, IDictionary Events)
        {
            IDesignerFilter filter = GetDesigner(Component) as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterEvents(Events);
                filter.PostFilterEvents(Events);
            }
            return true;
        }

        public bool FilterProperties(IComponent Component, IDictionary Properties)
        {
            IDesignerFilter filter = GetDesigner(Component) as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterProperties(Properties);
                filter.PostFilterProperties(Properties);
            }
            return true;
        }

        #endregion

        #region IMFDesignerHost Members

        /// <summary>
        /// Null when no IUIService is registered or its dialog owner window is not a
        /// frmScreenDesigner. The members below use it directly, so they expect that window to be
        /// present.
        /// </summary>
        private frmScreenDesigner Designer
        {
            get
            {
                IUIService uiService = (IUIService)GetService(typeof(IUIService));
                return uiService == null ? null : uiService.GetDialogOwnerWindow() as frmScreenDesigner;
            }
        }

        public Control.ControlCollection ControlCollection
        {
            // Casts the root to Control; before any component is added the root is null.
            get { return ((Control)rootComponent).Controls; }
        }

        public MFPageView CurrentPageView
        {
            get { return Designer.CurrentPageView; }
        }

        public MFPage CurrentPage
        {
            get { return Designer.CurrentPage; }
        }

        public MFScreenLayout CurrentLayout
        {
            get { return Designer.CurrentLayout; }
        }

        public void PropertiesChanged(Control Control)
        {
            Designer.PropertiesChanged(Control);
        }

        public List<Control> CurrentSelection
        {
            get { return Designer.CurrentSelection; }
        }

        public LibraryTask Task
        {
            // The Task of the designer's Task.
            get { return Designer.Task.Task; }
        }

        #endregion

        /// <summary>
        /// Ties a designed control to the host; services are the host's.
        /// </summary>
        private class DesignSite : ISite, IDictionaryService
        {
            private DesignerHost host;
            private IComponent component;
            private string name;
            /// <summary>
            /// Created on the first SetValue; until then GetValue and GetKey return null.
            /// </summary>
            private Hashtable dictionary;

            public DesignSite(DesignerHost Host, IComponent Component, string Name)
            {
                host = Host;
                component = Component;
                name = Name;
            }

            public IComponent Component
            {
                get { return component; }
            }

            public IContainer Container
            {
                get { return host; }
            }

            public bool DesignMode
            {
                get { return true; }
            }

            public string Name
            {
                get { return name; }
                set
                {
                    // Assigning the same name raises nothing. Otherwise ComponentRename is raised
                    // after the new name is stored, with the old and new names.
                    if (value == name)
                    {
                        return;
                    }
                    string oldName = name;
                    name = value;
                    if (host.ComponentRename != null)
                    {
                        host.ComponentRename(host, new ComponentRenameEventArgs(component, oldName, value));
                    }
                }
            }

            public object GetService(Type ServiceType)
            {
                // The site itself serves IDictionaryService; every other request goes to the host.
                if (ServiceType == typeof(IDictionaryService))
                {
                    return this;
                }
                return host.GetService(ServiceType);
            }

            public object GetKey(object Value)
            {
                if (dictionary != null)
                {
                    // A linear scan using object.Equals. When several keys hold equal values,
                    // which one is returned depends on the Hashtable's order.
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        if (object.Equals(entry.Value, Value))
                        {
                            return entry.Key;
                        }
                    }
                }
                return null;
            }

            public object GetValue(object Key)
            {
                // A missing key also gives null, as Hashtable's indexer does.
                return dictionary == null ? null : dictionary[Key];
            }

            public void SetValue(object Key, object Value)
            {
                if (dictionary == null)
                {
                    dictionary = new Hashtable();
                }
                // Storing null removes the key, so a null value and a missing one look the same to
                // GetValue.
                if (Value == null)
                {
                    dictionary.Remove(Key);
                }
                else
                {
                    dictionary[Key] = Value;
                }
            }
        }
    }
}
