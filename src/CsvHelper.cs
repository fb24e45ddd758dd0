/*
 * Loads, reloads and writes table-shaped configuration text and maps its rows onto typed objects.
 * Loading fetches a text asset synchronously through Addressables and splits each line with
 * EnumerateCsvLine. The first row that is not a comment is treated as the header, and each later
 * row fills a new T by matching header names to T's public properties or, failing those, its
 * fields of any visibility. Init then runs on the row, and the row is keyed by its first cell or
 * by a caller's key function. The reload methods apply the same column conversion through
 * OverwriteCsv to objects already in a dictionary, and the localize readers pass every column
 * after the first, with its header name, to AddContent. The writers turn property or field values
 * back into separated lines, and CsvExtension adds skill lookups that resolve ids through
 * CsvManager.Instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using System.Text.RegularExpressions;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Extension methods on CsvSkill that resolve its ids through the tables held by
    /// CsvManager.Instance.
    /// </summary>
    public static class CsvExtension
    {
        /// <summary>
        /// Looks up the loot row by the skill's bigskillname rather than its own id; whatever
        /// GetCsvLootInfo returns for a missing key is passed straight through.
        /// </summary>
        public static CsvLootInfo LootInfo(this CsvSkill csv)
        {
            return CsvManager.Instance.GetCsvLootInfo(csv.bigskillname);
        }

        /// <summary>
        /// Collects the tag ids of the skill's entries in first-seen order, passing each one to
        /// AddWithoutDuplicated. With useBigname false the entry ids come from Skill_Entrys. With
        /// it true they come from the entry set registered under bigskillname, and a zero
        /// bigskillname, an absent key or a null value each give an empty list instead of falling
        /// back to Skill_Entrys.
        /// </summary>
        public static List<int> Tags(this CsvSkill csv, bool useBigname)
        {
            List<int> ret = new List<int>();
            int[] entrys = csv.Skill_Entrys;
            if (useBigname)
            {
                if (csv.bigskillname == 0)
                    return ret;
                if (!CsvManager.Instance.GetCsvSkillEntrysDic().TryGetValue(csv.bigskillname, out CsvSkillsEntry entryInfo))
                    return ret;
                if (entryInfo == null)
                    return ret;
                // Replaces the Skill_Entrys ids entirely; the two sources are never merged.
                entrys = entryInfo.GetEntrys.ToArray();
            }

            foreach (var entry in entrys)
            {
                var entryCsv = CsvManager.Instance.GetCsvEntry(entry);
                // An entry id with no row is logged together with the skill id and skipped, so the
                // remaining entries still contribute their tags.
                if (entryCsv == null)
                {
                    Debug.LogError($"skill id = {csv.id} ,can not find entry id = {entry} from entrycsv ");
                    continue;
                }

                foreach (var tag in entryCsv.Tags)
                {
                    ret.AddWithoutDuplicated(tag);
                }
            }
            return ret;

        }

        /// <summary>
        /// Unlike Tags(bool), this reads the skill's own Tags member and gathers every modifier id
        /// of those tags through AddWithoutDuplicated, in tag order.
        /// </summary>
        public static List<int> Modifiers(this CsvSkill csv)
        {
            List<int> tags = csv.Tags;
            List<int> ret = new List<int>();
            foreach (var tag in tags)
            {
                var tagCsv = CsvManager.Instance.GetCsvTag(tag);
                foreach (var modi in tagCsv.Modifiers)
                {
                    ret.AddWithoutDuplicated(modi);
                }
            }
            return ret;
        }

        /// <summary>
        /// Icon of the loot row found by bigskillname, the same row LootInfo returns.
        /// </summary>
        public static string IconPath(this CsvSkill skill)
        {
            return CsvManager.Instance.GetCsvLootInfo(skill.bigskillname).icon;
        }
    }


    /// <summary>
    /// Stateless apart from read-only path constants, so every call loads the asset again and
    /// builds new objects.
    /// </summary>
    public static class CsvHelper
    {
        static readonly string CFG_Dir = "Configs";
        // 读取csv
        public static Dictionary<int, T> ReadIntCsv<T>(string name, char split = ',') where T : class, new()
        {
            // Parses through the string-keyed reader with no key function, so each row is first
            // keyed by its raw first cell and then re-keyed with int.Parse. A first cell that is
            // not an integer, or two cells that parse to the same number such as 7 and 07, throws
            // here and surfaces as the wrapped exception below.
            string path = GetCfgPath(name);
            Dictionary<int, T> _cfg = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                // WaitForCompletion blocks the calling thread until Addressables has loaded the
                // asset, which makes the read synchronous; Result is then the loaded TextAsset.
                asset.WaitForCompletion();
                // An empty asset makes the byte parser return null, and the foreach below then
                // throws, so an empty table also ends in the wrapped exception rather than an
                // empty dictionary.
                var tempdict = ReadStringCsv<T>(asset.Result.bytes, null, split);
                _cfg = new Dictionary<int, T>();
                foreach (var keypair in tempdict)
                {
                    _cfg.Add(int.Parse(keypair.Key), keypair.Value);
                }

            }
            catch (Exception e)
            {
                // Every failure, whether in loading, parsing or keying, is rethrown as a plain
                // Exception that carries the table name, message and stack trace, so callers
                // cannot catch a narrower type.
                throw new Exception($"解析csv配置表{name}出错，{e.Message}{e.StackTrace}");
            }
            return _cfg;
        }
        /// <summary>
        /// Same load path as ReadIntCsv but keeps string keys; keyGenFunc, when given, replaces the
        /// first cell as the key of each row.
        /// </summary>
        public static Dictionary<string, T> ReadStringCsv<T>(string name, Func<T, string> keyGenFunc = null, char split = ',') where T : class, new()
        {
            string path = GetCfgPath(name);
            Dictionary<string, T> _cfg = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                asset.WaitForCompletion();
                // Unlike ReadIntCsv, an empty asset yields null here without an exception, so
                // callers must be ready for a null table.
                _cfg = ReadStringCsv<T>(asset.Result.bytes, keyGenFunc, split);
            }
            catch (Exception e)
            {
                throw new Exception($"解析csv配置表{name}出错，{e.Message}{e.StackTrace}");
            }
            return _cfg;
        }

        // 获取表数据
        public static T GetCfg<T>(int key, Dictionary<int, T> infos)
        {
            T info;
            info = default(T);
            // A missing key leaves info at default(T), null for reference rows, so absence is
            // reported through the return value and not by an exception.
            infos.TryGetValue(key, out info);
            return info;
        }
        /// <summary>
        /// String variant. A null or empty key returns default(T) without any lookup, which also
        /// keeps a null key away from Dictionary.TryGetValue, since that would throw
        /// ArgumentNullException.
        /// </summary>
        public static T GetCfg<T>(string key, Dictionary<string, T> infos)
        {
            T info;
            info = default(T);
            if (!string.IsNullOrEmpty(key))
            {
                infos.TryGetValue(key, out info);
            }
            return info;
        }

        // 表路径自动拼凑
        private static string GetCfgPath(string fileName)
        {
            // The name is appended unchanged, so it must match the rest of the asset address
            // exactly; for example, a name of Skill.csv loads the address
            // Assets/Configs/Skill.csv.
            return "Assets/Configs/" + fileName;
        }
        /// <summary>
        /// Splits one line into cells at the separator (a comma unless given); a quoted cell may
        /// hold separators and doubled quotes, and the quotes are removed from the result.
        /// Example: a,"b,c",,d gives a, b,c, an empty cell and d.
        /// </summary>
        private static IEnumerable<string> EnumerateCsvLine(string line, char split = ',')
        {
            // Escaping matters because the separator is placed both inside character classes and
            // as a bare token; an unescaped '|' would change the meaning of the pattern.
            var sep = Regex.Escape(split.ToString());
            // The first alternative matches an empty cell before a separator so that blank columns
            // keep their position.
            foreach (Match m in Regex.Matches(line, $@"(((?<x>(?=[{sep}\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^{sep}\r\n]+)){sep}?)", RegexOptions.ExplicitCapture))
            {
                // With ExplicitCapture only the named group x captures, so group 1 is x: the cell
                // text without its surrounding quotes or trailing separator. Doubled quotes inside
                // a quoted cell are returned as two quote characters.
                yield return m.Groups[1].Value;
            }
            // A trailing separator means an empty last cell that the regex does not emit, so one is
            // added to keep the column count.
            if (line.EndsWith(split)) //and useless , for last part
                yield return string.Empty;
        }
        /// <summary>
        /// Parses raw table bytes into rows of T keyed by the first cell or by keyGenFunc. Empty
        /// input returns null rather than an empty dictionary, while a file holding only a header
        /// or comments returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, T> ReadStringCsv<T>(byte[] bytes, Func<T, string> keyGenFunc = null, char split = ',') where T : class, new()
        {
            if (bytes.Length == 0)
                return null;
            Dictionary<string, T> _cfg = new Dictionary<string, T>();
            string[] title = null;
            var isTitle = true;

            // 缓存相关反射内容
            Type csType = typeof(T);
            // Init is looked up once per table and invoked on every row after its columns are set;
            // GetMethod finds only a public method, and when T has none that step is simply
            // skipped.
            MethodInfo initMethod = csType.GetMethod("Init");
            try
            {
                // The reader decodes UTF-8 and hands over one physical line at a time, so a quoted
                // cell cannot span lines; newlines inside cells are stored as the two characters
                // backslash and n instead.
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        // Only truly empty lines are skipped; a line of spaces still becomes a
                        // row.
                        if (string.IsNullOrEmpty(line))
                            continue;
                        // Turns the literal two-character sequence backslash-n into a real newline
                        // in every cell, the inverse of the escaping WriteCSVToExistFile applies
                        // when saving.
                        var strs = EnumerateCsvLine(line, split).Select(s => s.Replace("\\n", "\n")).ToArray();
                        if (strs.Length == 0)
                            continue;
                        // A row whose first cell starts with '#' is a comment wherever it appears,
                        // including above the header.
                        if (strs[0].StartsWith("#", StringComparison.Ordinal)) //跳过注释行
                            continue;

                        //解析到表头
                        if (isTitle)
                        {
                            // The first row that is neither empty nor a comment names the columns;
                            // the names are trimmed only when they are matched to members below.
                            title = strs;
                            isTitle = false;
                            continue;
                        }

                        T cb = new T();
                        // Iterates the row's cells, not the header. A short row therefore leaves
                        // the missing members at their defaults, while a row with more cells than
                        // the header runs past title and aborts the whole load.
                        for (int i = 0; i < strs.Length; i++)
                        {
                            var colName = title[i].Trim();
                            PropertyInfo p = null;
                            FieldInfo f = null;
                            // A public property of the column's name wins, and only when none
                            // exists is a field looked up; that lookup also accepts non-public
                            // instance fields. A column that matches neither is ignored.
                            p = csType.GetProperty(colName);
                            if (p == null)
                            {
                                f = csType.GetField(colName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                            }
                            var value = strs[i];
                            Type type = null;
                            if (p != null)
                            {
                                type = p.PropertyType;
                                if (type == typeof(string))
                                {
                                    // Strings are stored exactly as split, with any surrounding
                                    // spaces kept.
                                    p.SetValue(cb, value);
                                }
                                else if (type == typeof(int))
                                {
                                    int tempInt = 0;
                                    // TryParse leaves 0 when the cell is empty or not a number, so
                                    // a blank int column reads as 0 instead of failing. Parsing
                                    // uses the current culture, as do the double and float
                                    // branches.
                                    int.TryParse(value, out tempInt);
                                    p.SetValue(cb, tempInt);
                                }
                                else if (type == typeof(double))
                                {
                                    double tempDouble = 0.0;
                                    double.TryParse(value, out tempDouble);
                                    p.SetValue(cb, tempDouble);
                                }
                                else if (type == typeof(float))
                                {
                                    float tempFloat = 0.0f;
                                    float.TryParse(value, out tempFloat);
                                    p.SetValue(cb, tempFloat);
                                }
                                else if (type == typeof(bool))
                                {
                                    bool tempBool;
                                    if (!bool.TryParse(value, out tempBool))
                                    {
                                        // True or false are accepted first in any letter case. Any
                                        // other text counts as true unless it is empty, "0" or
                                        // "否", so "1" and "yes" give true while "" and "0" give
                                        // false.
                                        tempBool = !string.IsNullOrEmpty(value) && value != "0" && value != "否";
                                    }
                                    p.SetValue(cb, tempBool);
                                }
                                else if (type.IsEnum)
                                {
                                    // An empty cell leaves the enum at its default. Otherwise
                                    // Enum.Parse accepts a member name or a number,
                                    // case-sensitively, and an unknown name throws and aborts the
                                    // load.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        p.SetValue(cb, Enum.Parse(type, value));
                                    }
                                }
                                else if (type == typeof(int[]))
                                {
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        p.SetValue(cb, new int[0]);
                                    }
                                    else
                                    {
                                        // Elements are separated by '&' and parsed strictly, so
                                        // "3&5" gives {3, 5}, while an empty element as in "3&&5",
                                        // or a non-number, throws and aborts the load.
                                        int[] par = value.Split('&').Select(s => int.Parse(s)).ToArray();
                                        p.SetValue(cb, par);
                                    }
                                }
                                else
                                {
                                    // Unsupported member types are only logged, and the member
                                    // keeps its default.
                                    Debug.Log($"got here {csType} {title[i]} {type}");
                                }
                            }
                            else if (f != null)
                            {
                                type = f.FieldType;
                                if (type == typeof(string))
                                {
                                    f.SetValue(cb, value);
                                }
                                else if (type == typeof(int))
                                {
                                    int tempInt = 0;
                                    int.TryParse(value, out tempInt);
                                    f.SetValue(cb, tempInt);
                                }
                                else if (type == typeof(double))
                                {
                                    double tempDouble = 0.0;
                                    double.TryParse(value, out tempDouble);
                                    f.SetValue(cb, tempDouble);
                                }
                                else if (type == typeof(float))
                                {
                                    float tempFloat = 0.0f;
                                    float.TryParse(value, out tempFloat);
                                    f.SetValue(cb, tempFloat);
                                }
                                else if (type == typeof(bool))
                                {
                                    bool tempBool;
                                    if (!bool.TryParse(value, out tempBool))
                                    {
                                        tempBool = !string.IsNullOrEmpty(value) && value != "0" && value != "否";
                                    }
                                    f.SetValue(cb, tempBool);
                                }
                                else if (type.IsEnum)
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        f.SetValue(cb, Enum.Parse(type, value));
                                    }
                                }
                                else if (colName == "any")
                                {
                                    //表内容格式any 键值对用_分开 一对用&分开
                                    if (!String.IsNullOrEmpty(value) && !value.Contains("#"))
                                    {
                                        // Reached only when T has a field literally named any
                                        // whose type matched none of the branches above. The cell
                                        // must split on '_' into exactly two parts: atk_5 calls
                                        // SetValue("atk", 5), any other part count is ignored, a
                                        // value containing '#' is skipped, and a non-numeric
                                        // second part throws.
                                        string[] key_values = value.Split('_');
                                        if (cb is CsvBase csv && key_values.Length == 2)
                                        {
                                            csv.SetValue(key_values[0], int.Parse(key_values[1]));
                                        }
                                    }
                                }
                                else if (colName == "rangeany")
                                {
                                    //表内容格式any 键值对用_分开 一对用&分开
                                    if (!String.IsNullOrEmpty(value) && !value.Contains("#"))
                                    {
                                        // Same shape as the any column, but both parts are passed
                                        // to SetRandomInt as text, without being parsed here.
                                        string[] key_values = value.Split('_');
                                        if (cb is CsvBase csv && key_values.Length == 2)
                                        {
                                            csv.SetRandomInt(key_values[0], key_values[1]);
                                        }
                                    }
                                }
                                else if (type == typeof(int[]))
                                {
                                    if (string.IsNullOrEmpty(value))
                                    {
                                        f.SetValue(cb, new int[0]);
                                    }
                                    else
                                    {
                                        int[] par = value.Split('&').Select(s => int.Parse(s)).ToArray();
                                        f.SetValue(cb, par);
                                    }
                                }
                                else
                                {
                                    Debug.Log($"got here {csType} {title[i]} {type}");
                                }
                            }

                        }
                        // Init runs after every column has been assigned, so it can derive members
                        // from them. A bool result of false drops the row, while a void Init or
                        // any other result keeps it.
                        if (null != initMethod)
                        {
                            var result = initMethod.Invoke(cb, null);
                            if (result != null)
                            {
                                if (result is bool)
                                {
                                    var ok = (bool)result;
                                    if (!ok)
                                        continue;
                                }
                            }
                        }
                        // The default key is the raw first cell, untrimmed; with keyGenFunc the
                        // key is taken from the finished object instead.
                        var key = strs[0];
                        if (keyGenFunc != null)
                        {
                            key = keyGenFunc(cb);
                        }
                        // Add throws on a repeated key, so two rows sharing a first cell, or
                        // keyGenFunc producing the same key twice, abort the whole table; a null
                        // key also throws.
                        _cfg.Add(key, cb);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the inner message survives in the rethrown exception; the name-based
                // callers add the table name when they wrap it again.
                throw new Exception("解析csv文件出错: " + e.Message);
            }
            return _cfg;
        }


        /// <summary>
        /// Refreshes objects already in dic from the named table without adding or removing
        /// entries. A load failure is only logged, and an empty asset returns with nothing changed.
        /// Rows are matched by their raw first cell, so a dictionary built with a keyGenFunc
        /// matches only where that function returned the first cell.
        /// </summary>
        public static void ReloadStringCsv<T>(Dictionary<string, T> dic, string name, char split = ',')
        {
            string path = GetCfgPath(name);
            byte[] bytes = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                asset.WaitForCompletion();
                bytes = asset.Result.bytes;
            }
            catch (Exception ex)
            {
                Debug.LogError($"重载csv配置表{name}出错，可能是因为没有对应的表资源，{ex.Message}{ex.StackTrace}。");
            }
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }
            string[] title = null;
            var isTitle = true;

            // 缓存相关反射内容
            Type csType = typeof(T);
            try
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line))
                            continue;
                        var strs = EnumerateCsvLine(line, split).Select(s => s.Replace("\\n", "\n")).ToArray();
                        if (strs.Length == 0)
                            continue;
                        if (strs[0].StartsWith("#", StringComparison.Ordinal)) //跳过注释行
                            continue;

                        //解析到表头
                        if (isTitle)
                        {
                            title = strs;
                            isTitle = false;
                            continue;
                        }
                        else
                        {
                            var key = strs[0];
                            // A row whose key is not in dic is logged and skipped, and entries
                            // that have no row in the file keep their current values.
                            if (!dic.TryGetValue(key, out T cb))
                            {
                                Debug.LogError("reload error: " + key + " not existed in provide dictionary. content " + line);
                                continue;
                            }

                            // The object is updated in place, so every holder of that reference
                            // sees the new values; Init is not called again.
                            OverwriteCsv(cb, csType, strs, title);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("解析csv文件出错: " + e.Message);
            }
        }



        /// <summary>
        /// Integer-key version of ReloadStringCsv, with the same load, header and matching rules.
        /// </summary>
        public static void ReloadIntCsv<T>(Dictionary<int, T> dic, string name, char split = ',')
        {
            string path = GetCfgPath(name);
            byte[] bytes = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                asset.WaitForCompletion();
                bytes = asset.Result.bytes;
            }
            catch (Exception ex)
            {
                Debug.LogError($"重载csv配置表{name}出错，可能是因为没有对应的表资源，{ex.Message}{ex.StackTrace}。");
            }
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }
            string[] title = null;
            var isTitle = true;

            // 缓存相关反射内容
            Type csType = typeof(T);
            try
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line))
                            continue;
                        var strs = EnumerateCsvLine(line, split).Select(s => s.Replace("\\n", "\n")).ToArray();
                        if (strs.Length == 0)
                            continue;
                        if (strs[0].StartsWith("#", StringComparison.Ordinal)) //跳过注释行
                            continue;

                        //解析到表头
                        if (isTitle)
                        {
                            title = strs;
                            isTitle = false;
                            continue;
                        }
                        else
                        {
                            // int.Parse throws on a non-numeric first cell, and that exception
                            // aborts the remaining rows after the earlier rows have already been
                            // overwritten.
                            var key = int.Parse(strs[0]);
                            if (!dic.TryGetValue(key, out T cb))
                            {
                                Debug.LogError($"reload error: {key} not existed in provide dictionary. content {line}");
                                continue;
                            }

                            OverwriteCsv<T>(cb, csType, strs, title);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception("解析csv文件出错: " + e.Message);
            }
        }

        /// <summary>
        /// Applies one row's cells to an existing object using the same conversions as the row loop
        /// in ReadStringCsv. Members without a column keep their values, but a blank cell that is
        /// present resets an int to 0 or an int[] to a new empty array. Members that Init derives
        /// from columns keep the values computed at the first load.
        /// </summary>
        private static void OverwriteCsv<T>(T cb, Type csType, string[] strs, string[] title)
        {
            for (int i = 0; i < strs.Length; i++)
            {
                var colName = title[i].Trim();
                PropertyInfo p = null;
                FieldInfo f = null;
                p = csType.GetProperty(colName);
                if (p == null)
                {
                    f = csType.GetField(colName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                }
                var value = strs[i];
                Type type = null;
                if (p != null)
                {
                    type = p.PropertyType;
                    if (type == typeof(string))
                    {
                        p.SetValue(cb, value);
                    }
                    else if (type == typeof(int))
                    {
                        int tempInt = 0;
                        int.TryParse(value, out tempInt);
                        p.SetValue(cb, tempInt);
                    }
                    else if (type == typeof(double))
                    {
                        double tempDouble = 0.0;
                        double.TryParse(value, out tempDouble);
                        p.SetValue(cb, tempDouble);
                    }
                    else if (type == typeof(float))
                    {
                        float tempFloat = 0.0f;
                        float.TryParse(value, out tempFloat);
                        p.SetValue(cb, tempFloat);
                    }
                    else if (type == typeof(bool))
                    {
                        bool tempBool;
                        if (!bool.TryParse(value, out tempBool))
                        {
                            tempBool = !string.IsNullOrEmpty(value) && value != "0" && value != "否";
                        }
                        p.SetValue(cb, tempBool);
                    }
                    else if (type.IsEnum)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            p.SetValue(cb, Enum.Parse(type, value));
                        }
                    }
                    else if (type == typeof(int[]))
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            p.SetValue(cb, new int[0]);
                        }
                        else
                        {
                            int[] par = value.Split('&').Select(s => int.Parse(s)).ToArray();
                            p.SetValue(cb, par);
                        }
                    }
                    else
                    {
                        Debug.Log($"got here {csType} {title[i]} {type}");
                    }
                }
                else if (f != null)
                {
                    type = f.FieldType;
                    if (type == typeof(string))
                    {
                        f.SetValue(cb, value);
                    }
                    else if (type == typeof(int))
                    {
                        int tempInt = 0;
                        int.TryParse(value, out tempInt);
                        f.SetValue(cb, tempInt);
                    }
                    else if (type == typeof(double))
                    {
                        double tempDouble = 0.0;
                        double.TryParse(value, out tempDouble);
                        f.SetValue(cb, tempDouble);
                    }
                    else if (type == typeof(float))
                    {
                        float tempFloat = 0.0f;
                        float.TryParse(value, out tempFloat);
                        f.SetValue(cb, tempFloat);
                    }
                    else if (type == typeof(bool))
                    {
                        bool tempBool;
                        if (!bool.TryParse(value, out tempBool))
                        {
                            tempBool = !string.IsNullOrEmpty(value) && value != "0" && value != "否";
                        }
                        f.SetValue(cb, tempBool);
                    }
                    else if (type.IsEnum)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            f.SetValue(cb, Enum.Parse(type, value));
                        }
                    }
                    else if (colName == "any")
                    {
                        //表内容格式any 键值对用_分开 一对用&分开
                        if (!String.IsNullOrEmpty(value) && !value.Contains("#"))
                        {
                            string[] key_values = value.Split('_');
                            if (cb is CsvBase csv && key_values.Length == 2)
                            {
                                csv.SetValue(key_values[0], int.Parse(key_values[1]));
                            }
                        }
                    }
                    else if (colName == "rangeany")
                    {
                        //表内容格式any 键值对用_分开 一对用&分开
                        if (!String.IsNullOrEmpty(value) && !value.Contains("#"))
                        {
                            string[] key_values = value.Split('_');
                            if (cb is CsvBase csv && key_values.Length == 2)
                            {
                                csv.SetRandomInt(key_values[0], key_values[1]);
                            }
                        }
                    }
                    else if (type == typeof(int[]))
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            f.SetValue(cb, new int[0]);
                        }
                        else
                        {
                            int[] par = value.Split('&').Select(s => int.Parse(s)).ToArray();
                            f.SetValue(cb, par);
                        }
                    }
                    else
                    {
                        Debug.Log($"got here {csType} {title[i]} {type}");
                    }
                }

            }
        }

        /// <summary>
        /// Reads a localization table from the Localize subfolder into content objects keyed by the
        /// integer first cell, always splitting on commas. A load failure is logged and, like an
        /// empty asset, yields an empty dictionary.
        /// </summary>
        public static Dictionary<int, CsvLocalizeContent> ReadCsvLocalizeContent(string name)
        {
            Dictionary<int, CsvLocalizeContent> dict = new Dictionary<int, CsvLocalizeContent>();
            string path = GetCfgPath("Localize/" + name);
            byte[] bytes = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                asset.WaitForCompletion();
                bytes = asset.Result.bytes;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (bytes == null || bytes.Length == 0)
            {
                return dict;
            }
            string[] title = null;
            var isTitle = true;

            // This loop has no try block, so a bad id or a row longer than the header throws its
            // original exception to the caller.
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    if (string.IsNullOrEmpty(line))
                        continue;
                    var strs = EnumerateCsvLine(line).Select(s => s.Replace("\\n", "\n")).ToArray();
                    if (strs.Length == 0)
                        continue;
                    if (strs[0].StartsWith("#", StringComparison.Ordinal)) //跳过注释行
                        continue;

                    //解析到表头
                    if (isTitle)
                    {
                        title = strs;
                        isTitle = false;
                        continue;
                    }
                    var id = int.Parse(strs[0]);
                    var content = new CsvLocalizeContent()
                    {
                        content_name = name,
                        id = id

                    };

                    for (int i = 1; i < strs.Length; i++)
                    {
                        // Column 0 is the id, so text columns start at index 1; header names are
                        // passed as written, without the Trim the typed readers apply.
                        content.AddContent(title[i], strs[i]);
                    }
                    //如果表头的列数大于表内容列数则把该表头名的内容设置为空
                    for (int i = strs.Length; i < title.Length; i++)
                    {
                        content.AddContent(title[i], string.Empty);
                    }
                    // The indexer lets a later row with the same id replace an earlier one,
                    // instead of throwing as ReadStringCsv does.
                    dict[id] = content;
                }

            }
            return dict;

        }
        /// <summary>
        /// String-key variant of ReadCsvLocalizeContent. Unlike that method, parse errors are
        /// wrapped, and a row shorter than the header gets no empty entries for its missing
        /// columns.
        /// </summary>
        public static Dictionary<string, CsvLocalizeContentStringKey> ReadStringCsvLocalizeContent(string name)
        {
            Dictionary<string, CsvLocalizeContentStringKey> dict = new Dictionary<string, CsvLocalizeContentStringKey>();
            string path = GetCfgPath("Localize/" + name);
            byte[] bytes = null;
            try
            {
                var asset = Addressables.LoadAssetAsync<TextAsset>(path);
                asset.WaitForCompletion();
                bytes = asset.Result.bytes;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (bytes == null || bytes.Length == 0)
            {
                return dict;
            }
            string[] title = null;
            var isTitle = true;



            try
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line))
                            continue;
                        var strs = EnumerateCsvLine(line).Select(s => s.Replace("\\n", "\n")).ToArray();
                        if (strs.Length == 0)
                            continue;
                        if (strs[0].StartsWith("#", StringComparison.Ordinal)) //跳过注释行
                            continue;

                        //解析到表头
                        if (isTitle)
                        {
                            title = strs;
                            isTitle = false;
                            continue;
                        }
                        var id = strs[0];
                        var content = new CsvLocalizeContentStringKey()
                        {
                            content_name = name,
                            id = id

                        };

                        for (int i = 1; i < strs.Length; i++)
                        {
                            content.AddContent(title[i], strs[i]);
                        }
                        // A repeated id again replaces the earlier row.
                        dict[id] = content;
                    }

                }
            }
            catch (Exception e)
            {
                throw new Exception("解析csv文件出错: " + e.Message);
            }

            return dict;

        }


        /// <summary>
        /// Writes rows of T as separated text to a file path, taking values only from the public
        /// properties named in keys. With newFile the file is deleted first; otherwise rows are
        /// appended below the existing content, and a header is written only when the file does not
        /// yet exist.
        /// </summary>
        public static void WriteCSV<T>(string fileName, List<string> keys, List<T> datas, bool newFile = true, char Arraysplit = '&', char split = '*')
        {
            if (newFile)
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            //检查或新建文件中对应的表头
            if (!File.Exists(fileName))
            {
                FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                StreamWriter streamWriter = new StreamWriter(fileStream);
                StringBuilder sb = new StringBuilder();
                foreach (var key in keys)
                {
                    // Each key is followed by the separator, so the header ends with one: keys id
                    // and name with '*' give "id*name*", while data rows carry no trailing
                    // separator.
                    sb.Append(key).Append(split);
                }
                streamWriter.WriteLine(sb);
                streamWriter.Flush();
                streamWriter.Close();
                fileStream.Close();
            }
            //打开文件流
            StreamWriter sw = new StreamWriter(fileName, true, Encoding.Default);
            //写入表内容
            foreach (var data in datas)
            {
                StringBuilder stb = new StringBuilder();
                for (int i = 0; i < keys.Count; i++)
                {
                    var key = keys[i];
                    // GetProperty returns null for a key that is not a public property, and the
                    // GetValue call then throws; fields are not consulted here.
                    var rawdata = typeof(T).GetProperty(key).GetValue(data);
                    StringBuilder rawdateStb = new StringBuilder();
                    // Arrays are joined with Arraysplit, so an int[] {1, 2} becomes "1&2".
                    // Elements and scalar values are written through ToString without quoting, and
                    // null becomes an empty cell.
                    if (rawdata is Array arrays)
                    {
                        for (int j = 0; j < arrays.Length; j++)
                        {
                            rawdateStb.Append(arrays.GetValue(j).ToString());
                            if (j < arrays.Length - 1)
                            {
                                rawdateStb.Append(Arraysplit);
                            }
                        }
                    }
                    else
                    {
                        rawdateStb.Append(rawdata == null ? null : rawdata.ToString());
                    }
                    stb.Append(rawdateStb);
                    if (i < keys.Count - 1)
                        stb.Append(split);
                }
                sw.WriteLine(stb);
            }
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Converts integer keys to their decimal text and forwards the call, so the id column
        /// holds numbers such as 42; overwrite keeps its default of true.
        /// </summary>
        public static void WriteCSVToExistFile<T>(string fileName, Dictionary<int, T> dataDic, char split = ',', char arraySplit = '&')
        {
            Dictionary<string, T> rawDice = new Dictionary<string, T>();
            foreach (var kv in dataDic)
            {
                rawDice[kv.Key.ToString()] = kv.Value;
            }
            WriteCSVToExistFile(fileName, rawDice, split, arraySplit);
        }

        /// <summary>
        /// In the editor Application.dataPath is the project's Assets folder, so this points at the
        /// same folder as the Assets/Configs/ prefix that GetCfgPath uses for loading.
        /// </summary>
        private static string ConfigPath { get { return Application.dataPath + "/Configs/"; } }

        /// <summary>
        /// Rewrites or extends an existing table under ConfigPath while keeping its column layout.
        /// The header is read from the file, and every column is checked against T before the file
        /// is opened for writing. Each entry of dataDic then becomes one row, in the dictionary's
        /// enumeration order.
        /// </summary>
        public static void WriteCSVToExistFile<T>(string fileName, Dictionary<string, T> dataDic, char split = ',', char arraySplit = '&', bool overwrite = true)
        {
            var path = $"{ConfigPath}{fileName}.csv";
            // fileName is given without an extension because .csv is appended, and forward slashes
            // become backslashes, giving a Windows-style path.
            path = path.Replace("/", "\\");
            if (File.Exists(path) == false)
            {
                // A missing file is not created, since the table must already exist to supply the
                // header.
                throw new Exception("can not find file " + path);
            }

            {
                string[] title = null;
                using (var fileStream = new FileStream(path, FileMode.Open))
                {
                    using (var reader = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        // The whole file is read only to find the header, and the reader is closed
                        // before the file is reopened for writing.
                        string all = (reader).ReadToEnd();
                        if (string.IsNullOrEmpty(all))
                        {
                            throw new Exception("no table header in file");
                        }

                        foreach (var line in all.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!string.IsNullOrEmpty(line) && line[0] != '#')
                            {
                                // The header is the first non-empty line that does not start with
                                // '#', split plainly on the separator without the quote handling
                                // of EnumerateCsvLine.
                                title = line.Split(split);
                                break;
                            }
                        }
                    }
                }

                // Reached when every line is empty or a comment.
                if (title == null)
                {
                    throw new Exception("no table header in file");
                }

                foreach (var key in title)
                {
                    // Each column must be id, ID, or a public property or field of T. The check is
                    // skipped when dataDic is empty, so an empty dictionary with overwrite
                    // rewrites the file as its header alone.
                    if (dataDic.Count > 0 && key != "id" && key != "ID" && typeof(T).GetProperty(key) == null && typeof(T).GetField(key) == null)
                        throw new Exception($"can not find value key {key}");
                }

                // With overwrite, FileMode.Create truncates the file and drops its comment lines
                // and old rows; otherwise rows are appended after the existing content and the
                // header is not written again.
                using (var fileStream = new FileStream(path, overwrite ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    using (StreamWriter sw = new StreamWriter(fileStream, Encoding.UTF8))
                    {

                        if (overwrite)
                        {
                            //写入表头
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < title.Length; i++)
                            {
                                sb.Append(title[i]);
                                if (i < title.Length - 1)
                                {
                                    sb.Append(split);
                                }
                            }
                            sw.WriteLine(sb);
                        }

                        //写入数据
                        Type csType = typeof(T);
                        foreach (var kv in dataDic)
                        {
                            var rawId = kv.Key;
                            var data = kv.Value;
                            StringBuilder stb = new StringBuilder();
                            for (int i = 0; i < title.Length; i++)
                            {
                                var key = title[i];
                                // The id column is filled from the dictionary key, not from any
                                // member of the value.
                                if (key == "id" || key == "ID")
                                {
                                    stb.Append(kv.Key);
                                }
                                else
                                {
                                    object rawdata = null;
                                    var pi = csType.GetProperty(key);
                                    if(pi != null)
                                    {
                                        rawdata = pi.GetValue(data);
                                    }
                                    else
                                    {
                                        var fi = csType.GetField(key);
                                        if(fi != null)
                                        {
                                            rawdata = fi.GetValue(data);
                                        }
                                        else
                                        {
                                            // A header column with no public property or field
                                            // is rejected before the file is opened.
                                            throw new Exception($"can not find value key {key} of data {rawId}");
                                        }
                                    }
                                    if (rawdata is Array arrays)
                                    {
                                        StringBuilder rawdateStb = new StringBuilder();
                                        for (int j = 0; j < arrays.Length; j++)
                                        {
                                            // Array elements are joined with arraySplit, without
                                            // the newline escaping or quoting applied to scalar
                                            // values.
                                            rawdateStb.Append(arrays.GetValue(j).ToString());
                                            if (j < arrays.Length - 1)
                                            {
                                                rawdateStb.Append(arraySplit);
                                            }
                                        }
                                        stb.Append(rawdateStb);
                                    }
                                    else
                                    {
                                        // Booleans are written as 1 or 0, which the reader's bool
                                        // branch maps back to true and false. Enums are written as
                                        // their numeric value, and the unboxing cast requires an
                                        // int underlying type.
                                        if (rawdata != null && rawdata.GetType() == typeof(bool))
                                            rawdata = (bool)rawdata ? 1 : 0;
                                        if (rawdata != null && rawdata.GetType().IsEnum)
                                            rawdata = (int)rawdata;
                                        var text = rawdata == null ? null : rawdata.ToString();
                                        // Line breaks of any style become the two characters
                                        // backslash and n, which keeps each row on one line; the
                                        // readers turn them back into newlines.
                                        if (text != null)
                                            text = text.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
                                        // A value containing the separator is quoted, with its
                                        // inner quotes doubled: a,b becomes "a,b", and say "hi",
                                        // now becomes "say ""hi"", now".
                                        if (text != null && text.IndexOf(split) >= 0)
                                            text = "\"" + text.Replace("\"", "\"\"") + "\"";
                                        stb.Append(text);
                                    }                                    
                                }
                                // The separator goes between columns only, so rows have no
                                // trailing one.
                                if (i < title.Length - 1)
                                    stb.Append(split);
                            }
                            sw.WriteLine(stb);
                        }

                    }
                }



            }
        }
    }
}
