/*
 * Lets a data grid bind to a two-dimensional array row by row. ArrayRowAdapter stands for one row
 * of its parent ArrayAdapter's data array and, through ICustomTypeDescriptor, reports one
 * ArrayPropertyDescriptor per column. Each descriptor's GetValue and SetValue call back into the
 * row, which reads or writes the array cell at its row index and the descriptor's column index.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using FirstFloor.ModernUI;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Describes one column of the array: the type is the array's element type and the name is the
    /// column header.
    /// </summary>
    public class ArrayPropertyDescriptor : PropertyDescriptor
    {
        string name;
        Type type;
        int index;

        public ArrayPropertyDescriptor(string name, Type type, int index)
            : base(name, null)
        {
            this.name = name;
            this.type = type;
            this.index = index;
        }

        public override string DisplayName
        {
            get { return name; }
        }

        public override Type ComponentType
        {
            get { return typeof(ArrayRowAdapter); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return type; }
        }

        /// <summary>
        /// A failed read is shown to the user in a message box, and the cell then reads as null.
        /// </summary>
        public override object GetValue(object component)
        {
            try
            {
                return ((ArrayRowAdapter)component).GetColumn(index);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString()); //  just to be sure to notify corrupted user input
            }
            return null;
        }

        /// <summary>
        /// Write failures are swallowed here; ArrayRowAdapter.SetColumnValue already catches its
        /// own and keeps the text in error.
        /// </summary>
        public override void SetValue(object component,
            object value)
        {
            try
            {
                ((ArrayRowAdapter)component).SetColumnValue(index, value);
            }
            catch (Exception)
            {
            }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    class ArrayRowAdapter : ICustomTypeDescriptor, IEditableObject,
        IDataErrorInfo
    {
        internal ArrayRowAdapter(ArrayAdapter parent, int index, string header)
        {
            this.parent = parent;
            this.index = index;
            this.header = header;
        }

        /// <summary>
        /// The row index comes first and the column id second, matching the [row, column] layout
        /// that GetProperties assumes.
        /// </summary>
        internal object GetColumn(int id)
        {
            return parent.data.GetValue(index, id);
        }
        /// <summary>
        /// Array.SetValue throws when the value cannot be stored as the element type, for example a
        /// string into a double array. The message is kept in error and the cell keeps its old
        /// value.
        /// </summary>
        internal void SetColumnValue(int id, object value)
        {
            try
            {
                parent.data.SetValue(value, index, id);
            }
            catch (Exception ex)
            {
                error = ex.ToString();
            }
        }

        #region ICustomTypeDescriptor
        public TypeConverter GetConverter()
        {
            return null;
        }

        public EventDescriptorCollection
            GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        EventDescriptorCollection
            ICustomTypeDescriptor.GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        public string GetComponentName()
        {
            return null;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return parent;
        }

        public AttributeCollection GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        /// <summary>
        /// Builds descriptors from the array's shape: a double[5,3] gives three double properties
        /// named ColumnNames[0] to ColumnNames[2], so ColumnNames must hold at least as many names
        /// as there are columns. The attributes filter is not applied.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            int colCount = parent.data.GetLength(1);
            Type propertyType = parent.data.GetType().GetElementType();
            PropertyDescriptor[] props = new PropertyDescriptor[colCount];
            for (int colIndex = 0; colIndex < colCount; colIndex++)
            {
                props[colIndex] = new ArrayPropertyDescriptor(parent.ColumnNames[colIndex], propertyType, colIndex);
            }
            return new PropertyDescriptorCollection(props);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return GetProperties(null);
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public string GetClassName()
        {
            return GetType().Name;
        }
        #endregion

        /// <summary>
        /// Edits write straight into the array, so these methods are empty and CancelEdit cannot
        /// undo a change.
        /// </summary>
        public void EndEdit()
        {
        }

        public void CancelEdit()
        {
        }

        public void BeginEdit()
        {
        }


        /// <summary>
        /// Both IDataErrorInfo members return null, so the binding never sees a validation error
        /// for a row.
        /// </summary>
        public string this[string columnName]
        {
            get { return null; }
        }

        public string Error
        {
            get { return null; }
        }

        public int Index { get { return index; } }
        public string Header { get { return header; } }

        ArrayAdapter parent;
        int index;
        string error;
        string header;
    }
}
