/*
 * Checks that MyDataTable's Select and Compute act on whichever DataTable it currently holds, and
 * that converting to and from DataTable keeps the same instance.
 */
using System.Data;
using Miredor.Common;
using Xunit;

namespace Miredor.Common.Tests
{
    public class MyDataTableTests
    {
        static DataTable NewTable(params int[] prices)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Price", typeof(int));
            foreach (int price in prices)
            {
                table.Rows.Add(price);
            }
            return table;
        }

        [Fact]
        public void SelectAndComputeFollowTheTableItHolds()
        {
            MyDataTable holder = new MyDataTable(NewTable(1, 5, 9));
            // Prices 5 and 9 pass the filter, and the DESC sort below puts 9 first.
            Assert.Equal(2, holder.Select("Price > 2").Length);
            Assert.Equal(9, holder.Select("", "Price DESC")[0]["Price"]);
            // SUM over an Int32 column comes back as a long, hence 15L, while MAX below keeps the
            // column's int type.
            Assert.Equal(15L, holder.Compute("SUM(Price)", ""));

            holder.Table = NewTable(7);
            Assert.Single(holder.Select());
            Assert.Equal(7, holder.Compute("MAX(Price)", null));

            MyDataTable converted = NewTable(2, 3);
            DataTable back = converted;
            Assert.Same(converted.Table, back);
            Assert.Equal(5L, converted.Compute("SUM(Price)", "Price >= 2"));
        }
    }
}
