/*
 * Gives the creative table for a library key, built from the ECreative column enum and the
 * MCreative properties through LocalDB.GetTable.
 */
using Elrotix.Model;
using Elrotix.Model.QH360Data;
using Miredor.Common;

namespace Elrotix.Bll.QH360
{
    /// <summary>
    /// 创意
    /// </summary>
    public static class BCreative
    {
        public static MyDataTable Table(DBKey key)
        {
            return LocalDB.GetTable(key, typeof(ECreative), typeof(MCreative));
        }
    }
}
