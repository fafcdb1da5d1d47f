/*
 * Adapts a WinForms BindingManagerBase to IDataProvider so callers can step through rows with
 * MoveNext and read Current and column descriptors. A beforeFirst flag sits in front of the
 * manager's own position, so Position reports -1 and the first MoveNext does not advance.
 * ListChanged events from the source's IBindingList, whether direct or reached through
 * IListSource, are passed on as DataChanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using ComponentModel = System.ComponentModel;
using DravoTec.WinForms.DataProviders;

namespace DravoTec.WinForms.DataProviders
{
    internal class BindingManagerProvider : IDataProvider
    {
		private BindingManagerBase bindingManager;
		/// <summary>
		/// Stays true until a MoveNext finds rows or Position is set to zero or more; while it is
		/// true, Position reports -1.
		/// </summary>
		private bool beforeFirst;
		private object dataSource;
		private ComponentModel.ListChangedEventHandler listChangedHandler;
		private DataChangedEventHandler dataChangedHandler;
		
		public BindingManagerProvider(BindingManagerBase manager, object source)
		{
			bindingManager = manager;
			beforeFirst = true;
			dataSource = source;
			listChangedHandler = new ComponentModel.ListChangedEventHandler(OnListChanged);
			// Subscription happens only here, so a source that is neither an IBindingList nor an
			// IListSource yielding one never raises DataChanged.
			ComponentModel.IBindingList bindingList = GetBindingList();
			if (bindingList != null)
			{
				bindingList.ListChanged += listChangedHandler;
			}
		}
		
		private ComponentModel.IBindingList GetBindingList()
		{
			if (dataSource == null)
			{
				return null;
			}
			ComponentModel.IBindingList bindingList = dataSource as ComponentModel.IBindingList;
			if (bindingList == null)
			{
				ComponentModel.IListSource listSource = dataSource as ComponentModel.IListSource;
				if (listSource == null)
				{
					return null;
				}
				System.Collections.IList list = listSource.GetList();
				return list as ComponentModel.IBindingList;
			}
			return bindingList;
		}

		ComponentModel.PropertyDescriptorCollection IDataProvider.GetItemProperties()
        {
            ComponentModel.PropertyDescriptorCollection properties = bindingManager.GetItemProperties();
			// With no properties, the item itself becomes the single column "this", typed as the
			// current item's runtime type, because TypedDescriptor.GetValue returns the item
			// unchanged.
			if (properties.Count <= 0)
			{
				return new ComponentModel.PropertyDescriptorCollection(new ComponentModel.PropertyDescriptor[]{new TypedDescriptor("this", bindingManager.Current.GetType())});
			}
			return properties;
        }
		
		object IDataProvider.Current
		{
			
			get {
			return bindingManager.Current;}
		}
		
        int IDataProvider.Position
		{
			get {
				if (beforeFirst)
				{
					return -1;
				}
				return bindingManager.Position;
			}
			set {
				// A negative value parks the manager at 0 but restores the before-first state;
				// setting -1 gives manager Position 0 and reported Position -1.
				bindingManager.Position = System.Math.Max(value, 0);
				beforeFirst = value < 0;
			}
		}
		
		int IDataProvider.Count
		{
			
			get {
			return bindingManager.Count;}
		}
		
		bool IDataProvider.MoveNext()
		{
			// The first call only clears the flag and leaves the manager where it is, so that row
			// is read first; with Count 0 the flag stays set and false is returned.
			if (beforeFirst)
			{
				beforeFirst = bindingManager.Count == 0;
				return !beforeFirst;
			}
			if (bindingManager.Position == bindingManager.Count - 1)
			{
				return false;
			}
			bindingManager.Position += 1;
			return true;
		}

        DataProviderFlags IDataProvider.Flags {
            get { return DravoTec.WinForms.Internal.DataProviderFlags.ColumnNames | DravoTec.WinForms.Internal.DataProviderFlags.DelayReadToBind | DravoTec.WinForms.Internal.DataProviderFlags.ChangedEvent; }
        }
		
		private void OnListChanged(object sender, ComponentModel.ListChangedEventArgs e)
		{
			DataChanged();
		}
		
		private void DataChanged()
		{
			if (dataChangedHandler != null)
			{
				dataChangedHandler(this, new DataChangedEventArgs());
			}
		}
		
		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add { dataChangedHandler = (DataChangedEventHandler) Delegate.Combine(dataChangedHandler, value); }
			remove { dataChangedHandler = (DataChangedEventHandler) Delegate.Remove(dataChangedHandler, value); }
		}
    }
}
