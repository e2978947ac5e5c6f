/*
 * Remembers which ListBox was last navigated and which row inside it, both as the bound item and
 * as its index. A box's containers can be regenerated, so later the right ListBoxItem can be found
 * again. The single static Memento is replaced whenever UpdateMemento runs. RelocateContainer
 * reads it and first rebuilds it if it belongs to a different box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Evnelia.Services.WindowsSystem
{
	/// <summary>
	/// 
	/// If you are Binding one Dicitionary<string, AnyObj> 
	/// in ListBox[ListBoxItem	(Key, Value: AnyObj), ListBoxItem	(Key, Value: AnyObj),ListBoxItem	(Key, Value: AnyObj), ...],
	/// then you can NOT find a exectly AnyObj instance by AnyObj after this ListBunding.KeyValues is modifed.
	/// since a new KeyValue instance is created and it will make the Funcion: obList.IndexOf( reallyinAnyObjInstance ) alwayse return -1 ......
	/// This Idea is to re-consist the "Me(ListBox)" and the "ElementToLocate" to find  a new ListBoxItem  .
	/// 
	/// </summary>
	public class Navigated_ListBox_Memento
	{
		public ListBox Me { get; set; }

		public bool IsMe(IInputElement stranger)
		{
			if (Me == null)
			{
				return false;
			}
			return Me == stranger;
		}

		public int NavigatedIndex { get; set; }

		public Object NavigatedItem { get; set; }



		/// <summary>
		/// Memento therefore starts as an empty instance and is never null; with Me null, IsMe
		/// answers false for everything.
		/// </summary>
		static Navigated_ListBox_Memento()
		{
			Memento = new Navigated_ListBox_Memento();
		}

		public static Navigated_ListBox_Memento Memento
		{
			get;
			private set;
		}

		public static void UpdateMemento(ListBoxItem container)
		{
			// A container that no ListBox owns leaves the previous memento unchanged.
			ListBox _parentBox = ItemsControl.ItemsControlFromItemContainer(container) as ListBox;
			if (_parentBox == null)
			{
				return;
			}
			Memento = new Navigated_ListBox_Memento()
			{
				Me = _parentBox,
				NavigatedIndex = _parentBox.ItemContainerGenerator.IndexFromContainer(container),
				NavigatedItem = container.DataContext
			};
		}

		public static void UpdateMemento(ListBox parent)
		{
			if (parent == null)
			{
				return;
			}
			Memento = new Navigated_ListBox_Memento()
			{
				Me = parent
			};
			if (parent.HasItems)
			{
				// With no selection (SelectedIndex -1) the first row is remembered. Example:
				// SelectedIndex 4 gives index 4; with none selected the index is 0.
				Memento.NavigatedIndex = parent.SelectedIndex != -1 ? parent.SelectedIndex : 0;
				if (parent.ItemContainerGenerator != null)
				{
					// ContainerFromIndex gives null for rows that have no generated container yet,
					// and then NavigatedItem stays null and only the index is kept.
					var container = parent.ItemContainerGenerator.ContainerFromIndex(Memento.NavigatedIndex) as ListBoxItem;
					if (container != null)
					{
						Memento.NavigatedItem = container.DataContext;
					}
				}
			}
			else
			{
				Memento.NavigatedIndex = -1;
			}
		}
	}

	public static class Navigated_ListBox_Memento_Ext
	{
		/// <summary>
		/// this Method cannot cover the Nested Object, or Value Type
		/// </summary>
		/// <param name="parentBox"></param>
		/// <returns></returns>
		public static ListBoxItem RelocateContainer(this ListBox parentBox)
		{
			if (parentBox == null)
			{
				return null;
			}
			ListBoxItem result = null;
			// A memento for some other box is discarded and rebuilt from this box's current
			// selection.
			if (!Navigated_ListBox_Memento.Memento.IsMe(parentBox))
			{
				Navigated_ListBox_Memento.UpdateMemento(parentBox);
			}
			var _memento = Navigated_ListBox_Memento.Memento;

			var _itemContainerGenerator = _memento.Me.ItemContainerGenerator;

			//Find Item by Item ( Object_by_Refrence )
			if (_memento.NavigatedItem != null)
			{
				// Lookup by item first. If that item instance is no longer in the list, or has no
				// container, this yields null.
				result = _itemContainerGenerator.ContainerFromItem(_memento.NavigatedItem) as ListBoxItem;//new container
			}
			if (result == null)
			{
				//Find by Index
				var _navigatedIndex = (_memento.NavigatedIndex != -1) ? _memento.NavigatedIndex : 0;
				result = _itemContainerGenerator.ContainerFromIndex(_navigatedIndex) as ListBoxItem;
			}
			
			return result;
		}
	}
}
