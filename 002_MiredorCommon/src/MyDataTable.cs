/*
 * Wraps a DataTable so that swapping the table reference and running queries on it both happen
 * under Monitor locks. The Table property guards the reference with a private lock object. Select
 * and Compute read the current table once, then lock on that table instance for the query.
 * Implicit conversions let a DataTable and a MyDataTable be used in place of each other, and both
 * sides refer to the same table instance.
 */
using System.Data;
using System.Threading;

namespace Miredor.Common
{
    public class MyDataTable
    {
        /// <summary>
        /// Guards only reads and writes of the table field, while queries lock on the table object
        /// instead.
        /// </summary>
        object syncRoot;
        DataTable table;
        public DataTable Table
        {
            get
            {
                DataTable current;
                object lockObject;
                // The reference is read under the lock, so a later setter call does not change the
                // instance already returned.
                Monitor.Enter(lockObject = this.syncRoot);
                try
                {
                    current = this.table;
                }
                finally
                {
                    Monitor.Exit(lockObject);
                }
                return current;
            }
            set
            {
                object lockObject;
                Monitor.Enter(lockObject = this.syncRoot);
                try
                {
                    this.table = value;
                }
                finally
                {
                    Monitor.Exit(lockObject);
                }
            }
        }
        public MyDataTable()
        {
            this.table = new DataTable();
            this.syncRoot = new object();
        }
        public MyDataTable(DataTable atable)
        {
            this.table = new DataTable();
            // This must be set before the Table setter runs on the next line, because
            // Monitor.Enter throws ArgumentNullException for a null lock object.
            this.syncRoot = new object();
            // The given table replaces the empty one, so the caller and the wrapper share it. A
            // null argument leaves Table null, and later queries then throw in Monitor.Enter.
            this.Table = atable;
        }
        public static implicit operator MyDataTable(DataTable atable)
        {
            return new MyDataTable(atable);
        }
        public static implicit operator DataTable(MyDataTable atable)
        {
            return atable.Table;
        }
        public DataRow[] Select()
        {
            DataRow[] result;
            object lockObject;
            // Locking the DataTable itself only serializes with code that locks that same
            // instance, not with the Table setter.
            Monitor.Enter(lockObject = this.Table);
            try
            {
                // The query runs on the table that was locked, even if Table was replaced since.
                result = ((DataTable)lockObject).Select();
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }
        public DataRow[] Select(string filterExpression)
        {
            DataRow[] result;
            object lockObject;
            Monitor.Enter(lockObject = this.Table);
            try
            {
                result = ((DataTable)lockObject).Select(filterExpression);
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }
        public DataRow[] Select(string filterExpression, string sort)
        {
            DataRow[] result;
            object lockObject;
            Monitor.Enter(lockObject = this.Table);
            try
            {
                result = ((DataTable)lockObject).Select(filterExpression, sort);
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }
        public DataRow[] Select(string filterExpression, string sort, DataViewRowState recordStates)
        {
            DataRow[] result;
            object lockObject;
            Monitor.Enter(lockObject = this.Table);
            try
            {
                result = ((DataTable)lockObject).Select(filterExpression, sort, recordStates);
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }
        /// <summary>
        /// Evaluates an aggregate over the rows that match filter; for example, "Sum(Price)" with
        /// filter "Qty &gt; 0" over matching prices 2 and 3 returns 5.
        /// </summary>
        public object Compute(string expression, string filter)
        {
            object result;
            object lockObject;
            Monitor.Enter(lockObject = this.Table);
            try
            {
                result = ((DataTable)lockObject).Compute(expression, filter);
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }
    }
}
