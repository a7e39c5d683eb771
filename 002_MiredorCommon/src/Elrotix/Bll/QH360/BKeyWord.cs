/*
 * Reads and updates keyword rows in a library's local keyword table. Each lookup runs
 * LocalDB.Query with a single equality condition and takes the first matching row. Update writes a
 * chosen subset of an MKeyWord's properties back into the row found by KeyWorduuid, then saves the
 * file.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elrotix.Model;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.QH360
{
    /// <summary>
    /// 关键词
    /// </summary>
    public static class BKeyWord
    {
        /// <summary>
        /// Default column set for a price-only update, used by Update when no explicit columns are
        /// given.
        /// </summary>
        private static readonly EKeyWord[] PriceColumns = { EKeyWord.Price, EKeyWord.PriceBackup, EKeyWord.PriceTag };

        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(EKeyWord), typeof(MKeyWord));
        }

        /// <summary>
        /// 按关键词ID取关键词，只取 columns 中的列（为空时取全部）；没有时返回空
        /// </summary>
        public static MKeyWord GetMKeyWord(DBKey key, long keywordId, EKeyWord[] columns)
        {
            // KeywordId is matched as text. Pasted keywords all carry ID 0 until uploaded, so
            // looking up 0 returns whichever of them comes first.
            DataRow row = LocalDB.Query(Table(key), LocalDB.Where(EKeyWord.KeywordId, keywordId), null).FirstOrDefault();
            if (row == null)
            {
                return null;
            }
            MKeyWord model = LocalDB.ToModel<MKeyWord>(row);
            if (columns == null)
            {
                return model;
            }
            MKeyWord result = new MKeyWord();
            // Only the listed properties are copied into a fresh MKeyWord. GetProperty is
            // case-sensitive here, so each enum member name must match a property name exactly.
            foreach (EKeyWord column in columns)
            {
                System.Reflection.PropertyInfo property = typeof(MKeyWord).GetProperty(column.ToString());
                property.SetValue(result, property.GetValue(model));
            }
            return result;
        }

        /// <summary>
        /// 按标识取关键词；没有时返回空
        /// </summary>
        public static MKeyWord GetListByUuid(DBKey key, string keyworduuid)
        {
            DataRow row = LocalDB.Query(Table(key), LocalDB.Where(EKeyWord.KeyWorduuid, keyworduuid), null).FirstOrDefault();
            return row == null ? null : LocalDB.ToModel<MKeyWord>(row);
        }

        /// <summary>
        /// 按标识更新关键词的 columns 列。columns 为空时：isPrice 为 true 只写价格、线上价格和价格标记，否则写全部列。
        /// </summary>
        public static void Update(DBKey key, MKeyWord keyword, EKeyWord[] columns, bool isPrice)
        {
            MyDataTable table = Table(key);
            DataRow row = LocalDB.Query(table, LocalDB.Where(EKeyWord.KeyWorduuid, keyword.KeyWorduuid), null).FirstOrDefault();
            // A keyword with no local row is ignored without a message, and nothing is saved.
            if (row == null)
            {
                return;
            }
            // With columns null and isPrice true, Update writes Price, PriceBackup and PriceTag.
            // With columns null and isPrice false, names stays null, so SetRow writes every
            // column.
            IEnumerable<EKeyWord> names = columns ?? (isPrice ? PriceColumns : null);
            lock (table.Table)
            {
                LocalDB.SetRow(row, keyword, names == null ? null : names.Select(c => c.ToString()));
            }
            // The save runs after the lock is released; Save takes the same table lock again.
            LocalDB.Save(table);
        }
    }
}
