/*
 * Keeps each entity table in memory once per file path and stores it as a DiffGram XML file.
 * GetTable builds the schema from a column enum and an entity type through CreateTable, reads any
 * existing file, and caches the result in Tables under SyncRoot. Later calls with the same path
 * return the same MyDataTable. Rows are converted to and from entities by matching property names
 * to column names while ignoring case; enums are stored as ints and other class-typed values as
 * JSON text. Query, Match and Where filter and sort rows in memory, and Insert and Delete lock the
 * DataTable itself before calling Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Elrotix.Model;
using Elrotix.Model.Enum;
using Miredor.Common;
using Miredor.SemPro;

namespace Elrotix.Bll
{
    /// <summary>
    /// 本地数据。每个实体一个表，列为它的 E… 枚举的成员名，类型取同名实体属性；
    /// 每个表存为数据目录下一个 XML 文件。账户结构按账户ID分目录，竞价数据全程序一个目录。
    /// 文件保留行的原始值（DiffGram），本地修改可以还原为下载时的内容。
    /// </summary>
    public static class LocalDB
    {
        #region 字段
        /// <summary>
        /// Cache keyed by the full file path, so each file maps to one shared MyDataTable for the
        /// life of the process unless Delete(DBKey) drops it.
        /// </summary>
        private static readonly Dictionary<string, MyDataTable> Tables = new Dictionary<string, MyDataTable>();
        /// <summary>
        /// Guards only the Tables dictionary and folder deletion; row edits lock the individual
        /// DataTable instead.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Key in DataTable.ExtendedProperties that holds the path Save writes to.
        /// </summary>
        private const string FileProperty = "File";
        #endregion

        #region 表
        /// <summary>
        /// 竞价数据的库类型；其余类型是账户结构，Key 为账户ID
        /// </summary>
        public static bool IsBidding(DBType type)
        {
            // These four types share one folder whatever key.Key is; see GetFolder.
            return type == DBType.Bidding || type == DBType.Company || type == DBType.BoxBidding || type == DBType.BDBLocal;
        }

        /// <summary>
        /// 库的目录
        /// </summary>
        public static string GetFolder(DBKey key)
        {
            // An account key maps to DataPath plus its Key, while every bidding-type key maps to
            // DataPath\Bidding. Two bidding keys with the same column enum therefore resolve to
            // the same file and the same cached table.
            return Path.Combine(SEMConfig.DataPath, IsBidding(key.Type) ? "Bidding" : key.Key);
        }

        /// <summary>
        /// 取实体的表：columns 为列枚举，model 为实体类型
        /// </summary>
        public static MyDataTable GetTable(DBKey key, Type columns, Type model)
        {
            // The file name is the column enum's type name, so ECreative gives ECreative.xml. The
            // create step only runs if this path is not cached yet.
            return GetTable(Path.Combine(GetFolder(key), columns.Name + ".xml"), () => CreateTable(columns, model));
        }

        /// <summary>
        /// 取文件对应的表，第一次读取时按 create 建表并读入文件
        /// </summary>
        public static MyDataTable GetTable(string file, Func<DataTable> create)
        {
            // The whole lookup, create and read sequence runs under SyncRoot, so two threads
            // asking for the same file get one table.
            lock (SyncRoot)
            {
                MyDataTable table;
                if (!Tables.TryGetValue(file, out table))
                {
                    DataTable data = create();
                    // The path is stored before reading, so Save can find the file even for a
                    // table that started empty.
                    data.ExtendedProperties[FileProperty] = file;
                    // With no file yet, the table starts with the schema only, and Save writes the
                    // file for the first time.
                    if (File.Exists(file))
                    {
                        // Reads back the DiffGram that Save writes, restoring both current and
                        // original row values so RejectChanges can later return a row to its saved
                        // baseline.
                        data.ReadXml(file);
                    }
                    table = new MyDataTable(data);
                    Tables[file] = table;
                }
                return table;
            }
        }

        /// <summary>
        /// 保存表到文件
        /// </summary>
        public static void Save(MyDataTable table)
        {
            DataTable data = table.Table;
            // Locks the DataTable, which is the same object Insert, Delete and the business
            // classes lock while editing rows, so writing does not overlap those locked edits.
            lock (data)
            {
                string file = (string)data.ExtendedProperties[FileProperty];
                // Creates the account or Bidding folder on the first save; it does nothing when
                // the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // DiffGram mode writes original and current values plus row states, which lets
                // local changes be undone after a restart.
                data.WriteXml(file, XmlWriteMode.DiffGram);
            }
        }

        /// <summary>
        /// 删除库：关闭已读入的表并删除目录
        /// </summary>
        public static void Delete(DBKey key)
        {
            string folder = GetFolder(key);
            lock (SyncRoot)
            {
                // ToList takes a snapshot of the matching keys so the dictionary can be changed
                // inside the loop. Only tables whose file sits directly in this folder are
                // dropped.
                foreach (string file in Tables.Keys.Where(f => Path.GetDirectoryName(f) == folder).ToList())
                {
                    // After removal from the cache, the next GetTable rebuilds an empty table.
                    // MyDataTable instances that callers already hold are no longer tracked here.
                    Tables.Remove(file);
                }
                if (Directory.Exists(folder))
                {
                    // The recursive delete removes every table file of the library at once.
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// Builds the schema with one column per enum member name. Each column is typed from the
        /// entity property of the same name (ignoring case), or falls back to string when no such
        /// property exists.
        /// </summary>
        private static DataTable CreateTable(Type columns, Type model)
        {
            DataTable table = new DataTable(columns.Name);
            foreach (string name in System.Enum.GetNames(columns))
            {
                // isdelete is a computed column that is 1 when OnlineType holds the OnlineType.删除
                // value and 0 otherwise, so it follows the state without being stored separately.
                if (name == "isdelete")
                {
                    table.Columns.Add(name, typeof(int), "IIF(OnlineType=" + (int)QH360Enum.OnlineType.删除 + ",1,0)");
                    continue;
                }
                PropertyInfo property = GetProperty(model, name);
                // CellType maps, for example, an int? property to int, an enum to int and a List
                // property to string.
                table.Columns.Add(name, property == null ? typeof(string) : CellType(property.PropertyType));
            }
            return table;
        }
        #endregion

        #region 行与实体
        /// <summary>
        /// 行转为实体，属性名与列名相同（不分大小写）
        /// </summary>
        public static T ToModel<T>(DataRow row) where T : new()
        {
            T model = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = GetProperty(typeof(T), column.ColumnName);
                // Null cells and read-only properties are skipped, so those properties keep the
                // value new T() gave them. Columns with no matching property are ignored.
                if (property != null && property.CanWrite && !row.IsNull(column))
                {
                    property.SetValue(model, FromCell(row[column], property.PropertyType));
                }
            }
            return model;
        }

        /// <summary>
        /// 把实体的属性写入行的同名列；columns 为空时写全部列
        /// </summary>
        public static void SetRow(DataRow row, object model, IEnumerable<string> columns)
        {
            // A null columns list means every column of the table; the computed columns among them
            // are filtered out below.
            foreach (string name in columns ?? row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName))
            {
                DataColumn column = row.Table.Columns[name];
                PropertyInfo property = GetProperty(model.GetType(), name);
                // Skips names the table or model lacks, and computed columns such as isdelete,
                // which cannot be assigned.
                if (column == null || property == null || column.Expression.Length > 0)
                {
                    continue;
                }
                object value = property.GetValue(model);
                // A null property value becomes DBNull. Any other value goes through ToCell, so
                // enums become ints and class values become JSON.
                row[column] = value == null ? DBNull.Value : ToCell(value);
            }
        }

        /// <summary>
        /// 新增一行并保存
        /// </summary>
        public static void Insert(MyDataTable table, object model)
        {
            lock (table.Table)
            {
                // Every column is filled from the model before the row joins the table, and the
                // save happens after the lock is released.
                DataRow row = table.Table.NewRow();
                SetRow(row, model, null);
                table.Table.Rows.Add(row);
            }
            Save(table);
        }

        /// <summary>
        /// 删除满足条件的行并保存
        /// </summary>
        public static void Delete(MyDataTable table, Func<DataRow, bool> match)
        {
            lock (table.Table)
            {
                // ToList collects the matches first, because removing rows from the collection
                // while enumerating it would fail.
                foreach (DataRow row in table.Table.Rows.Cast<DataRow>().Where(match).ToList())
                {
                    // Rows.Remove deletes and accepts in one step, so the row leaves no original
                    // in the DiffGram and cannot be restored.
                    table.Table.Rows.Remove(row);
                }
            }
            Save(table);
        }

        private static PropertyInfo GetProperty(Type model, string name)
        {
            // Looks up public instance properties ignoring case. A null model type yields null,
            // which callers treat as no property.
            return model == null ? null : model.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        private static Type CellType(Type type)
        {
            // Nullable types are unwrapped first, so int? and int give the same column type.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return typeof(int);
            }
            // Any other reference type except string is stored as JSON text; value types and
            // string keep their own type.
            return type.IsClass && type != typeof(string) ? typeof(string) : type;
        }

        private static object ToCell(object value)
        {
            // GetType on a boxed nullable returns the underlying type, so only the non-null
            // value's type matters here.
            Type type = value.GetType();
            if (type.IsEnum)
            {
                return Convert.ToInt32(value);
            }
            // For example, a List<string> value is serialised to JSON text, while an int or a
            // string passes through unchanged.
            return CellType(type) == typeof(string) && type != typeof(string) ? JsonSerializer.Serialize(value, type) : value;
        }

        private static object FromCell(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                // The stored int is turned back into the enum member with that value.
                return System.Enum.ToObject(type, Convert.ToInt32(value));
            }
            if (CellType(type) == typeof(string) && type != typeof(string))
            {
                // Reverses the JSON step of ToCell for class-typed properties.
                return JsonSerializer.Deserialize((string)value, type);
            }
            // Other values are converted to the property type, for example a long cell into an int
            // property.
            return Convert.ChangeType(value, type);
        }
        #endregion

        #region 查询
        /// <summary>
        /// 按条件筛选并排序
        /// </summary>
        public static List<DataRow> Query(MyDataTable table, List<SqlWhere> wheres, List<SqlSort> sorts)
        {
            // A null wheres list keeps every row. Filtering stays lazy until ToList at the end.
            IEnumerable<DataRow> rows = table.Select().Where(row => wheres == null || Match(row, wheres));
            IOrderedEnumerable<DataRow> ordered = null;
            foreach (SqlSort sort in sorts ?? new List<SqlSort>())
            {
                string name = sort.ColumnName;
                // name is declared inside the loop, so each key selector keeps its own column.
                // Null cells become null, which Comparer<object>.Default orders before any value
                // when sorting ascending.
                Func<DataRow, object> cell = row => row.IsNull(name) ? null : row[name];
                // The first sort key starts the ordering and later keys only break ties, so sorts
                // apply in list order.
                if (ordered == null)
                {
                    ordered = sort.Order == Order.ASC ? rows.OrderBy(cell, Comparer<object>.Default) : rows.OrderByDescending(cell, Comparer<object>.Default);
                }
                else
                {
                    ordered = sort.Order == Order.ASC ? ordered.ThenBy(cell, Comparer<object>.Default) : ordered.ThenByDescending(cell, Comparer<object>.Default);
                }
            }
            // With no sorts, the rows keep the order that table.Select() gave them.
            return (ordered ?? rows).ToList();
        }

        /// <summary>
        /// 选出的行组成一个新表，结构同原表
        /// </summary>
        public static DataTable ToTable(MyDataTable table, IEnumerable<DataRow> rows)
        {
            // Clone copies the schema and table name but no rows. ImportRow then carries over each
            // row's values, original version and state.
            DataTable result = table.Table.Clone();
            foreach (DataRow row in rows)
            {
                result.ImportRow(row);
            }
            return result;
        }

        /// <summary>
        /// 按一列等于某值的条件
        /// </summary>
        public static List<SqlWhere> Where(object column, object value)
        {
            // column is usually an enum member, so ToString yields its name; for example,
            // EKeyWord.KeywordId gives KeywordId.
            return new List<SqlWhere> { new SqlWhere { ColumnName = column.ToString(), Search = SearchSign.EqualTo, Value = value } };
        }

        /// <summary>
        /// 行是否满足条件：条件依次按各自的连接符与前面的结果合并
        /// </summary>
        public static bool Match(DataRow row, List<SqlWhere> wheres)
        {
            bool result = true;
            for (int i = 0; i < wheres.Count; i++)
            {
                bool value = Match(row, wheres[i]);
                // The first condition's Connection is ignored, and each later condition joins the
                // running result from left to right with no precedence. For example, true, then
                // false with Or, then false with And gives (true || false) && false = false.
                if (i == 0)
                {
                    result = value;
                }
                else
                {
                    result = wheres[i].Connection == ConnectionSign.Or ? result || value : result && value;
                }
            }
            return result;
        }

        private static bool Match(DataRow row, SqlWhere where)
        {
            if (where.Search == SearchSign.Brackets)
            {
                // A bracket with no inner conditions matches every row; otherwise its inner list
                // is evaluated as one unit.
                return where.Wheres == null || where.Wheres.Count == 0 || Match(row, where.Wheres);
            }
            if (!row.Table.Columns.Contains(where.ColumnName))
            {
                // A condition on an unknown column never matches.
                return false;
            }
            // Null cells compare as empty text, so EqualTo with a null or empty Value matches
            // them.
            string cell = row.IsNull(where.ColumnName) ? string.Empty : Text(row[where.ColumnName]);
            switch (where.Search)
            {
                case SearchSign.SearchIn:
                    // A non-string enumerable Value matches when any element's text equals the
                    // cell; for example, {"12","34"} matches a cell of 34. A plain value falls
                    // back to text equality.
                    return where.Value is IEnumerable && !(where.Value is string)
                        ? ((IEnumerable)where.Value).Cast<object>().Any(v => Text(v) == cell)
                        : Text(where.Value) == cell;
                case SearchSign.SearchLikeString:
                    // SQL-style wildcards become a regex. For Value %ab_, escaping leaves % and _
                    // as they are, giving ^.*ab.$, which is matched ignoring case against the
                    // whole cell.
                    string pattern = "^" + Regex.Escape(Text(where.Value)).Replace("%", ".*").Replace("_", ".") + "$";
                    return Regex.IsMatch(cell, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                default:
                    // EqualTo and every other sign compare the two values as text.
                    return Text(where.Value) == cell;
            }
        }

        private static string Text(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Enums are compared by their integer value, so a condition with an enum Value matches
            // the int that ToCell stored.
            return value is System.Enum ? Convert.ToInt32(value).ToString() : Convert.ToString(value);
        }
        #endregion
    }
}
