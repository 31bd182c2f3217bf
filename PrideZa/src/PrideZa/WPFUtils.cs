/*
 * Static helpers for a WPF desktop UI: opening the compiled help file, walking the visual tree up
 * or down, hit-testing tree and list controls, selecting a nested item in a TreeView, loading and
 * paginating FlowDocuments, and building two-column tables. Tree selection depends on
 * WaitForPriority, which pumps the current dispatcher so item containers exist before they are
 * searched. CollectionBinder is a small bindable holder for a string collection.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.IO;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using balticSD.WindowsMobile;
using WinForms = System.Windows.Forms;
using System.Windows.Markup;
using System.Xml;
using System.Windows.Threading;
using System.ComponentModel;

namespace PrideZa
{
    public class WPFUtils
    {
        /// <summary>
        /// A null page opens PrideZa.chm at its default page; otherwise the topic named by pageName
        /// is opened in the same file.
        /// </summary>
        public static void OpenHelp(string pageName)
        {
            if (pageName == null)
            {
                WinForms.Help.ShowHelp(null, "PrideZa.chm");
                return;
            }

            WinForms.Help.ShowHelp(null, "PrideZa.chm", WinForms.HelpNavigator.Topic, pageName);
        }
        
        /// <summary>
        /// Climbs visual parents until an element's runtime type equals ancestorType exactly, so
        /// subclasses do not match. Returns the element itself if it already matches, and null once
        /// the root is passed.
        /// </summary>
        public static DependencyObject GetParentOfType(DependencyObject dependencyObject, Type ancestorType)
        {
            if (dependencyObject == null)
                return null;

            if (dependencyObject.GetType() == ancestorType)
                return dependencyObject;

            return GetParentOfType(VisualTreeHelper.GetParent(dependencyObject), ancestorType);
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant assignable to TChild in
        /// child order, or null if there is none. The starting object itself is never tested.
        /// </summary>
        public static TChild FindVisualChild<TChild>(DependencyObject obj) where TChild : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is TChild)
                    return (TChild)child;
                else
                {
                    TChild childItem = FindVisualChild<TChild>(child);
                    if (childItem != null)
                        return childItem;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the DataContext of the hit element only when it is a T. For any other hit it
        /// returns default(T), which is null for reference types.
        /// </summary>
        public static T GetItemAtLocation<T>(System.Windows.Controls.TreeView tree, System.Windows.Point location)
        {
            T returnValue = default(T);
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(tree, location);
            if (hitTestResult.VisualHit is FrameworkElement)
            {
                object item = (hitTestResult.VisualHit as FrameworkElement).DataContext;
                if (item is T)
                    returnValue = (T)item;
            }
            return returnValue;
        }

        /// <summary>
        /// Hit-tests the point, then walks up from the hit visual to the enclosing ListBoxItem. The
        /// result is null when the point is not over an item.
        /// </summary>
        public static ListBoxItem GetElementFromPoint(ListBox box, System.Windows.Point point)
        {
            DependencyObject hit = VisualTreeHelper.HitTest(box, point).VisualHit;
            return GetParentOfType(hit, typeof(ListBoxItem)) as ListBoxItem;

        }

        /// <summary>
        /// Items that do not implement Core.INestable become null, so the search returns false
        /// without touching the tree.
        /// </summary>
        public static bool SetSelectedItem(System.Windows.Controls.TreeView treeView, object item)
        {
            return SetSelected(treeView, treeView, item as Core.INestable);
        }        

        /// <summary>
        /// Depth-first search that matches items by ID rather than by reference. Each node that
        /// does not match is expanded so its children get containers, and it stays expanded whether
        /// or not the target is found below it.
        /// </summary>
        private static bool SetSelected(System.Windows.Controls.TreeView treeView, ItemsControl parentControl, Core.INestable itemToSelect)
        {
            if (parentControl == null || itemToSelect == null)
                return false;

            TreeViewItem containerNode;
            foreach (Core.INestable node in parentControl.Items)
            {
                containerNode = parentControl.ItemContainerGenerator.ContainerFromItem(node) as TreeViewItem;

                // try to get the element
                if (node.ID == itemToSelect.ID)
                {
                    containerNode.IsSelected = true;
                    return true;
                }

                // if we have not found it keep going down            
                containerNode.IsExpanded = true;
                // Expanding only requests child containers. Updating layout and then pumping the
                // dispatcher down to Background priority lets the generator create them before the
                // recursive call reads ContainerFromItem.
                treeView.UpdateLayout();
                WaitForPriority(DispatcherPriority.Background);
                if (SetSelected(treeView, containerNode, itemToSelect))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the whole file into memory before parsing. The caller's object becomes the
        /// DataContext so bindings inside the markup resolve against it.
        /// </summary>
        public static FlowDocument LoadFlowDocument(string xamlPath, object dataContext)
        {
            string xamlContents = string.Empty;
            using (StreamReader sr = new StreamReader(xamlPath))
            {
                xamlContents = sr.ReadToEnd();
            }

            XmlTextReader xmlReader = new XmlTextReader(new StringReader(xamlContents));
            // With no resolver, the reader does not fetch external resources referenced by the
            // markup.
            xmlReader.XmlResolver = null;
            FlowDocument doc = XamlReader.Load(xmlReader) as FlowDocument;
            doc.DataContext = dataContext;
            return doc;
        }

        public static DocumentPaginator GetPagedDocument(FlowDocument doc, Size pageSize)
        {
            IDocumentPaginatorSource idpSource = doc as IDocumentPaginatorSource;
            if (doc == null)
                throw new ArgumentNullException("doc", "Document can't be used a pagination source");

            //use a paginator wrapper that allows us to give it a custom page size
            //that will be used to paginate the document content
            return new DocumentPaginatorWrapper(
                idpSource.DocumentPaginator,
                pageSize,
                new Size(2, 2));

        }

        /// <summary>
        /// The first row of items is styled as a header, bold and centred. For example,
        /// [("Field","Value"), ("Name","Bob")] gives a bold header row "Field | Value" and one
        /// plain row. An empty collection yields a table with two columns and no row group.
        /// </summary>
        public static Table GenerateFlowTable(ICollection<KeyValuePair<string, string>> items)
        {
            Table table = new Table();
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            table.CellSpacing = 0;

            if (items.Count > 0)
            {
                TableRowGroup group = new TableRowGroup();
                table.RowGroups.Add(group);

                foreach (var item in items)
                {
                    TableRow row = new TableRow();
                    TableCell col1 = new TableCell(new Paragraph(new Run(item.Key)));
                    TableCell col2 = new TableCell(new Paragraph(new Run(item.Value)));
                    row.Cells.Add(col1);
                    row.Cells.Add(col2);
                    group.Rows.Add(row);
                }

                group.Rows[0].FontWeight = FontWeights.Bold;
                group.Rows[0].Cells[0].TextAlignment = TextAlignment.Center;
                group.Rows[0].Cells[1].TextAlignment = TextAlignment.Center;
            }

            return table;
        }

        /// <summary>
        /// Queues an operation at the given priority that ends a nested frame, then runs a nested
        /// message loop. The loop returns only after all queued work of higher priority has been
        /// processed.
        /// </summary>
        internal static void WaitForPriority(DispatcherPriority priority)
        {
            //create new nested/chained DispatcherFrame
            DispatcherFrame frame = new DispatcherFrame();
            // DispatcherFrame exit lets stop this loop
            // set Continue == false to stop
            DispatcherOperation oper = Dispatcher.CurrentDispatcher.BeginInvoke(
                  priority, new DispatcherOperationCallback(ExitFrameOperation), frame);
            // pump the dispatcher
            Dispatcher.PushFrame(frame);
            // If the frame ended before the queued operation ran, the operation is aborted so it
            // cannot clear Continue on the frame later.
            if (oper.Status != DispatcherOperationStatus.Completed)
                oper.Abort();
        }
        
        /// <summary>
        /// Dispatcher callback; its argument must be the DispatcherFrame passed to BeginInvoke.
        /// </summary>
        private static object ExitFrameOperation(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }

        /// <summary>
        /// Bindable holder for a string collection that starts empty. Assigning through Collection
        /// raises PropertyChanged so bound views pick up the new instance.
        /// </summary>
        public class CollectionBinder : INotifyPropertyChanged
        {
            private ObservableCollection<string> collection = new ObservableCollection<string>();
            public ObservableCollection<string> Collection
            {
                get { return collection; }
                set
                {
                    collection = value;
                    OnPropertyChanged("Collection");
                }
            }

            /// <summary>
            /// Replaces the collection without raising PropertyChanged, unlike the property setter.
            /// </summary>
            public void SetCollection(ObservableCollection<string> collection)
            {
                this.collection = collection;
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string strPropertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }

            #endregion
        }
    }
}
