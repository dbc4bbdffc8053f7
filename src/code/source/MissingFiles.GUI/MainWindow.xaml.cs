/*
 * Code-behind of the main window. It rebuilds the entries grid's columns so that there is one
 * checkbox column per target directory of the bundle shown in the grid. It follows both a change
 * of the grid's DataContext and changes to that bundle's TargetDirectories collection. A
 * double-click on a directory row asks the bundle view model to open that directory.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using MissingFiles.ViewModels.Explore;

namespace MissingFiles
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moves the collection subscription from the old bundle to the new one, so changes to a
        /// bundle no longer shown cannot rebuild the columns.
        /// </summary>
        private void EntriesGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DirectoryBundleExploreViewModel oldExplore = e.OldValue as DirectoryBundleExploreViewModel;
            if (oldExplore != null)
            {
                oldExplore.TargetDirectories.CollectionChanged -= TargetDirectories_CollectionChanged;
            }
            DirectoryBundleExploreViewModel newExplore = e.NewValue as DirectoryBundleExploreViewModel;
            if (newExplore != null)
            {
                newExplore.TargetDirectories.CollectionChanged += TargetDirectories_CollectionChanged;
            }
            CreateDirectoryColumns();
        }

        private void TargetDirectories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateDirectoryColumns();
        }

        private void CreateDirectoryColumns()
        {
            // Everything after the first column is removed, so repeated rebuilds never stack up
            // duplicate directory columns.
            while (EntriesGrid.Columns.Count > 1)
            {
                EntriesGrid.Columns.RemoveAt(1);
            }
            DirectoryBundleExploreViewModel explore = EntriesGrid.DataContext as DirectoryBundleExploreViewModel;
            if (explore == null)
            {
                return;
            }
            // Each column's checkbox binds to Availability[index] by position, so the row's
            // Availability must be indexable in the same order as TargetDirectories. With two
            // targets the bindings are "Availability[0]" and "Availability[1]".
            for (int index = 0; index < explore.TargetDirectories.Count; index++)
            {
                FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
                checkBox.SetBinding(ToggleButton.IsCheckedProperty,
                    new System.Windows.Data.Binding(string.Format("Availability[{0}]", index)));
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                column.Header = explore.TargetDirectories[index].Name;
                column.CellTemplate = new DataTemplate { VisualTree = checkBox };
                EntriesGrid.Columns.Add(column);
            }
        }

        /// <summary>
        /// Only rows whose view model is a directory entry react, and only when the grid is showing
        /// a bundle view model.
        /// </summary>
        private void EntryRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DirectoryEntryViewModel directoryEntry = ((DataGridRow) sender).DataContext as DirectoryEntryViewModel;
            DirectoryBundleExploreViewModel explore = EntriesGrid.DataContext as DirectoryBundleExploreViewModel;
            if (directoryEntry != null && explore != null)
            {
                explore.DirectorySelected(directoryEntry);
            }
        }
    }
}
