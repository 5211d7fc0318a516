#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Windows.Forms;

using C1.Win.FlexGrid;

/// <summary>
/// Holds the grid's data source: one column per property of the list's items, one row per item,
/// kept in step with the list's ListChanged.
/// </summary>
internal class DataSourceHolder
{
    /// <summary>
    /// The bound list; null when the grid is unbound.
    /// </summary>
    internal IBindingList List;
    private PropertyDescriptorCollection properties;
    private readonly GridModel model;

    internal DataSourceHolder(GridModel model)
    {
        this.model = model;
    }

    internal void Bind(IBindingList list)
    {
        if (List != null)
            List.ListChanged -= OnListChanged;
        List = list;
        if (List == null)
            return;
        List.ListChanged += OnListChanged;
        properties = ListBindingHelper.GetListItemProperties(List);
        ColumnCollection cols = model.Columns;
        cols.Count = cols.Fixed + properties.Count;
        Rebuild();
        // Each column is captioned with its property's name in the last fixed row.
        for (int i = 0; i < properties.Count && model.Rows.Fixed > 0; i++)
            model.SetData(model.Rows.Fixed - 1, cols.Fixed + i, properties[i].Name);
    }

    /// <summary>
    /// True when the row shows a list item.
    /// </summary>
    internal bool HoldsItem(int r)
    {
        int item = r - model.Rows.Fixed;
        return List != null && item >= 0 && item < List.Count;
    }

    /// <summary>
    /// The property that the cell shows, or null when the cell is not bound.
    /// </summary>
    internal PropertyDescriptor GetProperty(int r, int c)
    {
        int col = c - model.Columns.Fixed;
        return HoldsItem(r) && col >= 0 && col < properties.Count ? properties[col] : null;
    }

    /// <summary>
    /// Writes a value to an item: text is converted to the property's type, and null resets
    /// the value where the property can (a data row's column becomes DBNull).
    /// </summary>
    internal static void SetValue(object item, PropertyDescriptor property, object value)
    {
        if (value == null && property.CanResetValue(item))
            property.ResetValue(item);
        else if (value != null || !Convert.IsDBNull(property.GetValue(item)))
        {
            if (value is string && !property.PropertyType.IsInstanceOfType(value))
                value = property.Converter.ConvertFromString((string)value);
            property.SetValue(item, value);
        }
        // Commits the change, which adds a data view's new row to its table.
        IEditableObject editable = item as IEditableObject;
        if (editable != null)
            editable.EndEdit();
    }

    private void Rebuild()
    {
        C1FlexGridBase grid = model.Owner;
        RowCollection rows = model.Rows;
        grid.Rebuilding = true;
        rows.Count = rows.Fixed;
        rows.Count = rows.Fixed + List.Count;
        grid.Rebuilding = false;
        grid.NewRowHandler.SyncNewRow();
    }

    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
        RowCollection rows = model.Rows;
        Row last = rows.LastRow();
        // Compares the data rows with the list, so an item reported twice (a data view reports its
        // new row again when it is committed) is inserted once.
        int dataRows = rows.Count - rows.Fixed - (last != null && last.IsNewRow ? 1 : 0);
        switch (e.ListChangedType)
        {
            case ListChangedType.ItemAdded:
                if (dataRows < List.Count)
                    rows.InsertRow(rows.Fixed + e.NewIndex, true, 0, 0);
                break;
            case ListChangedType.ItemDeleted:
                if (dataRows > List.Count)
                    rows.RemoveRow(rows.Fixed + e.NewIndex);
                break;
            case ListChangedType.ItemChanged:
                break;
            default:
                Rebuild();
                break;
        }
        model.Owner.Invalidate();
    }
}
