// Stand-in for LumenWorks' CSV reader (LumenWorks.Framework.IO.Csv), not LumenWorks' code: the members
// the program calls, with the parsing handed on to the CsvHelper package.
using System;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// 格式错误时的处理
    /// </summary>
    public enum ParseErrorAction
    {
        /// <summary>
        /// 触发 ParseError 事件；没有订阅者时抛出异常
        /// </summary>
        RaiseEvent,
        /// <summary>
        /// 跳过该记录，读下一条
        /// </summary>
        AdvanceToNextLine,
        /// <summary>
        /// 抛出异常
        /// </summary>
        ThrowException
    }

    /// <summary>
    /// 格式错误的事件参数：Action 为处理方式，事件处理程序可以改写
    /// </summary>
    public class ParseErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The initial Action here comes from DefaultParseErrorAction. LumenWorks starts it at
        /// ThrowException, so there a handler that leaves it unchanged causes an exception, while
        /// this stub skips the record.
        /// </summary>
        public ParseErrorEventArgs(Exception error, ParseErrorAction action)
        {
            Error = error;
            Action = action;
        }

        public Exception Error { get; private set; }

        public ParseErrorAction Action { get; set; }
    }

    /// <summary>
    /// 逐条读取 CSV 记录。有标题时第一条记录为标题。
    /// 格式错误（如未加引号的字段中有引号）的记录：有 ParseError 的订阅者时先触发事件，Action 初值为 DefaultParseErrorAction；
    /// 之后按 Action 处理：ThrowException 抛出异常，其余跳过该记录（没有订阅者而 Action 为 RaiseEvent 时抛出异常）。
    /// </summary>
    public class CsvReader : IDisposable
    {
        #region 字段
        private readonly CsvParser parser;
        private readonly bool hasHeaders;
        private string[] headers;
        private string[] record;
        private string badData;
        private long recordIndex = -1;
        #endregion

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            this.hasHeaders = hasHeaders;
            CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = delimiter.ToString(),
                Mode = CsvMode.RFC4180,
                BadDataFound = args => badData = args.RawRecord
            };
            parser = new CsvParser(reader, config);
            DefaultParseErrorAction = ParseErrorAction.RaiseEvent;
        }

        #region 属性
        public ParseErrorAction DefaultParseErrorAction { get; set; }

        public event EventHandler<ParseErrorEventArgs> ParseError;

        /// <summary>
        /// 当前记录的序号（标题之后从0起，含跳过的记录）
        /// </summary>
        public long CurrentRecordIndex
        {
            get { return recordIndex; }
        }

        /// <summary>
        /// 当前记录的字段；记录的字段少于 field 时为空串
        /// </summary>
        public string this[int field]
        {
            get
            {
                if (record == null)
                {
                    throw new InvalidOperationException("没有当前记录");
                }
                return field < record.Length ? record[field] : string.Empty;
            }
        }
        #endregion

        #region 读取
        /// <summary>
        /// 标题；没有标题或文件为空时为空数组
        /// </summary>
        public string[] GetFieldHeaders()
        {
            ReadHeaders();
            return headers == null ? new string[0] : (string[])headers.Clone();
        }

        /// <summary>
        /// 读下一条记录；没有时返回 false
        /// </summary>
        public bool ReadNextRecord()
        {
            ReadHeaders();
            while ((record = Read()) != null)
            {
                recordIndex++;
                if (badData == null)
                {
                    return true;
                }
                OnBadRecord();
            }
            return false;
        }

        public void Dispose()
        {
            parser.Dispose();
        }

        private void ReadHeaders()
        {
            if (hasHeaders && headers == null)
            {
                headers = Read() ?? new string[0];
            }
        }

        /// <summary>
        /// 读一条记录；没有时返回空。字段在取 Record 时才解析，格式错误此时记下。
        /// </summary>
        private string[] Read()
        {
            badData = null;
            return parser.Read() ? parser.Record : null;
        }

        /// <summary>
        /// 格式错误的记录：触发事件或抛出异常，不抛出时跳过该记录
        /// </summary>
        private void OnBadRecord()
        {
            // This stub throws InvalidDataException, where LumenWorks throws
            // MalformedCsvException.
            Exception error = new InvalidDataException(string.Format("第{0}行格式错误：{1}", parser.Row, badData.TrimEnd('\r', '\n')));
            ParseErrorEventArgs e = new ParseErrorEventArgs(error, DefaultParseErrorAction);
            EventHandler<ParseErrorEventArgs> handler = ParseError;
            // This stub raises the event whenever there is a subscriber, even when
            // DefaultParseErrorAction is ThrowException or AdvanceToNextLine. LumenWorks raises no
            // event for those actions.
            if (handler != null)
            {
                handler(this, e);
            }
            else if (e.Action == ParseErrorAction.RaiseEvent)
            {
                throw error;
            }
            if (e.Action == ParseErrorAction.ThrowException)
            {
                throw error;
            }
        }
        #endregion
    }
}
