/*
 * Keeps promotion accounts and agents in two local XML-backed tables under the Config folder of
 * the data directory. Each Table getter asks LocalDB for the table at a fixed file path and passes
 * a factory that builds the column schema. ToModelUser and SetRow map between a User row and a
 * ModelUser by the same column names, so the factory, the reads and the writes must stay in step.
 * GetDataRowFromFilter runs a DataTable.Select filter expression against the table.
 */
using System;
using System.Data;
using System.IO;
using Elrotix.Bll;
using Miredor.Common;
using Miredor.Model;
using Miredor.Model.ConfigDB;
using Miredor.SemPro;

namespace Miredor.BLL.ConfigDB
{
    /// <summary>
    /// 本地保存的推广账户
    /// </summary>
    public class BUser
    {
        /// <summary>
        /// 账户表，存放在数据目录的 Config 下
        /// </summary>
        public static MyDataTable Table
        {
            get
            {
                // The path is built from SEMConfig.DataPath at each access, so DataPath must
                // already hold its configured value; App.OnStartup sets it before the base startup
                // runs.
                return LocalDB.GetTable(Path.Combine(SEMConfig.DataPath, "Config", "User.xml"), () =>
                {
                    // These column names are the keys ToModelUser and SetRow index by; renaming
                    // one here makes the DataRow indexer throw ArgumentException in those methods.
                    DataTable table = new DataTable("User");
                    table.Columns.Add("Useruuid", typeof(string));
                    table.Columns.Add("Name", typeof(string));
                    // ID is stored as long, and ToModelUser unboxes it with (long), so a value
                    // stored under another type would fail that cast.
                    table.Columns.Add("ID", typeof(long));
                    table.Columns.Add("Password", typeof(string));
                    table.Columns.Add("AccessToken", typeof(string));
                    table.Columns.Add("SessionToken", typeof(string));
                    // UserType, Use and PlatformType hold enum values as int; SetRow writes them
                    // as int and ToModelUser unboxes them with (int).
                    table.Columns.Add("UserType", typeof(int));
                    table.Columns.Add("Agent_uuid", typeof(string));
                    table.Columns.Add("AgentName", typeof(string));
                    table.Columns.Add("Use", typeof(int));
                    table.Columns.Add("PlatformType", typeof(int));
                    table.Columns.Add("CreateTime", typeof(DateTime));
                    table.Columns.Add("LoginNumber", typeof(int));
                    table.Columns.Add("LoginDate", typeof(DateTime));
                    return table;
                });
            }
        }

        /// <summary>
        /// 按 DataTable 筛选表达式取账户
        /// </summary>
        public DataRow[] GetDataRowFromFilter(string filter, string sort)
        {
            // A null filter or sort becomes an empty string, which DataTable.Select treats as all
            // rows in default order.
            return Table.Select(filter ?? string.Empty, sort ?? string.Empty);
        }

        /// <summary>
        /// 行转为账户
        /// </summary>
        public static ModelUser ToModelUser(DataRow row)
        {
            ModelUser user = new ModelUser();
            // Useruuid and Name go through ToString, so DBNull gives an empty string; the other
            // string columns use "as" and give null on DBNull; a DBNull in any value-type column
            // makes the unboxing cast throw InvalidCastException.
            user.Accountuuid = row["Useruuid"].ToString();
            user.UserName = row["Name"].ToString();
            user.AccountID = (long)row["ID"];
            user.Password = row["Password"] as string;
            user.AccessToken = row["AccessToken"] as string;
            user.SessionToken = row["SessionToken"] as string;
            user.Agentname = row["AgentName"] as string;
            // The stored int is cast back to NetWork: 0 QH360, 1 BAIDU, 2 SOGOU; any other int
            // still casts, to an unnamed value.
            user.NetWork = (NetWork)(int)row["PlatformType"];
            user.ConfigUser.UserType = (int)row["UserType"];
            user.ConfigUser.AgentUuid = row["Agent_uuid"] as string;
            user.ConfigUser.Use = (ConfigDBEnum.UseType)(int)row["Use"];
            // PlatformType and UserUuid have no columns of their own; they are copied from the
            // account fields so ConfigUser agrees with the ModelUser.
            user.ConfigUser.PlatformType = user.NetWork;
            user.ConfigUser.UserUuid = user.Accountuuid;
            user.ConfigUser.CreateTime = (DateTime)row["CreateTime"];
            user.ConfigUser.LoginNumber = (int)row["LoginNumber"];
            user.ConfigUser.LoginTime = (DateTime)row["LoginDate"];
            return user;
        }

        /// <summary>
        /// 账户写入行
        /// </summary>
        public static void SetRow(DataRow row, ModelUser user)
        {
            row["Useruuid"] = user.Accountuuid;
            row["Name"] = user.UserName;
            row["ID"] = user.AccountID;
            // The cast to object gives ?? a common type, so a null string is stored as
            // DBNull.Value rather than failing.
            row["Password"] = (object)user.Password ?? DBNull.Value;
            row["AccessToken"] = (object)user.AccessToken ?? DBNull.Value;
            row["SessionToken"] = (object)user.SessionToken ?? DBNull.Value;
            row["AgentName"] = (object)user.Agentname ?? DBNull.Value;
            // Enums are written as int to match the int column types that ToModelUser unboxes.
            row["PlatformType"] = (int)user.NetWork;
            row["UserType"] = user.ConfigUser.UserType;
            row["Agent_uuid"] = (object)user.ConfigUser.AgentUuid ?? DBNull.Value;
            row["Use"] = (int)user.ConfigUser.Use;
            row["CreateTime"] = user.ConfigUser.CreateTime;
            row["LoginNumber"] = user.ConfigUser.LoginNumber;
            row["LoginDate"] = user.ConfigUser.LoginTime;
        }
    }

    /// <summary>
    /// 本地保存的代理账户
    /// </summary>
    public class BAgent
    {
        /// <summary>
        /// 代理表，存放在数据目录的 Config 下
        /// </summary>
        public static MyDataTable Table
        {
            get
            {
                return LocalDB.GetTable(Path.Combine(SEMConfig.DataPath, "Config", "Agent.xml"), () =>
                {
                    DataTable table = new DataTable("Agent");
                    table.Columns.Add("Agent_uuid", typeof(string));
                    table.Columns.Add("AgentName", typeof(string));
                    table.Columns.Add("CreateTime", typeof(DateTime));
                    table.Columns.Add("LoginNumber", typeof(int));
                    table.Columns.Add("LoginDate", typeof(DateTime));
                    return table;
                });
            }
        }

        /// <summary>
        /// 按 DataTable 筛选表达式取代理
        /// </summary>
        public DataRow[] GetDataRowFromFilter(string filter, string sort = null)
        {
            // Same as the user lookup; here sort may be omitted, and a null filter returns all
            // agents.
            return Table.Select(filter ?? string.Empty, sort ?? string.Empty);
        }
    }
}
