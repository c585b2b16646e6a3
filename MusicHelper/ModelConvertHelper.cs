/*
 * Maps DataTable rows to plain objects and back through reflection, pairing public properties with
 * columns of the same name. DataTableToList builds one object per row through Row2Model.
 * ListToDataTable creates one column per public property, typed with the underlying type when the
 * property is Nullable, and adds one row per item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace MusicHelper
{
    /// <summary>
    /// 实体与DataTable互转：每个公共属性对应一个同名列
    /// </summary>
    public class ModelConvertHelper<T> where T : new()
    {
        public static List<T> DataTableToList(DataTable dt)
        {
            var helper = new ModelConvertHelper<T>();
            // Row2Model is an instance method, so a throwaway helper instance supplies it; rows
            // are converted in table order.
            return dt.Rows.Cast<DataRow>().Select(helper.Row2Model<T>).ToList();
        }

        public TModel Row2Model<TModel>(DataRow row) where TModel : new()
        {
            var model = new TModel();
            // Only writable properties with a matching column are set; other columns are ignored,
            // and unmatched properties keep what new TModel() gave them.
            // DataColumnCollection.Contains matches names without regard to case.
            foreach (var p in typeof(TModel).GetProperties().Where(p => p.CanWrite && row.Table.Columns.Contains(p.Name)))
            {
                var value = row[p.Name];
                // Convert.ChangeType cannot target Nullable<T>, so an int? property is converted
                // as int.
                var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (value == DBNull.Value)
                {
                    value = null;
                }
                else if (!type.IsInstanceOfType(value))
                {
                    // For example, a long 5 in the column becomes int 5 for an int property; a
                    // value ChangeType cannot convert throws here, for instance
                    // InvalidCastException, FormatException or OverflowException.
                    value = Convert.ChangeType(value, type);
                }
                p.SetValue(model, value);
            }
            return model;
        }

        public DataTable ListToDataTable<TModel>(List<TModel> list)
        {
            var props = typeof(TModel).GetProperties();
            var dt = new DataTable(typeof(TModel).Name);
            foreach (var p in props)
            {
                // DataTable columns cannot have a Nullable<T> type, so int? becomes an int column
                // and null values are stored as DBNull below.
                dt.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }
            foreach (var item in list)
            {
                // Values are taken in the same property order used to create the columns, so each
                // value lands in its own column.
                dt.Rows.Add(props.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            }
            return dt;
        }
    }
}
